/*
 * Checks invoice records and identifier strings before an invoice is issued. The string checks
 * return "" on success and message text otherwise. The bool checks store their reason in the
 * instance field lastError, which GetCode returns. CheckHzfwFpxx and CheckHzfwFpxxForWBJK clone
 * the record, build its content, screen its characters and may rewrite the buyer fields. They then
 * run the goods checks and CheckHzfwInvFace, which wraps item lines through ConvertInvoiceToZH,
 * encodes them with BuildTaxBlock and enforces size limits. lastError, convertedInvoice,
 * encodedInvoice and currentTaxTime are overwritten on each check, so an instance holds only its
 * latest check's results.
 */
namespace Alritec.Fwkp.BusinessObject
{
    using Alritec.FTaxBase;
    using Alritec.Framework.Plugin.Core;
    using Alritec.Framework.Plugin.Core.Crypto;
    using Alritec.Framework.Plugin.Core.Util;
    using DocumentModels;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    public partial class InvoiceHandler
    {
        private bool hasPendingCheck;
        private static bool isLoggingEnabled;
        private static bool isBackgroundInProgress;
        private bool isExtendedMode;

        private static byte[] aesKey;
        private static byte[] aesIv;
        public static string privateKey_dotnet_1;
        public static string publicKey_dotnet_2;

        /// <summary>
        /// The encoded form of the last invoice CheckHzfwInvFace accepted for encoding; the size
        /// limits there are measured on it.
        /// </summary>
        private DocumentRecord encodedInvoice;
        private DateTime currentTaxTime;
        /// <summary>
        /// The line-wrapped copy from the last ConvertInvoiceToZH call, or the input record itself
        /// when no wrapping applied.
        /// </summary>
        private InvoiceRecord convertedInvoice;
        private static ILog logger;

        private string cachedCompanyName;
        private string cachedCompanyAddress;
        private string cachedBankAccount;
        private string cachedPhoneNumber;
        private static string defaultText;
        private static string clientCode;
        /// <summary>
        /// Empty after a passing bool check, the failure message after a failing one; the
        /// constructor does not set it, so it is null until a check writes it.
        /// </summary>
        private string lastError;

        private TaxCard taxCard;
        private static Thread backgroundThread;
        private static Thread monitorThread;
        private static ushort encryptionKeyId;

        /// <summary>
        /// Runs once per AppDomain before first use, so the static keys and logger are ready for
        /// every instance and static method.
        /// </summary>
        static InvoiceHandler()
        {
            privateKey_dotnet_1 = "<RSA_PRIVATE_KEY_XML>";
            publicKey_dotnet_2 = "<RSA_PUBLIC_KEY_XML>";
            isLoggingEnabled = false;
            isBackgroundInProgress = false;
            logger = LogUtil.GetLogger<InvoiceHandler>();
            // ASCII encoding gives one byte per character, so the key and IV lengths equal the
            // lengths of these strings.
            aesKey = Encoding.ASCII.GetBytes("AES_KEY_PLACEHOLDER_0123456789AB");
            aesIv = Encoding.ASCII.GetBytes("AES_IV_PLACEHOLD");
            defaultText = "";
            clientCode = "";
        }

        public InvoiceHandler()
        {
            this.cachedCompanyName = "";
            this.cachedCompanyAddress = "";
            this.cachedBankAccount = "";
            this.cachedPhoneNumber = "";
            this.taxCard = TaxCardFactory.CreateTaxCard();
            // This reads the flag from a second card returned by TaxCardFactory, not from
            // this.taxCard; the comparison is ordinal and case-sensitive, so only the exact text
            // "true" enables it.
            this.isExtendedMode = TaxCardFactory.CreateTaxCard().GetExtandParams("fpcyqyrk_new_interface") == "true";
        }

        /// <summary>
        /// bool_4 true encrypts byte_2 and false decrypts it; both directions use a key and IV
        /// built on each call, separate from the static aesKey and aesIv fields.
        /// </summary>
        public static byte[] AES_crypt(byte[] byte_2, bool bool_4)
        {
            byte[] buffer = Encoding.ASCII.GetBytes("AES_CRYPT_KEY_PLACEHOLDER_012345");
            byte[] buffer2 = Encoding.ASCII.GetBytes("AES_CRYPT_IV_PH_");
            byte[] o = null;
            if (bool_4)
            {
                o = AES_Crypt.Encrypt(byte_2, buffer, buffer2);
            }
            else
            {
                o = AES_Crypt.Decrypt(byte_2, buffer, buffer2, null);
            }
            return o;
        }


        /// <summary>
        /// Accepts only 1 to 20 ASCII digits: "12345" returns "", while "12a", "" or a 21-digit
        /// string return the error text. Full-width digits fail because the lookup is in the
        /// literal "0123456789".
        /// </summary>
        public string CheckDkqysh(string code)
        {
            string value = "0123456789";
            if (string.IsNullOrEmpty(code))
            {
                return "抵扣清源唯一性标识不正确";
            }
            if (code.Length > 20)
            {
                return "抵扣清源唯一性标识不正确";
            }
            for (int i = 0; i < code.Length; i++)
            {
                if (value.IndexOf(code[i]) < 0)
                {
                    return "抵扣清源唯一性标识不正确";
                }
            }
            return "";
        }

        /// <summary>
        /// Only the first 15 characters are tested, with char.IsDigit, which also accepts other
        /// Unicode decimal digits; characters after position 15 and the overall length are not
        /// checked, so a 20-digit code returns "". A null fpdm throws.
        /// </summary>
        public static string CheckFpdm(string fpdm)
        {
            string strValue = "";
            for (int i = 0; i < fpdm.Length; i++)
            {
                if ((i < 15) && !char.IsDigit(fpdm[i]))
                {
                    logger.Error("发票代码非法字符：" + fpdm[i].ToString());
                    return "发票代码不能超过15位";
                }
            }
            return strValue;
        }

        public bool CheckHzfwFpxx(InvoiceRecord fpxx)
        {
            try
            {
                // This only logs; a null fpxx throws here and is caught below as a general
                // failure.
                if (fpxx.Mxxx == null)
                {
                    logger.Error("fpxx.Mxxx is null...");
                }
                // Work on a clone so the training overwrite and buyer/seller swap below never
                // change the caller's record.
                InvoiceRecord inv = fpxx.Clone();
                this.lastError = "";
                if (inv == null)
                {
                    logger.Error("inv is null...");
                    return false;
                }
                if (inv.Mxxx == null)
                {
                    logger.Error("inv.Mxxx is null...");
                }
                this.currentTaxTime = this.taxCard.TaxClock;
                string errorMessage = string.Empty;
                // The returned string is the error from building content; the out value, despite
                // its name, is the goods text that the character-class and GB2312 checks below
                // examine.
                string message = this.BuildInvoiceContent(inv, out errorMessage, true);
                if (message != "")
                {
                    logger.Error("发票信息不正确：" + message);
                    this.lastError = message;
                    return false;
                }
                // Fails on any character outside CJK U+4E00–U+9FA5, \w, the listed punctuation and
                // whitespace; for example "螺丝#" is rejected because of '#'. .NET \w is
                // Unicode-aware, so letters in other scripts still pass.
                if (Regex.IsMatch(errorMessage, "[^\\u4e00-\\u9fa5\\w（）\\-\\*\\/\"\u3001\uff0c\u3002:,\\.\\sa-zA-Z0-9_+()]"))
                {
                    this.lastError = "商品信息包含特殊字符";
                    return false;
                }
                // Records without hzfw set, or of a type other than ZYFP or PTFP, pass with no
                // further checks.
                if (!inv.hzfw || ((inv.fplx != InvoiceType2.ZYFP) && (inv.fplx != InvoiceType2.PTFP)))
                {
                    this.lastError = "";
                    return true;
                }
                if ((inv.Mxxx != null) && (inv.Mxxx.Count > 0))
                {
                    // More than 7 source items are rejected here, before any line wrapping is
                    // counted.
                    if (inv.Mxxx.Count > 7)
                    {
                        this.lastError = "开具红票时，超过7行";
                        return false;
                    }
                    // On a training card the buyer fields are replaced with fixed values. This
                    // happens before the swap test, so the swap then compares these fixed values
                    // against the card's codes.
                    if (this.taxCard.IsTrain)
                    {
                        inv.gfsh = "910000111111111";
                        inv.gfmc = "培训单位";
                        inv.gfdzdh = "培训单位";
                        inv.gfyhzh = "培训单位";
                        inv.spfnsrsbh = "910000111111111";
                        inv.spfmc = "培训单位";
                    }
                    // For NCP_SG records whose buyer tax code equals this card's current or old
                    // code, the buyer and seller tax code, name, bank account and address/phone
                    // fields are exchanged in pairs.
                    if ((inv.zyfpLx == InvoiceCategory.NCP_SG) && (inv.gfsh.Equals(this.taxCard.TaxCode) || inv.gfsh.Equals(this.taxCard.OldTaxCode)))
                    {
                        string str3 = inv.gfsh;
                        inv.gfsh = inv.xfsh;
                        inv.xfsh = str3;
                        str3 = inv.gfmc;
                        inv.gfmc = inv.xfmc;
                        inv.xfmc = str3;
                        str3 = inv.gfyhzh;
                        inv.gfyhzh = inv.xfyhzh;
                        inv.xfyhzh = str3;
                        str3 = inv.gfdzdh;
                        inv.gfdzdh = inv.xfdzdh;
                        inv.xfdzdh = str3;
                    }
                    // ValidateGoodsItems returns "" when the items pass, so its result becomes
                    // lastError directly.
                    this.lastError = ValidateGoodsItems(inv);
                    if (this.lastError != "")
                    {
                        return false;
                    }
                    if (!IsValidGb2312Text(errorMessage))
                    {
                        this.lastError = "商品信息包含无法打印的字符";
                        return false;
                    }
                    // CheckHzfwInvFace writes its own lastError on failure, so no message is set
                    // here.
                    if (!this.CheckHzfwInvFace(inv))
                    {
                        return false;
                    }
                    this.lastError = "";
                    return true;
                }
                // Reached when hzfw is set but the record has no items.
                this.lastError = "该发票为正常发票，请检查传入参数";
                return false;
            }
            catch (Exception exception)
            {
                logger.Error("检查红字发票信息失败：" + exception.Message);
                this.lastError = "检查发票信息失败";
                return false;
            }
        }

        /// <summary>
        /// 外部接口检查红字发票信息，不限制明细行数
        /// </summary>
        public bool CheckHzfwFpxxForWBJK(InvoiceRecord fpxx)
        {
            // Follows the same steps as CheckHzfwFpxx without the 7-item source check and the
            // null-item logging. CheckHzfwInvFace still rejects more than 7 lines after wrapping.
            try
            {
                InvoiceRecord inv = fpxx.Clone();
                this.lastError = "";
                if (inv == null)
                {
                    return false;
                }
                this.currentTaxTime = this.taxCard.TaxClock;
                string errorMessage = string.Empty;
                string message = this.BuildInvoiceContent(inv, out errorMessage, true);
                if (message != "")
                {
                    logger.Error("发票信息不正确：" + message);
                    this.lastError = message;
                    return false;
                }
                if (Regex.IsMatch(errorMessage, "[^\\u4e00-\\u9fa5\\w（）\\-\\*\\/\"\u3001\uff0c\u3002:,\\.\\sa-zA-Z0-9_+()]"))
                {
                    this.lastError = "商品信息包含特殊字符";
                    return false;
                }
                if (!inv.hzfw || ((inv.fplx != InvoiceType2.ZYFP) && (inv.fplx != InvoiceType2.PTFP)))
                {
                    this.lastError = "";
                    return true;
                }
                if ((inv.Mxxx != null) && (inv.Mxxx.Count > 0))
                {
                    if (this.taxCard.IsTrain)
                    {
                        inv.gfsh = "910000111111111";
                        inv.gfmc = "培训单位";
                        inv.gfdzdh = "培训单位";
                        inv.gfyhzh = "培训单位";
                        inv.spfnsrsbh = "910000111111111";
                        inv.spfmc = "培训单位";
                    }
                    if ((inv.zyfpLx == InvoiceCategory.NCP_SG) && (inv.gfsh.Equals(this.taxCard.TaxCode) || inv.gfsh.Equals(this.taxCard.OldTaxCode)))
                    {
                        string str3 = inv.gfsh;
                        inv.gfsh = inv.xfsh;
                        inv.xfsh = str3;
                        str3 = inv.gfmc;
                        inv.gfmc = inv.xfmc;
                        inv.xfmc = str3;
                        str3 = inv.gfyhzh;
                        inv.gfyhzh = inv.xfyhzh;
                        inv.xfyhzh = str3;
                        str3 = inv.gfdzdh;
                        inv.gfdzdh = inv.xfdzdh;
                        inv.xfdzdh = str3;
                    }
                    this.lastError = ValidateGoodsItems(inv);
                    if (this.lastError != "")
                    {
                        return false;
                    }
                    if (!IsValidGb2312Text(errorMessage))
                    {
                        this.lastError = "商品信息包含无法打印的字符";
                        return false;
                    }
                    if (!this.CheckHzfwInvFace(inv))
                    {
                        return false;
                    }
                    this.lastError = "";
                    return true;
                }
                this.lastError = "该发票为正常发票，请检查传入参数";
                return false;
            }
            catch (Exception exception)
            {
                logger.Error("检查红字发票信息失败：" + exception.Message);
                this.lastError = "检查发票信息失败";
                return false;
            }
        }


        public bool CheckHzfwInvFace(InvoiceRecord fpxx)
        {
            // The wrapped copy is stored in the field because BuildTaxBlock below needs it.
            this.convertedInvoice = this.ConvertInvoiceToZH(fpxx);
            // A converted list shorter than the source, or empty, means wrapping failed. An item
            // whose name and unit both wrap to zero segments yields no lines and also ends here.
            if ((this.convertedInvoice == null) || (this.convertedInvoice.Mxxx.Count < fpxx.Mxxx.Count) || (this.convertedInvoice.Mxxx.Count <= 0))
            {
                this.lastError = "发票明细为空或者转换错误";
                return false;
            }
            // The limit counts wrapped lines: 3 items that each wrap to 3 lines give 9 and are
            // rejected.
            if (this.convertedInvoice.Mxxx.Count > 7)
            {
                this.lastError = "发票明细行数超过 7 行";
                return false;
            }
            this.encodedInvoice = BuildTaxBlock(fpxx, this.convertedInvoice);
            if (this.encodedInvoice == null)
            {
                this.lastError = "发票明细信息转换为开票信息失败";
                return false;
            }
            // The title is measured with ToolUtil.GetByteCount, and each entry adds 1 to the
            // total; the sum may not exceed 0x150 (336).
            int num = ToolUtil.GetByteCount(this.encodedInvoice.GetTitle()) + this.encodedInvoice.GetEntries().Count;
            if (num > 0x150)
            {
                this.lastError = "发票信息数据大小超出打印机发票开票数据Buffer大小";
                return false;
            }
            // The running total starts at entry count minus one.
            int num2 = this.encodedInvoice.GetEntries().Count - 1;
            for (int i = 0; i < this.encodedInvoice.GetEntries().Count; i++)
            {
                // Indices 2, 3 and multiples of 3 above 3 (6, 9, …) are skipped. Every other entry
                // adds its character length divided by 8, rounded up, so an entry of 17 characters
                // adds 3 and an empty one adds 0.
                if (!(((i == 2) || (i == 3)) || ((i > 3) && ((i % 3) == 0))))
                {
                    string s = this.encodedInvoice.GetEntries()[i];
                    int length = s.Length;
                    int num4 = 0;
                    if (length > 0)
                    {
                        num4 = length / 8;
                        if ((length % 8) > 0)
                        {
                            num4++;
                        }
                    }
                    num2 += num4;
                }
            }
            // Example: 5 entries start the total at 4. Index 0 with 10 characters adds 2, index 1
            // with 8 adds 1 and index 4 empty adds 0, giving 7, well under 46.
            if (num2 > 46)
            {
                this.lastError = "发票信息数据大小超出打印机发票开票数据Buffer大小";
                return false;
            }
            this.lastError = "";
            return true;
        }

        public string CheckTaxCode(string taxCode, InvoiceType2 fplx)
        {
            // Its callers take "" as success, like the other checks here.
            string result = ValidateTaxNumber(taxCode, false, fplx);
            // ValidateTaxNumber is called with false. A result equal to resource string 2406 is
            // mapped to ""; any other result is returned unchanged as the message.
            return result == ResourceStrings.StringLookup.GetString(2406) ? "" : result;
        }


        /// <summary>
        /// Same digit rule as CheckDkqysh (1 to 20 ASCII digits) with a different message.
        /// </summary>
        public string CheckZzjgdm(string code)
        {
            string value = "0123456789";
            if (string.IsNullOrEmpty(code))
            {
                return "服务器返回,机构代码不正确";
            }
            if (code.Length > 20)
            {
                return "服务器返回,机构代码不正确";
            }
            for (int i = 0; i < code.Length; i++)
            {
                if (value.IndexOf(code[i]) < 0)
                {
                    return "服务器返回,机构代码不正确";
                }
            }
            return "";
        }

        /// <summary>
        /// Only null, empty or over 0x16 (22) characters are rejected; any characters are accepted.
        /// </summary>
        public string CheckZzjgdm_New(string code)
        {
            string str = "";
            if (string.IsNullOrEmpty(code))
            {
                return "服务器返回,机构代码不正确";
            }
            if (code.Length > 0x16)
            {
                return "服务器返回,机构代码不正确";
            }
            return str;
        }

        public static string ComputeFloatNumber(string number, int maxLength)
        {
            int num4;
            decimal num2 = 0M;
            bool flag = true;
            int length = number.Length;
            int index = number.IndexOf('.');
            // A leading '-' is removed and remembered so the digits are processed unsigned and the
            // sign is put back on return. An empty string passes through as "".
            if (((length > 0) && (number[0] == '-')) && length > 0)
            {
                number = number.Substring(1, length - 1);
                length = number.Length;
                index = number.IndexOf('.');
                flag = false;
            }
            // Without a decimal point maxLength becomes the full length, so integers are never
            // cut. If the point lies beyond maxLength, the limit moves just past it so the integer
            // part is kept.
            if (index == -1)
            {
                maxLength = length;
            }
            else if (index > maxLength)
            {
                maxLength = index + 1;
            }
            if (length > maxLength)
            {
                // One extra character beyond maxLength is kept and then rounded away. exp equals
                // the kept decimals minus one, or 0 when at most one decimal remains. Example:
                // "3.14159" with maxLength 4 becomes "3.141", exp 5-1-2=2, giving
                // RoundToDecimals(3.141, 2).
                number = number.Substring(0, maxLength + 1);
                length = number.Length;
                num2 = ObjectToDecimal(number);
                int exp = length - index;
                if (exp < 3)
                {
                    exp = 0;
                }
                else
                {
                    exp -= 2;
                }
                decimal num3 = RoundToDecimals(num2, exp);
                // Both results format the decimal with ToString, so the current culture controls
                // the decimal separator.
                return (flag ? num3.ToString() : ("-" + num3));
            }
            // A fraction made only of zeros is dropped together with the point: "5.000" and "5."
            // become "5", while "5.010" is returned unchanged because trailing zeros are not
            // trimmed otherwise.
            if (index != -1)
            {
                num4 = index + 1;
                while ((num4 < length) && (number[num4] == '0'))
                {
                    num4++;
                }
                if (num4 == length)
                {
                    number = number.Substring(0, index);
                }
            }
            return (flag ? number : ("-" + number));
        }

        public InvoiceRecord ConvertInvoiceToZH(InvoiceRecord fpxx)
        {
            try
            {
                // The input comes back unchanged when it is null or hzfw is not set. It also comes
                // back when yysbz is non-empty with '0' as its second character; a one-character
                // yysbz throws and is caught below, with the same result.
                if (fpxx == null) 
                {
                    return fpxx;
                }
                if (!fpxx.hzfw) 
                {
                    return fpxx;
                }
                if ((fpxx.yysbz != string.Empty) && (fpxx.yysbz[1] == '0'))
                {
                    return fpxx;
                }
                // The field is assigned before the item check, so if Mxxx is null it holds a clone
                // with an empty list while the input is returned.
                this.convertedInvoice = fpxx.Clone();
                this.convertedInvoice.Mxxx = new List<Dictionary<InvoiceItemField, string>>();
                int num = 1;
                if (fpxx.Mxxx == null)
                {
                    logger.Error("fpxxIn.Mxxx is null");
                    return fpxx;
                }
                foreach (Dictionary<InvoiceItemField, string> dictionary in fpxx.Mxxx)
                {
                    // Common.ZheHang splits the name and the unit into segments; a null from
                    // either aborts the whole conversion with null and sets lastError.
                    string[] mc_ZH = Common.ZheHang(dictionary[InvoiceItemField.SPMC], "MC");
                    string[] dw_ZH = Common.ZheHang(dictionary[InvoiceItemField.JLDW], "DW");
                    if ((mc_ZH == null) || (dw_ZH == null))
                    {
                        this.lastError = "超长超宽发票明细转换错误";
                        logger.Error("发票明细行转换为折行数据失败，返回 null");
                        return null;
                    }
                    int num2 = Math.Max(mc_ZH.Length, dw_ZH.Length);
                    for (int i = 0; i < num2; i++)
                    {
                        if (i == 0)
                        {
                            Dictionary<InvoiceItemField, string> _ZH = new Dictionary<InvoiceItemField, string>(dictionary);
                            if (mc_ZH.Length > i)
                            {
                                _ZH[InvoiceItemField.SPMC] = mc_ZH[i];
                            }
                            else
                            {
                                _ZH[InvoiceItemField.SPMC] = "";
                            }
                            if (dw_ZH.Length > i)
                            {
                                _ZH[InvoiceItemField.JLDW] = dw_ZH[i];
                            }
                            else
                            {
                                _ZH[InvoiceItemField.JLDW] = "";
                            }
                            // Every line from one item gets BZ set to the item's 1-based number,
                            // so wrapped lines can be grouped back to their source item.
                            _ZH[InvoiceItemField.BZ] = num.ToString();
                            this.convertedInvoice.Mxxx.Add(_ZH);
                        }
                        else
                        {
                            // Continuation lines have every listed field set to "" and only the
                            // name and unit segments filled.
                            Dictionary<InvoiceItemField, string> _ZH = new Dictionary<InvoiceItemField, string>(12);
                            _ZH[InvoiceItemField.SPMC] = "";
                            _ZH[InvoiceItemField.JLDW] = "";
                            _ZH[InvoiceItemField.GGXH] = "";
                            _ZH[InvoiceItemField.SL] = "";
                            _ZH[InvoiceItemField.DJ] = "";
                            _ZH[InvoiceItemField.JE] = "";
                            _ZH[InvoiceItemField.SLV] = "";
                            _ZH[InvoiceItemField.SE] = "";
                            _ZH[InvoiceItemField.HSJBZ] = "";
                            _ZH[InvoiceItemField.SPSM] = "";
                            _ZH[InvoiceItemField.FPHXZ] = "";
                            _ZH[InvoiceItemField.BZ] = num.ToString();
                            if (mc_ZH.Length > i) 
                                _ZH[InvoiceItemField.SPMC] = mc_ZH[i];
                            
                            if (dw_ZH.Length > i) 
                                _ZH[InvoiceItemField.JLDW] = dw_ZH[i];
                            
                            this.convertedInvoice.Mxxx.Add(_ZH);
                        }
                    }
                    num++;
                }
                return this.convertedInvoice;
            }
            catch (Exception exception)
            {
                // Any exception returns the unwrapped input, so callers cannot tell a failed
                // conversion from an invoice that needed none.
                logger.Error("发票明细错误，无法转换：" + exception.Message);
                return fpxx;
            }
        }

        /// <summary>
        /// Returns the result of the most recent bool check: "" after a pass, the message after a
        /// failure, or null if no check has run.
        /// </summary>
        public string GetCode()
        {
            return this.lastError;
        }
    }
}
