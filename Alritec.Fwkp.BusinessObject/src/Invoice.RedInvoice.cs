/*
 * Builds a red invoice from this one, a copy whose line amounts are mostly negated, and totals the
 * amounts of its goods lines. GetRedInvoice creates the new Invoice from an AES-encrypted token
 * keyed by TypeByte. It copies header fields shared by all types, then the fields of the specific
 * invoice type. When IsSubmitted is set it fills one summary line from the invoice totals;
 * otherwise it copies each line, folding discount lines into the goods lines they cover. A
 * negative InsertSpxx result is copied into this invoice's Code and Params and logged, and the red
 * invoice is still returned.
 */
using System;
using System.Text;
using Alritec.Framework.Plugin.Core.Crypto;
namespace Alritec.Fwkp.BusinessObject
{
	/// <summary>
	/// 发票
	/// </summary>
	public partial class Invoice
	{
		/// <summary>
		/// Returns null only when AppendBlankRate is set. Otherwise it returns the red invoice even
		/// if some lines failed to insert, so the caller learns of a failed line only through this
		/// invoice's Code and Params. BreakoutYellow is passed straight to the new invoice's
		/// constructor.
		/// </summary>
		public Invoice GetRedInvoice(bool BreakoutYellow)
		{
            Invoice redInvoice;
            byte[] CheckCodeData;
            byte[] keyArry;
            byte[] IvArry;
            // Code is reset to lookup value 2406 at the start, and the end of the method compares
            // GetCode() against the same value to tell whether any line insertion overwrote it.
            this.Code = ResourceStrings.StringLookup.GetString(2406);
            if (this.AppendBlankRate)
            {
                this.Code = ResourceStrings.StringLookup.GetString(8864);
                return null;
            }
            // TypeByte must hold at least 48 bytes: the first 32 become the AES key and bytes 32
            // to 47 the IV, and Array.Copy throws if it is shorter.
            CheckCodeData = TypeByte;
            keyArry = new byte[32];
            Array.Copy(CheckCodeData, keyArry, 32);
            IvArry = new byte[16];
            Array.Copy(CheckCodeData, 32, IvArry, 0, 16);
            // The plaintext is a lookup prefix followed by the current time in a lookup format,
            // encoded as UTF-16 through Encoding.Unicode; the ciphertext goes to the new invoice's
            // constructor.
            byte[] bByte = AES_Crypt.Encrypt(Encoding.Unicode.GetBytes(ResourceStrings.StringLookup.GetString(8876) + DateTime.Now.ToString(ResourceStrings.StringLookup.GetString(8884))), keyArry, IvArry);
            redInvoice = new Invoice(true, false, BreakoutYellow, this.invoiceType, bByte, this.dy_mb);
            // Header fields common to every invoice type are copied unchanged; only the
            // type-specific branches below differ.
            redInvoice.HashBuffer = this.HashBuffer;
            redInvoice.operationType = this.operationType;
            redInvoice.discountText = this.discountText;
            redInvoice.IsQuotaExempt = this.IsQuotaExempt;
            redInvoice.buyerName = this.buyerName;
            redInvoice.ExtraInfo = this.ExtraInfo;
            redInvoice.buyerBankAccount = this.buyerBankAccount;
            redInvoice.buyerAddressPhone = this.buyerAddressPhone;
            redInvoice.CargoListNo = this.CargoListNo;
            redInvoice.CommodityCode = this.CommodityCode;
            redInvoice.sellerAddressPhone = this.sellerAddressPhone;
            redInvoice.sellerBankAccount = this.sellerBankAccount;
            redInvoice.remark = this.remark;
            redInvoice.taxRateText = this.taxRateText;
            redInvoice.SetZyfpLx(this.SpecialType);
            redInvoice.ZeroTaxFlag = this.ZeroTaxFlag;
            // Each invoice type copies its own field set; types not named in these branches get
            // only the common header fields.
            if (redInvoice.invoiceType == InvoiceType2.HYFP)
            {
                redInvoice.ReviewerName2 = this.ReviewerName2;
                redInvoice.Drawer2 = this.Drawer2;
                redInvoice.Cashier = this.Cashier;
                redInvoice.PayeeName = this.PayeeName;
                redInvoice.enterpriseCode = this.enterpriseCode;
                redInvoice.transportGoodsInfo = this.transportGoodsInfo;
                redInvoice.machineNumber = this.machineNumber;
                redInvoice.ownerName = this.ownerName;
                redInvoice.measurementUnit = this.measurementUnit;
                redInvoice.taxAuthorityCode = this.taxAuthorityCode;
                redInvoice.taxAuthorityName = this.taxAuthorityName;
            }
            else if (redInvoice.invoiceType == InvoiceType2.JDCFP)
            {
                redInvoice.machineNumber = this.machineNumber;
                redInvoice.SellerName = this.SellerName;
                redInvoice.SellerAddressPhone2 = this.SellerAddressPhone2;
                redInvoice.SellerBankAccount = this.SellerBankAccount;
                redInvoice.certificateNumber = this.certificateNumber;
                redInvoice.customsCertNo = this.customsCertNo;
                redInvoice.machineCertNo = this.machineCertNo;
                redInvoice.mobilePhone = this.mobilePhone;
                redInvoice.engineNumber = this.engineNumber;
                redInvoice.Remark3 = this.Remark3;
                redInvoice.manufacturerName = this.manufacturerName;
                // For this type the pending tax code and cached message are stored negated, like
                // the line amounts.
                redInvoice.pendingTaxCode = FieldFormatter.Text2.Negate(this.pendingTaxCode);
                redInvoice.CachedMessage = FieldFormatter.Text2.Negate(this.CachedMessage);
                redInvoice.phone = this.phone;
                redInvoice.accountNumber = this.accountNumber;
                redInvoice.address = this.address;
                redInvoice.bankName = this.bankName;
                redInvoice.taxRateText = this.taxRateText;
                redInvoice.taxAuthorityCode = this.taxAuthorityCode;
                redInvoice.taxAuthorityName = this.taxAuthorityName;
                redInvoice.companyName = this.companyName;
                redInvoice.sellerCode = this.sellerCode;
                redInvoice.motorVersionNewFlag = this.motorVersionNewFlag;
                // When motorVersionNewFlag is false, the ExtraInfo copied above is overwritten
                // with the seller name.
                if (!this.motorVersionNewFlag)
                {
                    redInvoice.ExtraInfo = redInvoice.SellerName;
                }
                redInvoice.KeyCode = this.KeyCode;
                redInvoice.goodsDescription = this.goodsDescription;
                redInvoice.conditionalNote = this.conditionalNote;
            }
            else if (redInvoice.invoiceType == InvoiceType2.ESC)
            {
                redInvoice.machineNumber = this.machineNumber;
                redInvoice.escDrawer = this.escDrawer;
                redInvoice.SellerName3 = this.SellerName3;
                redInvoice.SellerTaxNumber = this.SellerTaxNumber;
                redInvoice.SellerAddress = this.SellerAddress;
                redInvoice.SellerBankAccount3 = this.SellerBankAccount3;
                redInvoice.BuyerAddress = this.BuyerAddress;
                redInvoice.SellerBankName = this.SellerBankName;
                redInvoice.SellerPhone = this.SellerPhone;
                redInvoice.BuyerTaxNumber = this.BuyerTaxNumber;
                redInvoice.BuyerBankName = this.BuyerBankName;
                redInvoice.BuyerBankAccount2 = this.BuyerBankAccount2;
                redInvoice.BuyerPhone = this.BuyerPhone;
                redInvoice.Payee2 = this.Payee2;
                redInvoice.Reviewer2 = this.Reviewer2;
                redInvoice.transactionName = this.transactionName;
                redInvoice.transactionTaxId = this.transactionTaxId;
                redInvoice.AgentName = this.AgentName;
                redInvoice.AgentAddress = this.AgentAddress;
                redInvoice.AgentTaxNumber = this.AgentTaxNumber;
                redInvoice.productionName = this.productionName;
                redInvoice.productionTaxId = this.productionTaxId;
                redInvoice.OriginalInvoiceCode = this.OriginalInvoiceCode;
                redInvoice.OriginalInvoiceNumber = this.OriginalInvoiceNumber;
                redInvoice.OriginalInvoiceDate = this.OriginalInvoiceDate;
                redInvoice.escRemark = this.escRemark;
                redInvoice.taxAuthorityCode = this.taxAuthorityCode;
                redInvoice.taxAuthorityName = this.taxAuthorityName;
                redInvoice.taxRateText = this.taxRateText;
                redInvoice.manufacturerName = this.manufacturerName;
                redInvoice.classificationCode = this.classificationCode;
                redInvoice.sellerBank = this.sellerBank;
                redInvoice.bankDisplayName = this.bankDisplayName;
                redInvoice.retailFlag = this.retailFlag;
                redInvoice.itemCode = this.itemCode;
            }
            else if (redInvoice.invoiceType == InvoiceType2.DZFP || redInvoice.invoiceType == InvoiceType2.JSFP)
            {
                // These two types need only the machine number on top of the common fields.
                redInvoice.machineNumber = this.machineNumber;
            }
            // When IsSubmitted is set the original lines are not copied: one line with nature
            // XJDYZSFPQD carries the negated totals of the whole invoice, and the method returns
            // without running the tax rate check at the end.
            if (this.IsSubmitted)
            {
                // The line takes the invoice's tax rate text as its rate; its amount comes from
                // GetHjJeNotHs and its tax from GetHjSe, both negated.
                InvoiceItem spxx2 = new InvoiceItem(AppConfiguration.ConfigConstants.LicenseFileName, "", this.taxRateText);
                spxx2.SetIsRed(true);
                spxx2.SetLineNature(LineNature.XJDYZSFPQD);
                spxx2.SetSpecialType(this.SpecialType);
                spxx2.Je = FieldFormatter.Text2.Negate(this.GetHjJeNotHs());
                spxx2.Se = FieldFormatter.Text2.Negate(this.GetHjSe());
                // Inserted at index -1, whereas the per-line path below inserts at index 0.
                int k = redInvoice.InsertSpxx(-1, spxx2);
                // On failure the red invoice's rate text is cleared, and its code and Params are
                // copied to this invoice and logged, but the red invoice is still returned.
                if (k < 0)
                {
                    redInvoice.taxRateText = string.Empty;
                    this.Code = redInvoice.GetCode();
                    this.Params = redInvoice.Params;
                    Logger.Error(ResourceStrings.StringLookup.GetString(8890) + redInvoice.GetCode());
                }
                redInvoice.pendingTaxCode = FieldFormatter.Text2.Negate(this.pendingTaxCode);
                redInvoice.CachedMessage = FieldFormatter.Text2.Negate(this.CachedMessage);
                return redInvoice;
            }
            // State carried between iterations for discount groups: SpbhBefore holds the discount
            // ratio, ZhSpCount and ZhSpIndex the group size and position, ZhJe and ZhSe the amount
            // and tax already moved onto lines processed earlier, and LastZkje and LastZkse the
            // discount line's own amount and tax.
            string SpbhBefore = "";
            int ZhSpCount = 0;
            int ZhSpIndex = 0;
            string ZhJe = ResourceStrings.StringLookup.GetString(480);
            string ZhSe = ResourceStrings.StringLookup.GetString(480);
            string LastZkje = ResourceStrings.StringLookup.GetString(480);
            string LastZkse = ResourceStrings.StringLookup.GetString(480);
            // Lines are walked from last to first because a discount line (ZKXX) comes after the
            // goods it covers, so reaching it first sets the ratio and count before those goods
            // lines are visited.
            int spxxIndex = this.Items.Count - 1;
            while (spxxIndex >= 0)
            {
                // Each red line is a fresh InvoiceItem built from name, description and rate, with
                // descriptive fields copied; its amounts are set per line nature below.
                InvoiceItem spxx3 = new InvoiceItem(this.Items[spxxIndex].Spmc, this.Items[spxxIndex].Spsm, this.Items[spxxIndex].SLv);
                spxx3.SetIsRed(true);
                spxx3.SetLineNature(this.Items[spxxIndex].GetLineNature());
                spxx3.Ggxh = this.Items[spxxIndex].Ggxh;
                spxx3.SetIncludesTax(this.Items[spxxIndex].GetIncludesTax());
                spxx3.JLdw = this.Items[spxxIndex].JLdw;
                spxx3.SetSpecialType(this.Items[spxxIndex].GetSpecialType());
                spxx3.Flbm = this.Items[spxxIndex].Flbm;
                spxx3.Spbh = this.Items[spxxIndex].Spbh;
                spxx3.Xsyh = this.Items[spxxIndex].Xsyh;
                spxx3.Yhsm = this.Items[spxxIndex].Yhsm;
                spxx3.Lslvbs = this.Items[spxxIndex].Lslvbs;
                spxx3.Kce = this.Items[spxxIndex].Kce;
                string Bmjc = "";
                // When transportGoodsInfo sorts at or before a lookup value, a prefix is split off
                // the item name. If the marker string is found at index 5, characters 1 to 4
                // become Bmjc and the text after index 5 becomes the name; the search starts at
                // index 1 and a match there is ignored.
                if (string.Compare(this.transportGoodsInfo, ResourceStrings.StringLookup.GetString(7286)) <= 0)
                {
                    int IndexYhzc = this.Items[spxxIndex].Spmc.IndexOf(ResourceStrings.StringLookup.GetString(7318), 1);
                    if (IndexYhzc > 1)
                    {
                        Bmjc = this.Items[spxxIndex].Spmc.Substring(1, IndexYhzc - 1);
                        spxx3.Spmc = this.Items[spxxIndex].Spmc.Substring(IndexYhzc + 1);
                    }
                }
                // A Bmjc already stored on the item takes precedence over one split from the name.
                if (this.Items[spxxIndex].Bmjc != "")
                {
                    spxx3.Bmjc = this.Items[spxxIndex].Bmjc;
                }
                else
                {
                    spxx3.Bmjc = Bmjc;
                }
                // Plain goods lines keep their unit price. For HYFP the quantity, amount and tax
                // are copied as they are; for other types they are negated, and an empty quantity
                // stays empty.
                if (spxx3.GetLineNature() == LineNature.SPXX)
                {
                    spxx3.Dj = this.Items[spxxIndex].Dj;
                    if (this.invoiceType == InvoiceType2.HYFP)
                    {
                        spxx3.SL = ((this.Items[spxxIndex].SL.Length == 0) ? "" : this.Items[spxxIndex].SL);
                        spxx3.Je = this.Items[spxxIndex].Je;
                        spxx3.Se = this.Items[spxxIndex].Se;
                    }
                    else
                    {
                        spxx3.SL = ((this.Items[spxxIndex].SL.Length == 0) ? "" : FieldFormatter.Text2.Negate(this.Items[spxxIndex].SL));
                        spxx3.Je = FieldFormatter.Text2.Negate(this.Items[spxxIndex].Je);
                        spxx3.Se = FieldFormatter.Text2.Negate(this.Items[spxxIndex].Se);
                    }
                    // For CEZS invoices the deduction Kce is taken from the item if present.
                    // Otherwise the item at index 0 may take it from the remark, a line whose rate
                    // matches BaseResourcePath gets lookup value 480, and any other line derives
                    // it as -((Je + Se) - round(Se × (c + SLv) / SLv)), with c the lookup value
                    // 486.
                    if (this.SpecialType == InvoiceCategory.CEZS)
                    {
                        if (string.IsNullOrEmpty(this.Items[spxxIndex].Kce))
                        {
                            string Kce = FieldFormatter.Text2.GetDeductionFromRemark(this.remark);
                            if (spxxIndex <= 0 && !string.IsNullOrEmpty(Kce))
                            {
                                spxx3.Kce = FieldFormatter.Text2.Negate(Kce);
                            }
                            else if (FieldFormatter.Text2.RateEquals(this.Items[spxxIndex].SLv, AppConfiguration.ConfigConstants.BaseResourcePath))
                            {
                                spxx3.Kce = ResourceStrings.StringLookup.GetString(480);
                            }
                            else
                            {
                                spxx3.Kce = FieldFormatter.Text2.Negate(FieldFormatter.Text2.Subtract(FieldFormatter.Text2.Add(this.Items[spxxIndex].Je, this.Items[spxxIndex].Se), FieldFormatter.Text2.MultiplyRounded(FieldFormatter.Text2.Divide(FieldFormatter.Text2.Add(ResourceStrings.StringLookup.GetString(486), this.Items[spxxIndex].SLv), this.Items[spxxIndex].SLv), this.Items[spxxIndex].Se, AppConfiguration.ConfigConstants.RoundingMode), 0));
                            }
                        }
                        else
                        {
                            spxx3.Kce = FieldFormatter.Text2.Negate(this.Items[spxxIndex].Kce);
                        }
                        // If the deduction divided by the line's amount with tax equals lookup
                        // value 7478 after rounding, the zero-tax flag is set on both the line and
                        // the red invoice.
                        if (FieldFormatter.Text2.AmountEquals(FieldFormatter.Text2.DivideRounded(spxx3.Kce, spxx3.GetAmountWithTax(), AppConfiguration.ConfigConstants.MaxSearchResults), ResourceStrings.StringLookup.GetString(7478), true))
                        {
                            spxx3.SetZeroTaxFlag(1);
                            redInvoice.ZeroTaxFlag = 1;
                        }
                    }
                    else
                    {
                        // Non-CEZS lines carry lookup value 480 as Kce.
                        spxx3.Kce = ResourceStrings.StringLookup.GetString(480);
                    }
                    // A failed insert is recorded in this invoice's Code, with Params[0] set to
                    // the 1-based position of the source item, and the loop goes on; a later
                    // failure overwrites the earlier position.
                    int _ret2 = redInvoice.InsertSpxx(0, spxx3);
                    if (_ret2 < 0)
                    {
                        this.Code = redInvoice.GetCode();
                        int k = spxxIndex + 1;
                        if (this.Params == null)
                        {
                            this.Params = new string[1] { k.ToString() };
                        }
                        else
                        {
                            this.Params[0] = k.ToString();
                        }
                        Logger.Error(ResourceStrings.StringLookup.GetString(8890) + redInvoice.GetCode());
                    }
                }
                else if (spxx3.GetLineNature() == LineNature.ZKXX)
                {
                    // A discount line is not copied itself. GetZkBySpmc returns in element 1 the
                    // number of goods lines it covers; their Je values just before it are summed,
                    // and the ratio is the negated discount Je divided by that sum. Example: a
                    // discount Je of -30 over goods Je 100 and 200 gives 30 / 300 = 0.1.
                    string ZhSpmc = spxx3.Spmc;
                    string[] _ret3 = this.GetZkBySpmc(ZhSpmc, spxxIndex);
                    ZhSpCount = int.Parse(_ret3[1]);
                    LastZkje = this.Items[spxxIndex].Je;
                    LastZkse = this.Items[spxxIndex].Se;
                    string TempZhJe = ResourceStrings.StringLookup.GetString(480);
                    for (int i = 1; i <= ZhSpCount; i++)
                    {
                        if (spxxIndex - i >= 0)
                        {
                            TempZhJe = FieldFormatter.Text2.Add(TempZhJe, this.Items[spxxIndex - i].Je);
                        }
                        else
                        {
                            // Logged when the count reaches past the start of the list; the
                            // missing lines add nothing to the sum.
                            Logger.ErrorFormat(ResourceStrings.StringLookup.GetString(8920), spxxIndex, i, this.Items.Count);
                        }
                    }
                    SpbhBefore = FieldFormatter.Text2.Divide(FieldFormatter.Text2.Negate(this.Items[spxxIndex].Je), TempZhJe);
                    // The running totals and position restart for each discount group.
                    ZhJe = ResourceStrings.StringLookup.GetString(480);
                    ZhSe = ResourceStrings.StringLookup.GetString(480);
                    ZhSpIndex = 0;
                }
                else if (spxx3.GetLineNature() == LineNature.SPXX_ZK)
                {
                    // ZhSpIndex counts goods lines of the current group in visiting order, so the
                    // first one visited is the last in the list.
                    ZhSpIndex++;
                    spxx3.SL = this.Items[spxxIndex].SL;
                    // Every line of the group except the one visited last has its amount reduced
                    // by Je × ratio, rounded, and its tax recomputed from the new amount; the
                    // shares and the tax differences are summed into ZhJe and ZhSe. With ratio 0.1
                    // and a line Je of 200, the share is 20 and the line keeps 180.
                    if (ZhSpIndex < ZhSpCount)
                    {
                        string LastZkjeTemp = FieldFormatter.Text2.MultiplyAmount(this.Items[spxxIndex].Je, SpbhBefore, AppConfiguration.ConfigConstants.RoundingMode);
                        ZhJe = FieldFormatter.Text2.Add(ZhJe, LastZkjeTemp);
                        spxx3.Je = FieldFormatter.Text2.Subtract(this.Items[spxxIndex].Je, LastZkjeTemp, 0);
                        string LastZkseTemp;
                        // HYSY tax is Je × SLv / (c - SLv), with c the lookup value 7478; JZ_50_15
                        // and CEZS go through CalculateSpecialTax, and all other types use Je ×
                        // SLv rounded.
                        if (spxx3.GetSpecialType() == InvoiceCategory.HYSY)
                        {
                            LastZkseTemp = FieldFormatter.Text2.DivideRounded(FieldFormatter.Text2.Multiply(spxx3.Je, spxx3.SLv), FieldFormatter.Text2.Subtract(ResourceStrings.StringLookup.GetString(7478), spxx3.SLv, 0), AppConfiguration.ConfigConstants.RoundingMode);
                        }
                        else if (spxx3.GetSpecialType() != InvoiceCategory.JZ_50_15 && spxx3.GetSpecialType() != InvoiceCategory.CEZS)
                        {
                            LastZkseTemp = FieldFormatter.Text2.MultiplyAmount(spxx3.Je, spxx3.SLv, AppConfiguration.ConfigConstants.RoundingMode);
                        }
                        else
                        {
                            LastZkseTemp = FieldFormatter.Text2.CalculateSpecialTax(spxx3.GetSpecialType(), spxx3.Je, AppConfiguration.ConfigConstants.RoundingMode, spxx3);
                        }
                        ZhSe = FieldFormatter.Text2.Add(ZhSe, FieldFormatter.Text2.Subtract(this.Items[spxxIndex].Se, LastZkseTemp, 0));
                        spxx3.Se = LastZkseTemp;
                    }
                    else
                    {
                        // The last line visited absorbs the remainder, so rounding differences
                        // stay inside the group: its amount is the discount amount plus the shares
                        // already taken plus its own Je. Continuing the example, -30 + 20 + 100 =
                        // 90, and 180 + 90 = 270 = 300 - 30. Tax is balanced the same way.
                        spxx3.Je = FieldFormatter.Text2.Add(FieldFormatter.Text2.Add(LastZkje, ZhJe), this.Items[spxxIndex].Je);
                        spxx3.Se = FieldFormatter.Text2.Add(FieldFormatter.Text2.Add(LastZkse, ZhSe), this.Items[spxxIndex].Se);
                    }
                    // The unit price is recomputed from the discounted amount before the sign
                    // flip, using amount plus tax when the item's price includes tax; without a
                    // quantity the price is emptied.
                    if (spxx3.SL.Length > 0)
                    {
                        if (spxx3.GetIncludesTax())
                        {
                            spxx3.Dj = FieldFormatter.Text2.DividePrice(FieldFormatter.Text2.Add(spxx3.Je, spxx3.Se), spxx3.SL, AppConfiguration.ConfigConstants.MaxSearchResults);
                        }
                        else
                        {
                            spxx3.Dj = FieldFormatter.Text2.DividePrice(spxx3.Je, spxx3.SL, AppConfiguration.ConfigConstants.MaxSearchResults);
                        }
                    }
                    else
                    {
                        spxx3.Dj = string.Empty;
                    }
                    // Unlike plain goods lines, these lines are negated for every invoice type,
                    // HYFP included, and are inserted as plain goods lines (SPXX).
                    spxx3.SL = ((spxx3.SL.Length == 0) ? string.Empty : FieldFormatter.Text2.Negate(spxx3.SL));
                    spxx3.Je = FieldFormatter.Text2.Negate(spxx3.Je);
                    spxx3.Se = FieldFormatter.Text2.Negate(spxx3.Se);
                    spxx3.SetLineNature(LineNature.SPXX);
                    // A line whose discounted amount matches BaseResourcePath by AmountEquals is
                    // not inserted at all.
                    if (!FieldFormatter.Text2.AmountEquals(spxx3.Je, AppConfiguration.ConfigConstants.BaseResourcePath, true))
                    {
                        // Same deduction rules as for plain goods lines, except that no branch
                        // gives lookup value 480 to lines whose rate matches BaseResourcePath.
                        if (this.SpecialType == InvoiceCategory.CEZS)
                        {
                            if (string.IsNullOrEmpty(this.Items[spxxIndex].Kce))
                            {
                                string Kce2 = FieldFormatter.Text2.GetDeductionFromRemark(this.remark);
                                if (spxxIndex <= 0 && !string.IsNullOrEmpty(Kce2))
                                {
                                    spxx3.Kce = FieldFormatter.Text2.Negate(Kce2);
                                }
                                else
                                {
                                    spxx3.Kce = FieldFormatter.Text2.Negate(FieldFormatter.Text2.Subtract(FieldFormatter.Text2.Add(this.Items[spxxIndex].Je, this.Items[spxxIndex].Se), FieldFormatter.Text2.MultiplyRounded(FieldFormatter.Text2.Divide(FieldFormatter.Text2.Add(ResourceStrings.StringLookup.GetString(486), this.Items[spxxIndex].SLv), this.Items[spxxIndex].SLv), this.Items[spxxIndex].Se, AppConfiguration.ConfigConstants.RoundingMode), 0));
                                }
                            }
                            else
                            {
                                spxx3.Kce = FieldFormatter.Text2.Negate(this.Items[spxxIndex].Kce);
                            }
                            if (FieldFormatter.Text2.AmountEquals(FieldFormatter.Text2.DivideRounded(spxx3.Kce, spxx3.GetAmountWithTax(), AppConfiguration.ConfigConstants.MaxSearchResults), ResourceStrings.StringLookup.GetString(7478), true))
                            {
                                spxx3.SetZeroTaxFlag(1);
                                redInvoice.ZeroTaxFlag = 1;
                            }
                        }
                        else
                        {
                            spxx3.Kce = ResourceStrings.StringLookup.GetString(480);
                        }
                        // Failures are recorded as for plain goods lines, with the 1-based source
                        // position in Params[0].
                        int _ret4 = redInvoice.InsertSpxx(0, spxx3);
                        if (_ret4 < 0)
                        {
                            this.Code = redInvoice.GetCode();
                            int k = spxxIndex + 1;
                            if (this.Params == null)
                            {
                                this.Params = new string[1] { k.ToString() };
                            }
                            else
                            {
                                this.Params[0] = k.ToString();
                            }
                            Logger.Error(ResourceStrings.StringLookup.GetString(8890) + redInvoice.GetCode());
                        }
                    }
                }
                spxxIndex--;
            }
            // The tax rate text is cleared as soon as any line's rate differs from the first
            // line's, and the method returns at that first mismatch or after the last line.
            for (int l = 1; l <= redInvoice.Items.Count; l++)
            {
                // When all rates are equal, the red invoice takes the first line's rate as its
                // rate text. With no lines the loop never runs, so the rate text copied from this
                // invoice is kept and the pending values below are not set.
                if (l == redInvoice.Items.Count || !string.Equals(redInvoice.Items[0].SLv, redInvoice.Items[l].SLv))
                {
                    redInvoice.taxRateText = string.Empty;
                    if (l == redInvoice.Items.Count)
                    {
                        redInvoice.taxRateText = redInvoice.Items[0].SLv;
                    }
                    else if (redInvoice.invoiceType != InvoiceType2.JDCFP)
                    {
                        redInvoice.taxRateText = string.Empty;
                    }
                    // The pending tax code and cached message are negated onto the red invoice
                    // only if no insertion failure changed this invoice's Code from the value set
                    // at the start.
                    if (this.GetCode() == ResourceStrings.StringLookup.GetString(2406))
                    {
                        redInvoice.pendingTaxCode = FieldFormatter.Text2.Negate(this.pendingTaxCode);
                        redInvoice.CachedMessage = FieldFormatter.Text2.Negate(this.CachedMessage);
                    }
                    return redInvoice;
                }
            }
            return redInvoice;
        }
		/// <summary>
		/// Sums the amounts of goods lines, plain and discounted, skipping lines with an empty Je
		/// and all discount lines; the sum starts from BaseResourcePath. When CheckAmountFlag is
		/// set and the invoice is not HYSY, each line contributes its amount with tax instead of
		/// Je.
		/// </summary>
		public string GetSpHjJe()
		{
			string retVal = AppConfiguration.ConfigConstants.BaseResourcePath;
			foreach (InvoiceItem spxx in this.Items)
			{
				if ((spxx.GetLineNature() == LineNature.SPXX || spxx.GetLineNature() == LineNature.SPXX_ZK) && (spxx.Je.Length > 0))
				{
					if (this.CheckAmountFlag && this.SpecialType != InvoiceCategory.HYSY)
					{
						retVal = FieldFormatter.Text2.Add(retVal, spxx.GetAmountWithTax());
					}
					else
					{
						retVal = FieldFormatter.Text2.Add(retVal, spxx.Je);
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Selects the same lines as GetSpHjJe, but always adds Je, whatever CheckAmountFlag and
		/// the special type are.
		/// </summary>
		public string GetSpHjJeNotHs()
		{
			string retVal = AppConfiguration.ConfigConstants.BaseResourcePath;
			foreach (InvoiceItem spxx in this.Items)
			{
				if ((spxx.GetLineNature() == LineNature.SPXX || spxx.GetLineNature() == LineNature.SPXX_ZK) && (spxx.Je.Length > 0))
				{
					retVal = FieldFormatter.Text2.Add(retVal, spxx.Je);
				}
			}
			return retVal;
		}
	}
}
