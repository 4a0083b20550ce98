/*
 * Adds goods lines and discount lines to an invoice and checks the invoice data before it is
 * issued. The AddSpxx overloads append lines through InsertSpxx. AddZkxx checks a run of
 * consecutive goods lines ending at lastIndex, works out the amount and tax of one negative
 * discount line, inserts it right after that run and marks the run as discounted. Results come
 * back as an index or -1, with the reason in Code and, for some failures, a 1-based line number in
 * Params. CheckFpData fetches or receives an InvoiceRecord, may decrypt its buyer name,
 * Base64-encodes its text fields and passes it to InvoiceHandler for the final validation.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Data;

using System.Runtime.InteropServices;

using log4net;

using System.Security.Cryptography;

using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Fwkp.BusinessObject
{
	/// <summary>
	/// 一张发票的对象抽象
	/// </summary>
	public partial class Invoice 
	{
        private bool dbtsFlag;
        private bool motorVersionNewFlag;
        private bool SkipXtTypeCheck;
        private bool SnyEnabled;
        /// <summary>
        /// When true, CheckFpData returns success at once, without decrypting, encoding or
        /// validating the record.
        /// </summary>
        private bool SkipDetailCheck;
        /// <summary>
        /// Alone, this makes CheckFpData decrypt the buyer name, and it makes
        /// CheckFpData_WBJK_ChaiFen run the full record check.
        /// </summary>
        private bool IsQuotaExempt;
        /// <summary>
        /// When true, AddZkxx accepts only one discounted line and names the discount line after
        /// that goods line instead of using FormatLineSuffix.
        /// </summary>
        private bool SkipDiscountLines;
        private bool IsSubmitted;
        /// <summary>
        /// Together with SpecialType, this chooses how AddZkxx works: when true and the category is
        /// not HYSY, totals use tax-inclusive amounts and the discount is split into net amount and
        /// tax.
        /// </summary>
        private bool CheckAmountFlag;
        private static bool SkipSetup = false;
        private static bool fpCxFlag = false;
        private bool softwareCardMode;
        private bool sellerGoodsServiceFlag;
        /// <summary>
        /// While set, AddZkxx refuses every discount with code 0031.
        /// </summary>
        private bool AppendBlankRate;
        private bool IsFixedBatch;
        private static byte[] SecretKey = new byte[48];
        private byte[] HashBuffer;
        private static byte[] legacyKey = null;
        private static byte[] sessionKey = null;
        private static Invoice.CheckSLvDelegate taxRateValidator;
        private Dictionary<string, object> ExtraFields;
        private Dictionary<string, object> SavedFields;
        public string dy_mb;
        private InvoiceType2 invoiceType;
        private static ILog Logger = LogUtil.GetLogger<Invoice>();
        /// <summary>
        /// Set to 1 only while CheckFpData runs inside CheckFpData_WBJK_ChaiFen, then set back to
        /// 0.
        /// </summary>
        private int ChaiFenMode;
        /// <summary>
        /// Set to 1 by AddZkxx when a CEZS discount line has its tax capped or its amount
        /// rebalanced.
        /// </summary>
        private int ZeroTaxFlag;
        internal static int[] FieldLengths = null;
        private static int Counter = 0;
        /// <summary>
        /// Ordered goods and discount lines. Each discount line sits directly after the goods lines
        /// it discounts.
        /// </summary>
        private List<InvoiceItem> Items;
        private object[] DataArgs;
        private OpType operationType;
        /// <summary>
        /// Filled with the 1-based number of the failing line when AddZkxx returns code 0038 or
        /// 0044.
        /// </summary>
        public string[] Params;
        private string Remark2;
        /// <summary>
        /// OriginalFpdm and OriginalFphm are joined to a resource prefix, and the result is hashed
        /// to build the AES key and IV in CheckFpData.
        /// </summary>
        private string OriginalFpdm;
        private string branchCode;
        private string bureauCodeValue;
        private string ChargeMode;
        private string externalLinkCode;
        private string SellerName;
        private string SellerAddressPhone2;
        private string SellerBankAccount;
        private string reservedField1;
        private string customsCertNo;
        private string machineCertNo;
        private string OriginalFphm;
        private string mobilePhone;
        private string engineNumber;
        private string Remark3;
        private string manufacturerName;
        private string phone;
        private string accountNumber;
        private string address;
        private string bankName;
        private string companyName;
        private string sellerCode;
        private string issueDate;
        private string machineNumber;
        private string reservedField2;
        private string taxAuthorityName;
        private string ReviewerName2;
        private string Drawer2;
        private string Cashier;
        private string PayeeName;
        private string enterpriseCode;
        private string transportGoodsInfo;
        private string ownerName;
        private string CargoListNo;
        private string measurementUnit;
        private string buyerAddressPhone;
        private string buyerBankAccount;
        private string sellerAddressPhone;
        private string sellerBankAccount;
        private string remark;
        private string drawer;
        private string RawTaxCardData;
        private string reviewer;
        private string redNumber;
        private string CommodityCode;
        private string InvoiceCode2;
        private string CurrentFphm;
        private string salesDocumentNumber;
        private string reservedField3;
        private string reservedField4;
        private string taxRateText;
        private string FieldLabel;
        private string pendingTaxCode;
        /// <summary>
        /// pendingTaxCode and CachedMessage are both set to null once a discount line is inserted.
        /// </summary>
        private string CachedMessage;
        private string invoiceRequestSerial;
        private string buyerName;
        private string CodeText;
        private string discountText;
        private string KeyCode;
        private string goodsDescription;
        private string conditionalNote;
        private string SellerName3;
        private string SellerTaxNumber;
        private string SellerAddress;
        private string SellerBankAccount3;
        private string BuyerAddress;
        private string ExtraInfo;
        private string SellerBankName;
        private string SellerPhone;
        private string BuyerTaxNumber;
        private string BuyerBankName;
        private string BuyerBankAccount2;
        private string BuyerPhone;
        private string Payee2;
        private string Reviewer2;
        private string transactionName;
        private string transactionTaxId;
        private string enterpriseName;
        private string AgentName;
        private string AgentTaxNumber;
        private string AgentAddress;
        private string productionName;
        private string productionTaxId;
        private string OriginalInvoiceDate;
        private string OriginalInvoiceCode;
        private string OriginalInvoiceNumber;
        private string escRemark;
        private string escDrawer;
        private string enterpriseTaxNo;
        private string classificationCode;
        private string sellerBank;
        private string itemCode;
        private string bankDisplayName;
        private string shortName;
        private string retailFlag;
        private string InvoiceTypeCode;
        private InvoiceCategory SpecialType;

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Every AddSpxx overload passes -1 as the position to InsertSpxx and returns InsertSpxx's
        /// result unchanged.
        /// </summary>
        public int AddSpxx(InvoiceItem item)
        {
            int i = InsertSpxx(-1, item);
            return i;
        }
        public int AddSpxx(string je, string kce, InvoiceCategory category)
        {
            int i = InsertSpxx(-1, "", je, kce, category);
            return i;
        }
        public int AddSpxx(string spmc, string je, string kce, InvoiceCategory category)
        {
            int i = InsertSpxx(-1, spmc, je, kce, category);
            return i;
        }
        public int AddSpxx(string spmc, string je, string kce, string slv, string dj, string sl, bool qd, InvoiceCategory category)
        {
            int i = InsertSpxx(-1, spmc, je, kce, slv, dj, sl, qd, category);
            return i;
        }
        /// <summary>
        /// 添加折扣信息, 把商品和折扣绑在一起
        /// </summary>
        /// <param name="lastIndex">spxx[lastIndex 减去要折扣的个数 + 1]到要折扣的商品</param>
        /// <param name="count">折扣的个数, 有几行商品折扣</param>
        /// <param name="discountRate">要添加的折扣名称</param>
        /// <param name="discountAmount">要添加的折扣金额</param>
        /// <returns>放回发票中折扣条目的下标</returns>
        public int AddZkxx(int lastIndex, int count, string discountRate, string discountAmount)
        {
            // This check fails without setting Code here, so the caller reads whatever Code
            // ValidateLargeInvoiceDetail left.
            if (!ValidateLargeInvoiceDetail(ResourceStrings.StringLookup.GetString(480)))
            {
                return -1;
            }
            if (invoiceType == InvoiceType2.HYFP)
            {
                this.Code = "0047";
                return -1;
            }
            if (this.AppendBlankRate)
            {
                this.Code = "0031";
                return -1;
            }
            if (count < 1 || count > lastIndex + 1)
            {
                this.Code = "0039"; // 要折扣的项错误
                return -1;
            }
            InvoiceItem spxx = Items[lastIndex];
            if (spxx.GetLineNature() == LineNature.ZKXX)
            {
                this.Code = "0040"; //方向为负的折扣行不能再折扣处理
                return -1;
            }
            if (spxx.GetLineNature() == LineNature.SPXX_ZK)
            {
                this.Code = "0041";    //折扣发票行不能折扣
                return -1;
            }
            if (SkipDiscountLines && count > 1)
            {
                this.Code = "0046";    //要折扣的商品不能大于1行
                return -1;
            }
            // Room for one more line is checked before anything changes, because a success inserts
            // exactly one line.
            if (!CanAddSpxx(1, true))
            {
                return -1;
            }
            // Each line in the run is checked again, including the last one, and each must have
            // the same SLv string as Items[lastIndex]. After this loop spxx holds the first line
            // of the run, whose rate the discount line later takes.
            for (int i = count; i > 0; i--)
            {
                spxx = Items[lastIndex - i + 1];
                if (spxx.GetLineNature() == LineNature.ZKXX || spxx.GetLineNature() == LineNature.SPXX_ZK)
                {
                    this.Code = "0042"; //要处理的两相中包括反折扣行或者已经折扣行
                    return -1;
                }
                else
                {
                    if (string.Equals(Items[lastIndex].SLv, spxx.SLv))
                    {
                        continue;
                    }
                    else
                    {
                        this.Code = "0048"; // 要折扣的行税率必须一致
                        return -1;
                    }
                }
            }
            // The amount is normalised with RoundingMode first. It is rejected when it equals the
            // constant that starts the running totals below.
            discountAmount = FieldFormatter.Text2.CleanText(discountAmount, AppConfiguration.ConfigConstants.RoundingMode);
            if (FieldFormatter.Text2.AmountEquals(discountAmount, AppConfiguration.ConfigConstants.BaseResourcePath))
            {
                this.Code = "0045";
                return -1;
            }
            discountRate = FieldFormatter.Text2.CleanText(discountRate, AppConfiguration.ConfigConstants.PrintMarginMm);
            string goodsTotal = AppConfiguration.ConfigConstants.BaseResourcePath;
            string taxTotal = AppConfiguration.ConfigConstants.BaseResourcePath;

            for (int i = 0; i < count; i++)
            {
                // goodsTotal adds up tax-inclusive amounts in tax-inclusive mode and net Je
                // otherwise. taxTotal always adds up Se.
                if (CheckAmountFlag && SpecialType != InvoiceCategory.HYSY)
                {
                    goodsTotal = FieldFormatter.Text2.Add(Items[lastIndex - i].GetAmountWithTax(), goodsTotal);
                }
                else
                {
                    goodsTotal = FieldFormatter.Text2.Add(Items[lastIndex - i].Je, goodsTotal);
                }

                taxTotal = FieldFormatter.Text2.Add(Items[lastIndex - i].Se, taxTotal);
            }
            // The discount is negative, so its negated value is compared with the goods total. For
            // example, a discount of -120 on goods worth 100 is rejected.
            if (FieldFormatter.Text2.Exceeds(FieldFormatter.Text2.Negate(discountAmount), goodsTotal, false))
            {
                this.Code = ResourceStrings.StringLookup.GetString(7466);
                return -1;
            }
            // The caller's rate is kept when either comparison with the amount agrees. Otherwise
            // it is recomputed as -discountAmount / goodsTotal, so -10 on 100 gives 0.1 before
            // formatting.
            if (!FieldFormatter.Text2.NameMatchesRate(goodsTotal, discountRate, FieldFormatter.Text2.Negate(discountAmount), AppConfiguration.ConfigConstants.RoundingMode, AppConfiguration.ConfigConstants.BaseResourcePath) && !FieldFormatter.Text2.NameMatchesRatio(FieldFormatter.Text2.Negate(discountAmount), goodsTotal, discountRate, AppConfiguration.ConfigConstants.PrintMarginMm, AppConfiguration.ConfigConstants.BaseResourcePath))
            {
                discountRate = FieldFormatter.Text2.Divide(FieldFormatter.Text2.Negate(discountAmount), goodsTotal, AppConfiguration.ConfigConstants.PrintMarginMm);
            }
            string discountName = Items[lastIndex].Spmc;
            if (!SkipDiscountLines)
            {
                discountName = FormatLineSuffix(discountRate, count);
            }
            // The discount line takes the rate of the run, which is uniform after the loop above.
            // It also takes the tax-inclusive mode and category of this invoice and the Bmjc of
            // the last goods line.
            InvoiceItem discountLine = new InvoiceItem(discountName, "", spxx.SLv);
            discountLine.Kce = ResourceStrings.StringLookup.GetString(480);
            discountLine.SetLineNature(LineNature.ZKXX);
            discountLine.SetAmountMode(CheckAmountFlag);
            discountLine.SetCategory(SpecialType);
            discountLine.Bmjc = Items[lastIndex].Bmjc;

            // In tax-inclusive mode, Je is the net part of the gross discount. netTotal is the net
            // sum of the run and is used to spot a discount that cancels the whole run.
            if (CheckAmountFlag && SpecialType != InvoiceCategory.HYSY)
            {
                string netTotal = ResourceStrings.StringLookup.GetString(480);
                for (int i = 0; i < count; i++)
                {
                    netTotal = FieldFormatter.Text2.Add(Items[lastIndex - i].Je, netTotal);
                }
                // A discount equal to the whole gross total gets exactly -netTotal, so the run
                // nets to zero with no rounding left over.
                if (FieldFormatter.Text2.AmountEquals(FieldFormatter.Text2.Negate(discountAmount), goodsTotal))
                {
                    discountLine.Je = FieldFormatter.Text2.Negate(netTotal);
                }
                else
                {
                    if (SpecialType == InvoiceCategory.JZ_50_15 || SpecialType == InvoiceCategory.CEZS)
                    {
                        discountLine.Je = FieldFormatter.Text2.ComputeAmount(SpecialType, discountAmount, AppConfiguration.ConfigConstants.RoundingMode, null, discountLine);
                    }
                    else
                    {
                        // For other categories the gross discount is divided by the line rate plus
                        // a resource constant, with RoundingMode.
                        discountLine.Je = FieldFormatter.Text2.Divide(discountAmount, FieldFormatter.Text2.Add(spxx.SLv, ResourceStrings.StringLookup.GetString(7478)), AppConfiguration.ConfigConstants.RoundingMode);
                    }
                    // If a partial discount still rounds to the full net total, Je is shifted by a
                    // resource-defined amount.
                    if (FieldFormatter.Text2.AmountEquals(FieldFormatter.Text2.Negate(discountLine.Je), netTotal))
                    {
                        discountLine.Je = FieldFormatter.Text2.Add(discountLine.Je, ResourceStrings.StringLookup.GetString(5232));
                    }
                }
            }
            else
            {
                discountLine.Je = discountAmount;
            }
            // Outside tax-inclusive mode, a discount that covers the whole goods total takes the
            // negated tax sum of the run, so the taxes cancel exactly.
            if (!CheckAmountFlag && FieldFormatter.Text2.AmountEquals(FieldFormatter.Text2.Negate(discountAmount), goodsTotal))
            {
                discountLine.Se = FieldFormatter.Text2.Negate(taxTotal);
            }
            else
            {
                if (SpecialType == InvoiceCategory.HYSY)
                {
                    // For HYSY the tax is Je × SLv divided by a resource constant minus SLv.
                    discountLine.Se = FieldFormatter.Text2.Divide(FieldFormatter.Text2.Multiply(discountLine.Je, spxx.SLv), FieldFormatter.Text2.Subtract(ResourceStrings.StringLookup.GetString(7478), spxx.SLv, 0), AppConfiguration.ConfigConstants.RoundingMode);
                }
                else if (!CheckAmountFlag)
                {
                    if (SpecialType == InvoiceCategory.JZ_50_15 || InvoiceKindValue == InvoiceCategory.CEZS)
                    {
                        discountLine.Se = FieldFormatter.Text2.ComputeSpecialTax(InvoiceKindValue, discountLine.Je, AppConfiguration.ConfigConstants.RoundingMode, discountLine);
                    }
                    else
                    {
                        discountLine.Se = FieldFormatter.Text2.ComputeTax(discountLine.Je, spxx.SLv, AppConfiguration.ConfigConstants.RoundingMode);
                    }
                }
                else
                {
                    // In tax-inclusive mode the tax is what is left of the gross discount after
                    // the net part: Se = discountAmount − Je.
                    discountLine.Se = FieldFormatter.Text2.Subtract(discountAmount, discountLine.Je, 0);
                }
                // The discount tax is capped so it never removes more tax than the run carries.
                // For example, a computed -13.01 against a run tax of 13.00 becomes -13.00.
                if (FieldFormatter.Text2.Exceeds(FieldFormatter.Text2.Negate(discountLine.Se), taxTotal, false))
                {
                    discountLine.Se = FieldFormatter.Text2.Negate(taxTotal);
                    if (SpecialType == InvoiceCategory.CEZS)
                    {
                        discountLine.SetQuantity(1);
                        ZeroTaxFlag = 1;
                    }
                }
            }
            // The net amount, the tax and, when the limit is positive, the tax-inclusive amount
            // must fit configured string lengths. The tax-inclusive limit allows one more
            // character when the value starts with a resource-defined prefix.
            if (discountLine.Je.Length > AppConfiguration.ConfigConstants.MaxHistoryDays ||
                discountLine.Se.Length > AppConfiguration.ConfigConstants.MaxPrintCopies ||
                (AppConfiguration.ConfigConstants.NoSelectionIndex > 0 &&
                discountLine.GetAmountWithTax().Length > AppConfiguration.ConfigConstants.NoSelectionIndex + (discountLine.GetAmountWithTax().StartsWith(ResourceStrings.StringLookup.GetString(5748)) ? 1 : 0)))
            {
                this.Code = "0038";
                Params = new string[] { Convert.ToString(lastIndex + 1) };
                return -1;
            }
            // After tax capping, Je is rebuilt as discountAmount − Se, so that Je + Se equals the
            // caller's gross discount exactly.
            if (CheckAmountFlag && SpecialType != InvoiceCategory.HYSY)
            {
                if (!FieldFormatter.Text2.AmountEquals(FieldFormatter.Text2.Add(discountLine.Je, discountLine.Se), discountAmount))
                {
                    discountLine.Je = FieldFormatter.Text2.Subtract(discountAmount, discountLine.Se, 0);
                    if (SpecialType == InvoiceCategory.CEZS)
                    {
                        discountLine.SetQuantity(1);
                        ZeroTaxFlag = 1;
                    }
                }
            }
            // The line is inserted after the last discounted line so that it follows its goods.
            // The lines of the run are then marked SPXX_ZK, and that mark makes later AddZkxx
            // calls on them fail with 0041 or 0042.
            Items.Insert(lastIndex + 1, discountLine);
            for (int i = 0; i < count; i = i + 1)
            {
                Items[lastIndex - i].SetLineNature(LineNature.SPXX_ZK);
            }
            pendingTaxCode = null;
            CachedMessage = null;
            this.Code = "0000";
            return lastIndex + 1;
        }

        /// <summary>
        /// Adds the discount through the four-argument overload, then replaces the computed tax
        /// with discountTax. The run still sits at lastIndex - i, because the new line went in
        /// after it.
        /// </summary>
        public int AddZkxx(int lastIndex, int count, string discountRate, string discountAmount, string discountTax)
        {
            int num = AddZkxx(lastIndex, count, discountRate, discountAmount);
            if (num < 0)
            {
                return num;
            }
            string linesTax = AppConfiguration.ConfigConstants.BaseResourcePath;
            for (int i = 0; i < count; i++)
            {
                linesTax = FieldFormatter.Text2.Add(Items[lastIndex - i].Se, linesTax);
            }
            // A tax larger than the run's tax removes the new line again through DelSpxx and
            // reports 0044 with the 1-based line number.
            if (FieldFormatter.Text2.Exceeds(FieldFormatter.Text2.Negate(discountTax), linesTax, false))
            {
                if (!DelSpxx(num))
                {
                    discountTax = linesTax;
                }
                else
                {
                    Params = new string[] { default(string) };
                    Params[0] = Convert.ToString(lastIndex + 1);
                    this.Code = "0044"; //对该条目进行折扣处理的折扣单失败
                    return -1;
                }
            }
            // In tax-inclusive mode the net amount is recomputed from the caller's tax, so the
            // line still sums to discountAmount.
            Items[num].Se = discountTax;
            if (CheckAmountFlag && SpecialType != InvoiceCategory.HYSY)
            {
                Items[num].Je = FieldFormatter.Text2.Subtract(discountAmount, discountTax, 0);
            }
            return num;
        }

        /// <summary>
        /// CanAddSpxx and CanSaveSpxx both use ValidateItems, with the first argument 0 for adding
        /// and 1 for saving.
        /// </summary>
        public bool CanAddSpxx(int lineShift = 0x01, bool digital = false)
        {
            bool flag = ValidateItems(0, lineShift, digital);
            return flag;
        }

        public bool CanSaveSpxx()
        {
            bool flag = ValidateItems(1, 1, false);
            return flag;
        }

        /// <summary>
        /// Gets the record from GetFpData and checks it. A null record returns false with Code
        /// unchanged. Any exception is logged and turned into a resource error code, so this method
        /// never throws.
        /// </summary>
        public bool CheckFpData()
        {
            bool result;
            try
            {
                InvoiceRecord data = this.GetFpData();
                if (data == null)
                {
                    result = false;
                }
                else
                {
                    result = this.CheckFpData(data);
                }
            }
            catch (Exception ex)
            {
                Invoice.Logger.ErrorFormat(ResourceStrings.StringLookup.GetString(7514), ex.ToString());
                this.Code = ResourceStrings.StringLookup.GetString(7544);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 检查填入的发票信息是否合法，解密、转换
        /// </summary>
        /// <param name="fpxx_0"></param>
        /// <returns></returns>
        public bool CheckFpData(InvoiceRecord fpxx_0)
        {
            if (fpxx_0 == null)
            {
                return false;
            }
            if (SkipDetailCheck)
            {
                this.Code = ResourceStrings.StringLookup.GetString(2406);
                return true;
            }
            // The buyer name gfmc is decrypted only for KT or KC operations, for quota-exempt
            // invoices, or when the static SkipSetup and sellerGoodsServiceFlag are both set.
            if (this.operationType == OpType.KT || this.operationType == OpType.KC
              || this.IsQuotaExempt || (Invoice.SkipSetup && this.sellerGoodsServiceFlag))
            {
                string string_4 = ResourceStrings.StringLookup.GetString(7556) + this.OriginalFpdm + this.OriginalFphm;
                // The MD5 hash string is encoded as UTF-16. Its first 32 bytes become the AES key
                // and the next 16 the IV, so at least 48 bytes are needed or Array.Copy throws.
                byte[] bytes = System.Text.Encoding.Unicode.GetBytes(Alritec.Framework.Plugin.Core.Crypto.MD5_Crypt.GetHashStr(string_4));
                byte[] _key = new byte[32];
                Array.Copy(bytes, 0, _key, 0, 32);
                byte[] _iv = new byte[16];
                Array.Copy(bytes, 32, _iv, 0, 16);
                byte[] bytes2 = Alritec.Framework.Plugin.Core.Crypto.AES_Crypt.Decrypt(System.Convert.FromBase64String(fpxx_0.gfmc), _key, _iv, (byte[])null);
                // When decryption fails, operationType is set to ER and gfmc stays in its Base64
                // form, but validation still goes on.
                if (bytes2 == null)
                {
                    this.operationType = OpType.ER;
                    Invoice.Logger.Debug(ResourceStrings.StringLookup.GetString(7598));
                }
                else
                {

                    fpxx_0.gfmc = System.Text.Encoding.Unicode.GetString(bytes2);
                }
            }

            // bz, esc_bz and yshwxx are replaced in place by the Base64 of their bytes in a
            // resource-named encoding, so the caller's record holds the encoded values afterwards.
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(ResourceStrings.StringLookup.GetString(3778));
            fpxx_0.bz = System.Convert.ToBase64String(encoding.GetBytes(fpxx_0.bz));
            fpxx_0.esc_bz = System.Convert.ToBase64String(encoding.GetBytes(fpxx_0.esc_bz));
            fpxx_0.yshwxx = System.Convert.ToBase64String(encoding.GetBytes(fpxx_0.yshwxx));

            // The final verdict comes from InvoiceHandler, and on failure its code is copied into
            // Code.
            InvoiceHandler invoiceHandler = new InvoiceHandler();
            bool flag2 = invoiceHandler.ValidateServiceInvoice(fpxx_0);
            if (!flag2)
            {
                this.Code = invoiceHandler.GetCode();
                return false;
            }
            this.Code = ResourceStrings.StringLookup.GetString(2406);
            return true;
        }

        /// <summary>
        /// Checks each line with CheckSpxx in order and stops at the first failure, then runs
        /// ValidateInvoice.
        /// </summary>
        public bool CheckFpData_WBJK_ChaiFen()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                if (!this.CheckSpxx(i))
                {
                    return false;
                }
            }
            bool num;
            if (!this.ValidateInvoice())
            {
                num = false;
            }
            else
            {
                bool flag2 = true;
                // Only quota-exempt invoices get the full record check. ChaiFenMode is 1 for that
                // call and is always set back to 0, because CheckFpData() catches its own
                // exceptions.
                if (this.IsQuotaExempt)
                {
                    this.ChaiFenMode = 1;
                    flag2 = this.CheckFpData();
                    this.ChaiFenMode = 0;
                }
                num = flag2;
            }
            return num;
        }

	}
}
