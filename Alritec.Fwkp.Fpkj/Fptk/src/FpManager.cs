using Alritec.Framework.Plugin.Core;
using Alritec.FTaxBase;
using Alritec.Fwkp.BusinessObject;

namespace Alritec.Fwkp.Fptk
{
    /// <summary>Which invoices the tax card can issue next.</summary>
    public class FpManager
    {
        /// <summary>Whether the card holds stock of this kind (a current code and number).</summary>
        public bool CanInvoice(InvoiceType2 fplx)
        {
            object[] current = GetCurrent(fplx);
            return current != null && !string.IsNullOrEmpty((string)current[0]) && !string.IsNullOrEmpty((string)current[1]);
        }

        /// <summary>The card's current invoice code and number of this kind: { fpdm, fphm }.</summary>
        public object[] GetCurrent(InvoiceType2 fplx)
        {
            InvCodeNum code = TaxCardFactory.CreateTaxCard().GetCurrentInvCode((InvoiceType)fplx);
            return new object[] { code.InvTypeCode, code.InvNum };
        }
    }
}
