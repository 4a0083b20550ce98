/*
 * Holds the invoice-issuing part of Invoice. Its property setters normalize text through
 * FieldFormatter.Text2 before storing it, and several of them store into fields with unrelated
 * names. The card-mode switches change a static SkipSetup flag shared by every Invoice.
 * IssueInvoice uses the current operationType to check and rewrite an InvoiceRecord in place. It
 * then calls a pre-check service, the InvoiceHandler issue/submit steps and a post service, and
 * leaves its result code in Remark2 through the private Code setter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alritec.Framework.Plugin.Core.Service;
using System.Text.RegularExpressions;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using System.Data;
using Alritec.Framework.Plugin.Core.Util;
using log4net;
using System.Security.Cryptography;
using Alritec.Framework.Plugin.Core.Crypto;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class Invoice
    {
        /// <summary>
        /// The value lives in the static Invoice.SkipSetup, so setting it on one instance changes
        /// the mode for all instances and for the guard at the top of IssueInvoice. Setting true
        /// also clears this instance's softwareCardMode. Setting false reads the enterprise-type
        /// flags from a freshly created tax card.
        /// </summary>
        public bool HardwareCardMode
        {
            get { return Invoice.SkipSetup; }
            set
            {
                Invoice.SkipSetup = value;
                // SoftwareCardMode does the reverse and clears SkipSetup, so the two modes cannot
                // both be on through these setters.
                if (Invoice.SkipSetup)
                {
                    this.softwareCardMode = false;
                }
                // The chained assignment sets SkipXtTypeCheck, SnyEnabled and IsFixedBatch all to
                // true. The else branch instead copies ISSNY and ISXT from the card's QYLX, keeps
                // IsFixedBatch true and turns IsQuotaExempt off.
                if (Invoice.SkipSetup)
                    this.IsFixedBatch = (this.SnyEnabled = this.SkipXtTypeCheck = true);
                else
                {
                    TaxCard invFromServ = TaxCardFactory.CreateTaxCard();
                    this.IsFixedBatch = true;
                    this.IsQuotaExempt = false;
                    this.SnyEnabled = invFromServ.QYLX.ISSNY;
                    this.SkipXtTypeCheck = invFromServ.QYLX.ISXT;
                }
            }
        }

        /// <summary>
        /// Setting false only clears the local flag and leaves the shared SkipSetup as it was;
        /// setting true forces SkipSetup off for every instance.
        /// </summary>
        public bool SoftwareCardMode
        {
            get
            {
                return this.softwareCardMode;
            }
            set
            {
                this.softwareCardMode = value;
                if (this.softwareCardMode)
                {
                    Invoice.SkipSetup = false;
                }
            }
        }

        /// <summary>
        /// The stored value is whatever the formatter returns for the configured limit constant, so
        /// a later read can differ from what was assigned.
        /// </summary>
        public string Remark
        {
            get
            {
                return this.remark;
            }
            set
            {
                this.remark = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.MaxFileSizeKb, false, false);
            }
        }

        public string MeasurementUnit
        {
            get
            {
                return this.measurementUnit;
            }
            set
            {
                this.measurementUnit = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.SerialPrefixLength, false, true);
            }
        }

        public string Origin
        {
            get
            {
                return this.origin;
            }
            set
            {
                this.origin = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.HashLength, false, true);
            }
        }

        /// <summary>
        /// Kept in the SellerAddressPhone2 field rather than a field of its own, so this property
        /// and SellerAddressPhone2 read and write the same value.
        /// </summary>
        public string VehicleType
        {
            get
            {
                return this.SellerAddressPhone2;
            }
            set
            {
                this.SellerAddressPhone2 = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.MaxRemarkLength, false, true);
            }
        }

        /// <summary>
        /// Kept in Remark3 and always stored upper-cased.
        /// </summary>
        public string VinNumber
        {
            get
            {
                return this.Remark3;
            }
            set
            {
                // Null becomes empty, and an empty value is always accepted and clears Remark3. A
                // non-empty value is stored only if its upper-case form matches the pattern from
                // string resource 12582. Otherwise the assignment is silently ignored and the
                // previous Remark3 stays.
                value = ((value == null) ? "" : value);
                if (value.Length <= 0 || new Regex(ResourceStrings.StringLookup.GetString(12582)).IsMatch(value.ToUpper()))
                {
                    this.Remark3 = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.DateFieldLength, false, true).ToUpper();
                }
            }
        }

        /// <summary>
        /// Write-only alias for Remark2, which IssueInvoice uses to hand back its failure or result
        /// code.
        /// </summary>
        private string Code
        {
            set
            {
                this.Remark2 = value;
            }
        }

        /// <summary>
        /// Kept in SellerBankAccount, so it shares storage with that member.
        /// </summary>
        public string ProductModel
        {
            get
            {
                return this.SellerBankAccount;
            }
            set
            {
                this.SellerBankAccount = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.MaxAddressLength, false, true);
            }
        }

        /// <summary>
        /// Returns the ExtraFields dictionary itself rather than a copy, so callers that add or
        /// remove entries change this invoice's state.
        /// </summary>
        public Dictionary<string, object> CustomFields
        {
            get
            {
                return this.ExtraFields;
            }
        }

        public string Owner
        {
            get
            {
                return this.ownerName;
            }
            set
            {
                this.ownerName = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.MaxNameLength, false, true);
            }
        }

        public string Phone
        {
            get
            {
                return this.phone;
            }
            set
            {
                this.phone = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.BankAccountLength, false, true);
            }
        }

        /// <summary>
        /// Only null is normalized, to an empty string; no length limit or formatting is applied.
        /// </summary>
        public string BureauCode
        {
            get
            {
                return this.bureauCodeValue;
            }
            set
            {
                this.bureauCodeValue = ((value == null) ? "" : value);
            }
        }

        public string EnterpriseName
        {
            get
            {
                return this.enterpriseName;
            }
            // Null becomes empty; other values are trimmed before formatting, so surrounding
            // spaces never count toward the length limit.
            set
            {
                this.enterpriseName = ((value == null) ? "" : FieldFormatter.Text2.Format(value.Trim(), AppConfiguration.ConfigConstants.MaxItemsPerPage, false, true));
            }
        }

        public string EnterpriseTaxNo
        {
            get
            {
                return this.enterpriseTaxNo;
            }
            // Upper-cased and trimmed with no length limit, for example " 91abc " becomes "91ABC".
            set
            {
                this.enterpriseTaxNo = ((value == null) ? "" : value.ToUpper().Trim());
            }
        }

        public string CompanyName
        {
            get
            {
                return this.companyName;
            }
            set
            {
                this.companyName = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.MinDigits, false, true);
            }
        }

        public string Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.MaxBankNameLength, false, true);
            }
        }

        /// <summary>
        /// Assignments are ignored unless the invoice type is ESC, so set the type before this
        /// property.
        /// </summary>
        public string Esc_Bz
        {
            get
            {
                return this.escRemark;
            }
            set
            {
                if (this.invoiceType == InvoiceType2.ESC)
                {
                    this.escRemark = ((value == null) ? "" : FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.MaxLogLineLength, false, true));
                }
            }
        }

        /// <summary>
        /// Stored in Reviewer2, and like Esc_Bz it is accepted only for ESC invoices.
        /// </summary>
        public string Esc_Cgsmc
        {
            get
            {
                return this.Reviewer2;
            }
            set
            {
                if (this.invoiceType == InvoiceType2.ESC)
                {
                    this.Reviewer2 = ((value == null) ? "" : FieldFormatter.Text2.Format(value, AppConfiguration.ConfigConstants.MaxGoodsNameLength, false, true));
                }
            }
        }

        /// <summary>
        /// Returns true when the record was issued, or voided when isVoid is true, and false
        /// otherwise. On most failures it puts a code in Remark2 through Code. The record is
        /// changed in place throughout, and those changes stay even when the method returns false.
        /// </summary>
        public bool IssueInvoice(InvoiceRecord invoiceRecord, bool isVoid = false)
        {
            // If resource 276 is disabled, the static query flag or SkipSetup is set,
            // software-card mode is on, or the record is locked, none of the work runs. Control
            // drops to the end, which sets operationType to ER, logs and returns false.
            if (ResourceStrings.StringLookup.IsDisabled(276))
            {
            }
            else if (Invoice.fpCxFlag || Invoice.SkipSetup || this.softwareCardMode || invoiceRecord.IsLocked)
            {
            }
            else
            {
                // KP path: gfmc arrives as Base64 AES ciphertext. The key and IV come from the MD5
                // hash string of resource 7556 plus the original code and number. UTF-16 gives two
                // bytes per hash character, so the hash string must be at least 24 characters to
                // fill the 32 key bytes and 16 IV bytes.
                if (this.operationType == OpType.KP)
                {
                    DateTime now = DateTime.Now;
                    string key = ResourceStrings.StringLookup.GetString(7556) + this.OriginalFpdm + this.OriginalFphm;
                    byte[] sign = System.Text.Encoding.Unicode.GetBytes(MD5_Crypt.GetHashStr(key));
                    byte[] bKey = new byte[32];
                    Array.Copy(sign, 0, bKey, 0, 32);
                    byte[] bv = new byte[16];
                    Array.Copy(sign, 32, bv, 0, 16);
                    byte[] bData = AES_Crypt.Decrypt(Convert.FromBase64String(invoiceRecord.gfmc), bKey, bv, null);
                    invoiceRecord.gfmc = System.Text.Encoding.Unicode.GetString(bData);
                    // The decrypted text must look like "<encrypted timestamp>;<buyer name>";
                    // without a ';' the operation is marked ER.
                    int nPos = invoiceRecord.gfmc.IndexOf(';');
                    if (nPos < 0)
                    {
                        this.operationType = OpType.ER;
                        Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11290));
                    }
                    else
                    {
                        string strDate = invoiceRecord.gfmc.Substring(0, nPos);
                        bData = AES_Crypt.Decrypt(Convert.FromBase64String(strDate), bKey, bv, null);
                        if (bData == null)
                        {
                            this.operationType = OpType.ER;
                            Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11324));
                        }
                        else
                        {
                            // The timestamp is decrypted with the same key and IV and parsed with
                            // the format from resource 8884. It is accepted only if it lies
                            // between five seconds before the local DateTime.Now captured above
                            // and that moment. For example, a stamp 3 s old passes, while one 6 s
                            // old or one in the future sets ER.
                            DateTime dtServer = DateTime.ParseExact(System.Text.Encoding.Unicode.GetString(bData), 
                                ResourceStrings.StringLookup.GetString(8884), System.Globalization.CultureInfo.CurrentCulture);
                            if (dtServer.CompareTo(now) > 0 || dtServer.CompareTo(now.AddSeconds(-5)) < 0)
                            {
                                this.operationType = OpType.ER;
                                Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11358));
                            }
                            else
                            {
                                // Only after the time check does gfmc keep just the text after the
                                // first ';'. HYFP invoices also mirror it into spfmc.
                                invoiceRecord.gfmc = invoiceRecord.gfmc.Substring(nPos + 1);
                                if (invoiceRecord.fplx == InvoiceType2.HYFP)
                                {
                                    invoiceRecord.spfmc = invoiceRecord.gfmc;
                                }
                            }
                        }
                    }

                    // This runs whether or not the checks above set ER. It puts a hash of code,
                    // resource 11392 and number first, followed by a 16-slot string array and a
                    // 16-byte array.
                    invoiceRecord.data = new object[] 
                {
                    MD5_Crypt.GetHash(invoiceRecord.fpdm + ResourceStrings.StringLookup.GetString(11392) + invoiceRecord.fphm), 
                    new string[16], 
                    new byte[16]
                };
                }
                else if (this.operationType == OpType.KT || this.operationType == OpType.KC)
                {
                    // KT and KC use different key prefixes (resources 7556 and 11400) but derive
                    // the 32-byte key and 16-byte IV the same way as the KP path.
                    string key = ((this.operationType == OpType.KT) ? ResourceStrings.StringLookup.GetString(7556) : ResourceStrings.StringLookup.GetString(11400)) 
                        + this.OriginalFpdm + this.OriginalFphm;
                    byte[] sign = System.Text.Encoding.Unicode.GetBytes(MD5_Crypt.GetHashStr(key));
                    byte[] bKey = new byte[32];
                    Array.Copy(sign, 0, bKey, 0, 32);
                    byte[] bv = new byte[16];
                    Array.Copy(sign, 32, bv, 0, 16);
                    byte[] bData = AES_Crypt.Decrypt(Convert.FromBase64String(invoiceRecord.gfmc), bKey, bv, null);
                    if (bData == null)
                    {
                        this.operationType = OpType.ER;
                        Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11442));
                    }
                    else
                    {
                        invoiceRecord.gfmc = System.Text.Encoding.Unicode.GetString(bData);
                        // KC adds a second check: the part before the first ';' is decrypted with
                        // the fixed 32-byte ASCII key and 16-byte IV below, and must name this
                        // invoice and carry a current time.
                        if (this.operationType == OpType.KC)
                        {
                            int pos = invoiceRecord.gfmc.IndexOf(';');
                            if (pos < 0)
                            {
                                this.operationType = OpType.ER;
                                Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11476));
                            }
                            else
                            {

                                string strEndecry = invoiceRecord.gfmc.Substring(0, pos);
                                byte[] bKey_1 = System.Text.Encoding.ASCII.GetBytes("AES_KEY_PLACEHOLDER_32_BYTES____");
                                byte[] bv_1 = System.Text.Encoding.ASCII.GetBytes("AES_IV_PLACEHLD_");
                                bData = AES_Crypt.Decrypt(Convert.FromBase64String(strEndecry), bKey_1, bv_1, null);
                                if (bData == null)
                                {
                                    this.operationType = OpType.ER;
                                    Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11510));
                                }
                                else
                                {
                                    string strTemp = System.Text.Encoding.Unicode.GetString(bData);
                                    int pos1 = strTemp.IndexOf(ResourceStrings.StringLookup.GetString(11544));
                                    if (pos1 < 0)
                                    {
                                        this.operationType = OpType.ER;
                                        Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11550));
                                    }
                                    else
                                    {
                                        // The decrypted prefix must equal the original code
                                        // followed by the original number left-padded with zeros
                                        // to 15 digits. For example, number "123" must appear as
                                        // "000000000000123".
                                        if (!string.Equals(strTemp.Substring(0, pos1), 
                                            this.OriginalFpdm + this.OriginalFphm.PadLeft(15, '0')))
                                        {
                                            this.operationType = OpType.ER;
                                            Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11584));
                                        }
                                        else
                                        {
                                            // Both sides count seconds since the reference date
                                            // from resource 11620, and the two may differ by at
                                            // most 5 seconds. A failed parse leaves 0, so the
                                            // check then passes only if the current time is within
                                            // 5 seconds of that reference date.
                                            double timemachine = DateTime.Now.Subtract(DateTime.Parse(ResourceStrings.StringLookup.GetString(11620))).TotalSeconds;
                                            double actuallyTimer = 0;
                                            double.TryParse(strTemp.Substring(pos1 + 1), out actuallyTimer);
                                            if (Math.Abs(timemachine - actuallyTimer) > 5)
                                            {
                                                this.operationType = OpType.ER;
                                                Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(11662));
                                            }
                                            else
                                            {
                                                invoiceRecord.gfmc = invoiceRecord.gfmc.Substring(pos + 1);
                                            }
                                        }
                                    }
                                }
                            }
                            // Runs for every KC record whose outer decryption succeeded, including
                            // one just marked ER. The ER block below then clears the copied gfmc
                            // but not spfmc.
                            if (invoiceRecord.fplx == InvoiceType2.HYFP)
                            {
                                invoiceRecord.spfmc = invoiceRecord.gfmc;
                            }
                        }
                        // For KT and KC the seller/buyer address and bank fields, the remark and
                        // the three person names are cleared. The data array becomes the session
                        // key, DataArgs[1] and a hash of code, type-specific resource and number;
                        // rdmByte is reset.
                        invoiceRecord.xsdjbh = "";
                        invoiceRecord.xfdzdh = "";
                        invoiceRecord.xfyhzh = "";
                        invoiceRecord.bz = "";
                        invoiceRecord.gfdzdh = "";
                        invoiceRecord.gfyhzh = "";
                        invoiceRecord.fhr = "";
                        invoiceRecord.skr = "";
                        invoiceRecord.kpr = "";
                        invoiceRecord.data = new object[] 
                        {
                            Invoice.sessionKey, 
                            this.DataArgs[1], 
                            MD5_Crypt.GetHash(invoiceRecord.fpdm + ((this.operationType == OpType.KT) ? 
                                ResourceStrings.StringLookup.GetString(11706) : 
                                ResourceStrings.StringLookup.GetString(11698)) + invoiceRecord.fphm)
                        };
                        invoiceRecord.rdmByte = null;
                    }
                }

                // Any failed check ends here: buyer, seller, remark and person fields are blanked,
                // and the detail and list collections are dropped. Execution still continues to
                // the steps below with the wiped record.
                if (this.operationType == OpType.ER)
                {
                    invoiceRecord.sLv = "";
                    invoiceRecord.gfdzdh = "";
                    invoiceRecord.gfmc = "";
                    invoiceRecord.gfdzdh = "";
                    invoiceRecord.gfyhzh = "";
                    invoiceRecord.xfdzdh = "";
                    invoiceRecord.xfyhzh = "";
                    invoiceRecord.kpr = "";
                    invoiceRecord.skr = "";
                    invoiceRecord.fhr = "";
                    invoiceRecord.xsdjbh = "";
                    invoiceRecord.bz = "";
                    invoiceRecord.Mxxx = null;
                    invoiceRecord.Qdxx = null;
                    Invoice.Logger.Error(ResourceStrings.StringLookup.GetString(11714) + this.operationType.ToString());
                }
                // For DJ issuing, unless voiding or SkipDetailCheck is set, resource 11732 is
                // Base64-decoded as UTF-16 text and split on ';' into window titles. The list
                // needs at least nine entries, because index 8 is read.
                if (this.operationType == OpType.DJ && !isVoid && !this.SkipDetailCheck)
                {
                    string authcode = ResourceStrings.StringLookup.GetString(11732);
                    string[] ipList = System.Text.Encoding.Unicode.GetString(Convert.FromBase64String(authcode)).Split(new char[]
                    {
                        ';'
                    });
                    // FindWindow is called with a null class name and a title, and zero means no
                    // matching window. ZYFP, PTFP and DZFP accept either of two titles; JSFP,
                    // JDCFP and ESC need their single title. Each failure returns false without
                    // setting Code, and other invoice types skip this check.
                    if (this.invoiceType == InvoiceType2.ZYFP)
                    {
                        if (FindWindow(null, ipList[0]) == (IntPtr)0)
                        {
                            if (FindWindow(null, ipList[8]) == (IntPtr)0)
                            {
                                return false;
                            }
                        }
                    }
                    else if (this.invoiceType == InvoiceType2.PTFP)
                    {
                        if (FindWindow(null, ipList[1]) == (IntPtr)0)
                        {
                            if (FindWindow(null, ipList[6]) == (IntPtr)0)
                            {
                                return false;
                            }
                        }
                    }
                    else if (this.invoiceType == InvoiceType2.DZFP)
                    {
                        if (FindWindow(null, ipList[2]) == (IntPtr)0)
                        {
                            if (FindWindow(null, ipList[7]) == (IntPtr)0)
                            {
                                return false;
                            }
                        }
                    }
                    else if (this.invoiceType == InvoiceType2.JSFP)
                    {
                        if (FindWindow(null, ipList[3]) == (IntPtr)0)
                        {
                            return false;
                        }
                    }
                    else if (this.invoiceType == InvoiceType2.JDCFP)
                    {
                        if (FindWindow(null, ipList[4]) == (IntPtr)0)
                        {
                            return false;
                        }
                    }
                    else if (this.invoiceType == InvoiceType2.ESC)
                    {
                        if (FindWindow(null, ipList[5]) == (IntPtr)0)
                        {
                            return false;
                        }
                    }
                }

                TaxCard invFromServ = TaxCardFactory.CreateTaxCard();
                InvoiceHandler hander = new InvoiceHandler();
                // For DJ invoices of category NCP_SG whose buyer tax number is the card's current
                // or old tax code, buyer and seller swap tax number, name, bank account and
                // address-phone. This puts the card holder's number in the seller fields.
                if (this.operationType == OpType.DJ && invoiceRecord.zyfpLx == InvoiceCategory.NCP_SG 
                    && (invoiceRecord.gfsh.Equals(invFromServ.TaxCode) || invoiceRecord.gfsh.Equals(invFromServ.OldTaxCode)))
                {
                    string temp = invoiceRecord.gfsh;
                    invoiceRecord.gfsh = invoiceRecord.xfsh;
                    invoiceRecord.xfsh = temp;
                    temp = invoiceRecord.gfmc;
                    invoiceRecord.gfmc = invoiceRecord.xfmc;
                    invoiceRecord.xfmc = temp;
                    temp = invoiceRecord.gfyhzh;
                    invoiceRecord.gfyhzh = invoiceRecord.xfyhzh;
                    invoiceRecord.xfyhzh = temp;
                    temp = invoiceRecord.gfdzdh;
                    invoiceRecord.gfdzdh = invoiceRecord.xfdzdh;
                    invoiceRecord.xfdzdh = temp;
                }
                // Older-format JDCFP records carry the identity number in the buyer tax number
                // field.
                if (invoiceRecord.fplx == InvoiceType2.JDCFP && !invoiceRecord.isNewJdcfp)
                {
                    invoiceRecord.gfsh = invoiceRecord.sfzhm;
                }

                // The remark, ESC remark and yshwxx text have invisible characters removed, are
                // encoded with the code page named by resource 3778, and are then stored as
                // Base64. This happens before the pre-check service sees the record.
                Encoding encoding = Encoding.GetEncoding(ResourceStrings.StringLookup.GetString(3778));
                invoiceRecord.bz = Convert.ToBase64String(encoding.GetBytes(DeleteUnVisibleChar(invoiceRecord.bz, 1)));
                invoiceRecord.esc_bz = Convert.ToBase64String(encoding.GetBytes(DeleteUnVisibleChar(invoiceRecord.esc_bz, 1)));
                invoiceRecord.yshwxx = Convert.ToBase64String(encoding.GetBytes(DeleteUnVisibleChar(invoiceRecord.yshwxx, 1)));

                // Pre-check service: a null reply lets issuing continue. Otherwise the first
                // element must equal the success string from resource 2406, or it becomes the Code
                // and the method fails.
                object[] checkResult = ServiceFactory.InvokePubService(ResourceStrings.StringLookup.GetString(12280), new object[]
                {
                    invoiceRecord,
                    isVoid
                });
                if (checkResult != null && !checkResult[0].Equals(ResourceStrings.StringLookup.GetString(2406)))
                {
                    this.Code = (string)checkResult[0];
                    return false;
                }
                string result;
                if (!isVoid)
                {
                    // Handler validation is skipped when SkipDetailCheck is set, and also for
                    // voids since this whole block is for issuing only.
                    if (!this.SkipDetailCheck && !hander.ValidateServiceInvoice(invoiceRecord))
                    {
                        this.Code = hander.GetCode();
                        return false;
                    }
                    if (this.operationType == OpType.KT || this.operationType == OpType.KC)
                    {
                        invoiceRecord.gfmc = "";
                        invoiceRecord.gfsh = "";
                    }
                    // After KT and KC buyer name and tax number are blanked, the buyer and seller
                    // fields are cut to their configured limits before issuing.
                    invoiceRecord.gfmc = FieldFormatter.Text2.Format(invoiceRecord.gfmc, AppConfiguration.ConfigConstants.MaxRetryAttempts, false, true);
                    invoiceRecord.gfdzdh = FieldFormatter.Text2.Format(invoiceRecord.gfdzdh, AppConfiguration.ConfigConstants.RetryDelaySeconds, false, true);
                    invoiceRecord.gfyhzh = FieldFormatter.Text2.Format(invoiceRecord.gfyhzh, AppConfiguration.ConfigConstants.TimeoutSeconds, false, true);
                    invoiceRecord.xfmc = FieldFormatter.Text2.Format(invoiceRecord.xfmc, AppConfiguration.ConfigConstants.MaxItemsPerPage, false, true);
                    invoiceRecord.xfdzdh = FieldFormatter.Text2.Format(invoiceRecord.xfdzdh, AppConfiguration.ConfigConstants.ReadBufferSize, false, true);
                    invoiceRecord.xfyhzh = FieldFormatter.Text2.Format(invoiceRecord.xfyhzh, AppConfiguration.ConfigConstants.WriteBufferSize, false, true);
                    // The formatted buyer name goes through the BuyerName setter and is then read
                    // back from buyerName, so whatever that setter stores is what gets issued.
                    this.BuyerName = invoiceRecord.gfmc;
                    invoiceRecord.gfmc = this.buyerName;
                    result = hander.IssueInvoice(invoiceRecord, MD5_Crypt.GetHash(invoiceRecord.xfsh + ResourceStrings.StringLookup.GetString(12336)));
                    // When the handler returns the code in resource 12362, the invoice is
                    // submitted at once. A successful submit turns the result into 12374 and logs
                    // a warning; a failed submit turns it into 12434 and logs an error with the
                    // submit result.
                    if (result.Equals(ResourceStrings.StringLookup.GetString(12362)))
                    {
                        string submitResult = hander.SubmitInvoice(invoiceRecord, false);
                        if (submitResult.Equals(ResourceStrings.StringLookup.GetString(2406)))
                        {
                            result = ResourceStrings.StringLookup.GetString(12374);
                            Invoice.Logger.WarnFormat(ResourceStrings.StringLookup.GetString(12386), invoiceRecord.fpdm, invoiceRecord.fphm);
                        }
                        else
                        {
                            result = ResourceStrings.StringLookup.GetString(12434);
                            Invoice.Logger.ErrorFormat(ResourceStrings.StringLookup.GetString(12446), submitResult, invoiceRecord.fpdm, invoiceRecord.fphm);
                        }
                    }
                }
                else
                {
                    // Voiding skips the issue step and submits the record with the void flag.
                    result = hander.SubmitInvoice(invoiceRecord, true);
                }
                invoiceRecord.retCode = result;
                // Only 2406, 12374 and 12434 count as issued. 12434, a failed follow-up submit,
                // still continues to logging and returns true, with that code left in Code.
                if (!result.Equals(ResourceStrings.StringLookup.GetString(2406))
                    && !result.Equals(ResourceStrings.StringLookup.GetString(12374))
                    && !result.Equals(ResourceStrings.StringLookup.GetString(12434)))
                {
                    this.Code = result;
                    return false;
                }
                // The void flag is set only on a plain 2406 result. It is true for voids and for
                // blank-waste records.
                if (result.Equals(ResourceStrings.StringLookup.GetString(2406)))
                {
                    invoiceRecord.zfbz = isVoid || invoiceRecord.isBlankWaste;
                }
                // JDCFP records are exported in the new or legacy layout according to isNewJdcfp.
                if (invoiceRecord.fplx == InvoiceType2.JDCFP)
                {
                    FPExport fpExport = new FPExport();
                    if (invoiceRecord.isNewJdcfp)
                    {
                        fpExport.Export(invoiceRecord, false);
                    }
                    else
                    {
                        fpExport.ExportLegacy(invoiceRecord);
                    }
                }
                // The log entry picks between labels 486 and 480 for the void flag and for
                // IsSubmitted. It takes the void time or the issue date to match, and records the
                // item count.
                ProLog.Invoice(FPLX2Str(this.invoiceType), 
                    invoiceRecord.zfbz ? ResourceStrings.StringLookup.GetString(486) : ResourceStrings.StringLookup.GetString(480), 
                    invoiceRecord.zfbz ? invoiceRecord.zfsj : invoiceRecord.kprq, 
                    this.IsSubmitted ? ResourceStrings.StringLookup.GetString(486) : ResourceStrings.StringLookup.GetString(480), 
                    System.Convert.ToString(this.Items.Count));
                // Post service, called with the same arguments as the pre-check; its return value
                // is ignored.
                ServiceFactory.InvokePubService(ResourceStrings.StringLookup.GetString(12504), new object[]
                {
                    invoiceRecord,
                    isVoid
                });
                this.Code = result;
                this.ZeroTaxFlag = 0;
                return true;
            }
            this.operationType = OpType.ER;
            Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(12548));
            return false;
        }

        /// <summary>
        /// Alias for InvoiceCode2.
        /// </summary>
        public string BlueFpdm
        {
            get
            {
                return InvoiceCode2;
            }
            set
            {
                InvoiceCode2 = value;
            }
        }

        /// <summary>
        /// Alias for CurrentFphm.
        /// </summary>
        public string BlueFphm
        {
            get
            {
                return CurrentFphm;
            }
            set
            {
                CurrentFphm = value;
            }
        }

        /// <summary>
        /// Kept in discountText.
        /// </summary>
        public string VersionNumber
        {
            get
            {
                return discountText;
            }
            set
            {
                // Upper-cases and strips all leading 'V' characters, for example "v1.2" becomes
                // "1.2" and "VV3" becomes "3". A null value throws, because methods are called on
                // it directly.
                discountText = value.ToUpper().TrimStart(new char[] { 'V' });
            }
        }
    }
}
