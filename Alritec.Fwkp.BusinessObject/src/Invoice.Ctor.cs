using System;
using System.Collections.Generic;
using System.Text;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Crypto;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// The members of Invoice that no fragment holds: the constructor (which reads the
    /// operation token and runs the tax-card set-up for the invoice kind), GetCode, DelSpxx,
    /// FPLX2Str, DeleteUnVisibleChar and the fields the fragments read without declaring.
    /// </summary>
    public partial class Invoice
    {
        // Written by GetFpData after the session-key check.
        private static byte[] savedPolicy;
        // Device cipher and check code of the record GetFpData builds (set once issued).
        private string encryptedText = "";
        private string checkCode = "";
        // One field read under four names (Origin, placeOfOrigin, certificateNumber, sellerIdentifier).
        private string origin = "";
        // Tax authority code (also read through TaxAuthorityCode).
        private string taxAuthorityCode = "";

        private string placeOfOrigin { get { return origin; } set { origin = value; } }
        private string certificateNumber { get { return origin; } set { origin = value; } }
        private string sellerIdentifier { get { return origin; } set { origin = value; } }

        /// <summary>
        /// A new, empty invoice of one kind.
        /// </summary>
        /// <param name="isRed">a red (reversal) invoice</param>
        /// <param name="listFlag">the lines go on a goods list</param>
        /// <param name="taxIncluded">prices and amounts are entered with tax</param>
        /// <param name="fplx">invoice kind</param>
        /// <param name="token">the operation token: "KP"/"KT"/"KC"/"DJ" and a yyyyMMddHHmmss time,
        /// as UTF-16, AES-encrypted with the key last handed out by TypeByte; it must be at most
        /// five seconds old (ParseOpType)</param>
        /// <param name="dy_mb">print template</param>
        public Invoice(bool isRed, bool listFlag, bool taxIncluded, InvoiceType2 fplx, byte[] token, string dy_mb)
        {
            foreach (System.Reflection.FieldInfo field in typeof(Invoice).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
            {
                if (field.FieldType == typeof(string) && field.GetValue(this) == null)
                {
                    field.SetValue(this, "");
                }
            }
            this.Items = new List<InvoiceItem>();
            this.ExtraFields = new Dictionary<string, object>();
            this.SavedFields = new Dictionary<string, object>();
            this.AppendBlankRate = isRed;
            this.IsSubmitted = listFlag;
            this.CheckAmountFlag = taxIncluded;
            this.invoiceType = fplx;
            this.dy_mb = dy_mb ?? "";
            this.taxRateText = "";
            this.pendingTaxCode = null;
            this.CachedMessage = null;

            byte[] plain = null;
            if (token != null && Invoice.SecretKey != null && Invoice.SecretKey.Length >= 48)
            {
                byte[] key = new byte[32];
                byte[] iv = new byte[16];
                Array.Copy(Invoice.SecretKey, 0, key, 0, 32);
                Array.Copy(Invoice.SecretKey, 32, iv, 0, 16);
                plain = AES_Crypt.Decrypt(token, key, iv, null);
            }
            this.operationType = plain == null ? OpType.ER : ParseOpType(plain);

            // The tax-card set-up for this kind: rate lists, limits and layout values.
            TaxCard card = TaxCardFactory.CreateTaxCard();
            switch (fplx)
            {
                case InvoiceType2.ZYFP:
                    LoadStandardRates(card);
                    break;
                case InvoiceType2.PTFP:
                    LoadSpecialRates(card);
                    break;
                case InvoiceType2.DZFP:
                    LoadElectronicRates(card);
                    break;
                case InvoiceType2.HYFP:
                    LoadTypeElevenRates(card);
                    break;
                case InvoiceType2.JDCFP:
                    ApplyTaxRateLimits(card);
                    // The amount limit is read only from a card that passed the motor-vehicle check.
                    if (card.QYLX.ISJDC)
                    {
                        ApplyAmountLimitFromSpecialType(card);
                    }
                    break;
                default:
                    ConfigureTaxParameters(card, FPLX2Str(fplx));
                    break;
            }
        }

        /// <summary>The result code of the last operation.</summary>
        public string GetCode()
        {
            return Remark2;
        }

        /// <summary>Removes line index; false when there is no such line.</summary>
        public bool DelSpxx(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                Code = "0001";
                return false;
            }
            Items.RemoveAt(index);
            Code = ResourceStrings.StringLookup.GetString(2406);
            pendingTaxCode = null;
            CachedMessage = null;
            return true;
        }

        /// <summary>The text code of an invoice kind ("0".."6"), the inverse of ParseInvoiceKind.</summary>
        public static string FPLX2Str(InvoiceType2 fplx)
        {
            switch (fplx)
            {
                case InvoiceType2.PTFP:
                    return "1";
                case InvoiceType2.HYFP:
                    return "2";
                case InvoiceType2.JDCFP:
                    return "3";
                case InvoiceType2.DZFP:
                    return "4";
                case InvoiceType2.JSFP:
                    return "5";
                case InvoiceType2.ESC:
                    return "6";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// A text without its invisible characters: control characters go; with mode 1 line
        /// breaks are kept (remarks may hold several lines).
        /// </summary>
        public string DeleteUnVisibleChar(string text, int mode)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? "";
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (char.IsControl(c) && !(mode == 1 && (c == '\r' || c == '\n')))
                {
                    continue;
                }
                if (c == '\u200B' || c == '\uFEFF')
                {
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
