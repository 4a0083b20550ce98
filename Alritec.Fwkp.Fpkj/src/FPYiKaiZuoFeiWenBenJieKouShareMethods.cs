using System;
using Alritec.Fwkp.BusinessObject;
using log4net;

namespace Alritec.Fwkp.Fpkj
{
    /// <summary>
    /// The public void service for issued invoices (reached through ServiceFactory, e.g. by
    /// TaxCancelCom.TaxCancel). Arguments: invoice kind ("0".."6"), invoice code, invoice number
    /// (int), and the void reason or operator. It voids the stored invoice through Invoice's void
    /// path (IssueInvoice with isVoid) and answers { "true" } or { "false", reason }.
    /// </summary>
    public class FPYiKaiZuoFeiWenBenJieKouShareMethods
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(FPYiKaiZuoFeiWenBenJieKouShareMethods));

        public object[] Execute(object[] param)
        {
            try
            {
                string fplx = Convert.ToString(param[0]);
                string fpdm = Convert.ToString(param[1]);
                int fphm = Convert.ToInt32(param[2]);
                string reason = param.Length > 3 ? Convert.ToString(param[3]) : "";
                InvoiceRecord fpxx = Find(fpdm, fphm);
                if (fpxx == null)
                {
                    return new object[] { "false", "invoice " + fpdm + " " + fphm + " not found" };
                }
                if (fpxx.zfbz)
                {
                    return new object[] { "false", "invoice " + fpdm + " " + fphm + " is already void" };
                }
                Invoice invoice = new Invoice(false, false, false, Invoice.ParseInvoiceKind(fplx), null, fpxx.dy_mb);
                Logger.InfoFormat("void {0} {1}: {2}", fpdm, fphm, reason);
                if (!invoice.IssueInvoice(fpxx, true))
                {
                    return new object[] { "false", invoice.GetCode() };
                }
                return new object[] { "true" };
            }
            catch (Exception ex)
            {
                Logger.Error("void service", ex);
                return new object[] { "false", ex.Message };
            }
        }

        /// <summary>The stored invoice of a code and number (numbers compared as numbers).</summary>
        internal static InvoiceRecord Find(string fpdm, int fphm)
        {
            foreach (InvoiceRecord fpxx in InvoiceStore.All())
            {
                int number;
                if (fpxx.fpdm == fpdm && int.TryParse(fpxx.fphm, out number) && number == fphm)
                {
                    return fpxx;
                }
            }
            return null;
        }
    }
}
