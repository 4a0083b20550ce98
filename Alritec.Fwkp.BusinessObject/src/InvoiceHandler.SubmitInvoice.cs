using System;
using System.Security.Cryptography;
using System.Text;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// The members of InvoiceHandler that no fragment holds: the issue-date field (written by
    /// IssueInvoice, read by the device-text builder), the service check, the submit step and the
    /// follow-up code.
    /// </summary>
    public partial class InvoiceHandler
    {
        // The issue date read from the card clock while an invoice is issued.
        private DateTime nowTime = DateTime.Now;

        /// <summary>
        /// Checks a record before it is issued: the full record check of CheckHzfwFpxx (device
        /// text, characters, amounts); the reason is left for GetCode.
        /// </summary>
        public bool ValidateServiceInvoice(InvoiceRecord fpxx)
        {
            return CheckHzfwFpxx(fpxx);
        }

        /// <summary>
        /// Records an issued invoice in the program's invoice store, or marks a stored one void
        /// (isVoid). Returns string 2406 on success, else the reason.
        /// </summary>
        public string SubmitInvoice(InvoiceRecord fpxx, bool isVoid)
        {
            try
            {
                if (isVoid)
                {
                    InvoiceRecord stored = InvoiceStore.Find(fpxx.fpdm, fpxx.fphm);
                    if (stored == null)
                    {
                        this.lastError = ResourceStrings.StringLookup.GetString(18350);
                        return this.lastError;
                    }
                    stored.zfbz = true;
                    stored.zfsj = Alritec.Framework.Plugin.Core.Util.ToolUtil.FormatDateTime(DateTime.Now);
                    InvoiceStore.Save(stored);
                    fpxx.zfbz = true;
                    fpxx.zfsj = stored.zfsj;
                }
                else
                {
                    InvoiceStore.Save(fpxx);
                }
                return ResourceStrings.StringLookup.GetString(2406);
            }
            catch (Exception ex)
            {
                logger.Error("SubmitInvoice: " + ex.Message);
                this.lastError = ex.Message;
                return this.lastError;
            }
        }

        /// <summary>The follow-up code of an issued invoice: an MD5 digest of its code, number, date, amounts and check code.</summary>
        private byte[] GetHxm(InvoiceRecord fpxx)
        {
            string text = fpxx.fpdm + fpxx.fphm + fpxx.kprq + fpxx.je + fpxx.se + fpxx.jym;
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }
    }
}
