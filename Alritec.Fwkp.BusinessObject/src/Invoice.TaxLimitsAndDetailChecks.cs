/*
 * Prepares an Invoice for issue and checks it against tax-card limits. NormalizeInvoiceText
 * replaces null text fields with empty strings and strips characters through DeleteUnVisibleChar
 * or Trim. It picks the field set by invoiceType, then cleans every item. ApplyTaxRateLimits,
 * ApplyAmountLimitFromSpecialType and ConfigureTaxParameters each read one SQInfo entry from the
 * card, put its amount limit into FieldLabel and its rounded rates into shared ConfigConstants
 * lists, then write fixed layout numbers into the static ConfigConstants.
 * ValidateLargeInvoiceDetail and ValidateDetailRows return false when a check fails, leaving the
 * message key in Code and its arguments in Params.
 */
#region Using directives

using System;
using System.Collections.Generic;

using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using AppConfiguration;

#endregion
namespace Alritec.Fwkp.BusinessObject
{
	public partial class Invoice
	{
        #region [ 名    称 ] 去除字符串的所有控制字符
        /// <summary>
        /// [ 名    称 ]  去除字符串的所有控制字符
        /// </summary>
        private void NormalizeInvoiceText()
        {
            // Every field below follows one pattern: a null value becomes an empty string, and a
            // non-null value goes through DeleteUnVisibleChar with mode 0. These common fields are
            // cleaned for every invoice type before the type-specific blocks run.
            this.salesDocumentNumber = ((this.salesDocumentNumber == null) ? "" : DeleteUnVisibleChar(salesDocumentNumber, 0));
            this.buyerAddressPhone = ((this.buyerAddressPhone == null) ? "" : DeleteUnVisibleChar(buyerAddressPhone, 0));
            this.buyerName = ((this.buyerName == null) ? "" : DeleteUnVisibleChar(buyerName, 0));
            this.BuyerName = ((this.BuyerName == null) ? "" : DeleteUnVisibleChar(BuyerName, 0));
            this.ExtraInfo = ((this.ExtraInfo == null) ? "" : DeleteUnVisibleChar(ExtraInfo, 0));
            this.buyerBankAccount = ((this.buyerBankAccount == null) ? "" : DeleteUnVisibleChar(buyerBankAccount, 0));
            this.CargoListNo = ((this.CargoListNo == null) ? "" : DeleteUnVisibleChar(CargoListNo, 0));
            this.CommodityCode = ((this.CommodityCode == null) ? "" : DeleteUnVisibleChar(CommodityCode, 0));
            this.sellerAddressPhone = ((this.sellerAddressPhone == null) ? "" : DeleteUnVisibleChar(sellerAddressPhone, 0));
            this.sellerBankAccount = ((this.sellerBankAccount == null) ? "" : DeleteUnVisibleChar(sellerBankAccount, 0));
            this.drawer = ((this.drawer == null) ? "" : DeleteUnVisibleChar(drawer, 0));
            this.RawTaxCardData = ((this.RawTaxCardData == null) ? "" : DeleteUnVisibleChar(RawTaxCardData, 0));
            this.reviewer = ((this.reviewer == null) ? "" : DeleteUnVisibleChar(reviewer, 0));
            // Slot 1 of DataArgs is only touched when DataArgs has at least two entries. The cast
            // to string[] throws InvalidCastException if that slot holds another type.
            if (this.DataArgs != null && this.DataArgs.Length >= 2)
            {
                string[] array = (string[])this.DataArgs[1];
                for (int i = 0; i < array.Length; i++)
                {
                    // Element 6 of FieldLengths names the one array index that is cleaned with
                    // mode 1. Every other index uses mode 0, and so does every index when
                    // FieldLengths is null. For example, if FieldLengths[6] is 3, only array[3]
                    // gets mode 1.
                    array[i] = ((FieldLengths == null || FieldLengths[6] != i) ? this.DeleteUnVisibleChar(array[i], 0) : this.DeleteUnVisibleChar(array[i], 1));
                }
                this.DataArgs[1] = array;
            }
            // For HYFP only Trim is applied, so characters inside these values are kept as they
            // are. The other branches strip them through DeleteUnVisibleChar.
            if (this.invoiceType == InvoiceType2.HYFP)
            {
                this.ReviewerName2 = ((this.ReviewerName2 == null) ? "" : this.ReviewerName2.Trim());
                this.Drawer2 = ((this.Drawer2 == null) ? "" : this.Drawer2.Trim());
                this.Cashier = ((this.Cashier == null) ? "" : this.Cashier.Trim());
                this.PayeeName = ((this.PayeeName == null) ? "" : this.PayeeName.Trim());
                this.enterpriseCode = ((this.enterpriseCode == null) ? "" : this.enterpriseCode.Trim());
                this.transportGoodsInfo = ((this.transportGoodsInfo == null) ? "" : this.transportGoodsInfo.Trim());
                this.machineNumber = ((this.machineNumber == null) ? "" : this.machineNumber.Trim());
                this.ownerName = ((this.ownerName == null) ? "" : this.ownerName.Trim());
                this.measurementUnit = ((this.measurementUnit == null) ? "" : this.measurementUnit.Trim());
                this.remark = ((this.remark == null) ? "" : this.remark.Trim());
                this.taxAuthorityName = ((this.taxAuthorityName == null) ? "" : this.taxAuthorityName.Trim());
            }
            else if (this.invoiceType == InvoiceType2.JDCFP)
            {
                // JDCFP invoices clean their own set of fields with mode 0. Fields shared with the
                // HYFP branch, such as remark, machineNumber and taxAuthorityName, are stripped
                // here rather than trimmed.
                this.machineNumber = ((this.machineNumber == null) ? "" : DeleteUnVisibleChar(machineNumber, 0));
                this.SellerName = ((this.SellerName == null) ? "" : DeleteUnVisibleChar(SellerName, 0));
                this.SellerAddressPhone2 = ((this.SellerAddressPhone2 == null) ? "" : DeleteUnVisibleChar(SellerAddressPhone2, 0));
                this.SellerBankAccount = ((this.SellerBankAccount == null) ? "" : DeleteUnVisibleChar(SellerBankAccount, 0));
                this.sellerIdentifier = ((this.sellerIdentifier == null) ? "" : DeleteUnVisibleChar(sellerIdentifier, 0));
                this.customsCertNo = ((this.customsCertNo == null) ? "" : DeleteUnVisibleChar(customsCertNo, 0));
                this.machineCertNo = ((this.machineCertNo == null) ? "" : DeleteUnVisibleChar(machineCertNo, 0));
                this.mobilePhone = ((this.mobilePhone == null) ? "" : DeleteUnVisibleChar(mobilePhone, 0));
                this.engineNumber = ((this.engineNumber == null) ? "" : DeleteUnVisibleChar(engineNumber, 0));
                this.Remark3 = ((this.Remark3 == null) ? "" : DeleteUnVisibleChar(Remark3, 0));
                this.manufacturerName = ((this.manufacturerName == null) ? "" : DeleteUnVisibleChar(manufacturerName, 0));
                this.phone = ((this.phone == null) ? "" : DeleteUnVisibleChar(phone, 0));
                this.accountNumber = ((this.accountNumber == null) ? "" : DeleteUnVisibleChar(accountNumber, 0));
                this.address = ((this.address == null) ? "" : DeleteUnVisibleChar(address, 0));
                this.bankName = ((this.bankName == null) ? "" : DeleteUnVisibleChar(bankName, 0));
                this.remark = ((this.remark == null) ? "" : DeleteUnVisibleChar(remark, 0));
                this.taxAuthorityName = ((this.taxAuthorityName == null) ? "" : DeleteUnVisibleChar(taxAuthorityName, 0));
                this.companyName = ((this.companyName == null) ? "" : DeleteUnVisibleChar(companyName, 0));
                this.sellerCode = ((this.sellerCode == null) ? "" : DeleteUnVisibleChar(sellerCode, 0));
            }
            else if (this.invoiceType == InvoiceType2.ESC)
            {
                // ESC invoices clean a third, separate field set. Any other invoiceType goes
                // straight to the item loop with only the common fields cleaned.
                this.InvoiceTypeCode = ((this.InvoiceTypeCode == null) ? "" : DeleteUnVisibleChar(InvoiceTypeCode, 0));
                this.remark = ((this.remark == null) ? "" : DeleteUnVisibleChar(remark, 0));
                this.taxAuthorityName = ((this.taxAuthorityName == null) ? "" : DeleteUnVisibleChar(taxAuthorityName, 0));
                this.SellerName3 = ((this.SellerName3 == null) ? "" : DeleteUnVisibleChar(SellerName3, 0));
                this.SellerTaxNumber = ((this.SellerTaxNumber == null) ? "" : DeleteUnVisibleChar(SellerTaxNumber, 0));
                this.SellerAddress = ((this.SellerAddress == null) ? "" : DeleteUnVisibleChar(SellerAddress, 0));
                this.SellerBankAccount3 = ((this.SellerBankAccount3 == null) ? "" : DeleteUnVisibleChar(SellerBankAccount3, 0));
                this.BuyerAddress = ((this.BuyerAddress == null) ? "" : DeleteUnVisibleChar(BuyerAddress, 0));
                this.SellerBankName = ((this.SellerBankName == null) ? "" : DeleteUnVisibleChar(SellerBankName, 0));
                this.SellerPhone = ((this.SellerPhone == null) ? "" : DeleteUnVisibleChar(SellerPhone, 0));
                this.BuyerTaxNumber = ((this.BuyerTaxNumber == null) ? "" : DeleteUnVisibleChar(BuyerTaxNumber, 0));
                this.BuyerBankName = ((this.BuyerBankName == null) ? "" : DeleteUnVisibleChar(BuyerBankName, 0));
                this.BuyerBankAccount2 = ((this.BuyerBankAccount2 == null) ? "" : DeleteUnVisibleChar(BuyerBankAccount2, 0));
                this.BuyerPhone = ((this.BuyerPhone == null) ? "" : DeleteUnVisibleChar(BuyerPhone, 0));
                this.Payee2 = ((this.Payee2 == null) ? "" : DeleteUnVisibleChar(Payee2, 0));
                this.Reviewer2 = ((this.Reviewer2 == null) ? "" : DeleteUnVisibleChar(Reviewer2, 0));
                this.transactionName = ((this.transactionName == null) ? "" : DeleteUnVisibleChar(transactionName, 0));
                this.AgentAddress = ((this.AgentAddress == null) ? "" : DeleteUnVisibleChar(AgentAddress, 0));
                this.AgentName = ((this.AgentName == null) ? "" : DeleteUnVisibleChar(AgentName, 0));
                this.transactionTaxId = ((this.transactionTaxId == null) ? "" : DeleteUnVisibleChar(transactionTaxId, 0));
                this.AgentTaxNumber = ((this.AgentTaxNumber == null) ? "" : DeleteUnVisibleChar(AgentTaxNumber, 0));
                this.productionName = ((this.productionName == null) ? "" : DeleteUnVisibleChar(productionName, 0));
                this.OriginalInvoiceNumber = ((this.OriginalInvoiceNumber == null) ? "" : DeleteUnVisibleChar(OriginalInvoiceNumber, 0));
                this.OriginalInvoiceCode = ((this.OriginalInvoiceCode == null) ? "" : DeleteUnVisibleChar(OriginalInvoiceCode, 0));
                this.productionTaxId = ((this.productionTaxId == null) ? "" : DeleteUnVisibleChar(productionTaxId, 0));
                this.OriginalInvoiceDate = ((this.OriginalInvoiceDate == null) ? "" : DeleteUnVisibleChar(OriginalInvoiceDate, 0));
                this.classificationCode = ((this.classificationCode == null) ? "" : DeleteUnVisibleChar(classificationCode, 0));
                this.sellerBank = ((this.sellerBank == null) ? "" : DeleteUnVisibleChar(sellerBank, 0));
                this.retailFlag = ((this.retailFlag == null) ? "" : DeleteUnVisibleChar(retailFlag, 0));
                this.bankDisplayName = ((this.bankDisplayName == null) ? "" : DeleteUnVisibleChar(bankDisplayName, 0));
                this.itemCode = ((this.itemCode == null) ? "" : DeleteUnVisibleChar(itemCode, 0));
                this.escRemark = ((this.escRemark == null) ? "" : DeleteUnVisibleChar(escRemark, 0));
            }
            // Each item's text fields are cleaned the same way whatever the invoice type, except
            // XTHash, which is only trimmed.
            foreach (var mxxxList in this.Items)
            {
                mxxxList.Spmc = ((mxxxList.Spmc == null) ? "" : DeleteUnVisibleChar(mxxxList.Spmc, 0));
                mxxxList.Ggxh = ((mxxxList.Ggxh == null) ? "" : DeleteUnVisibleChar(mxxxList.Ggxh, 0));
                mxxxList.JLdw = ((mxxxList.JLdw == null) ? "" : DeleteUnVisibleChar(mxxxList.JLdw, 0));
                mxxxList.Spbh = ((mxxxList.Spbh == null) ? "" : DeleteUnVisibleChar(mxxxList.Spbh, 0));
                mxxxList.XTHash = ((mxxxList.XTHash == null) ? "" : mxxxList.XTHash.Trim());
                mxxxList.Spsm = ((mxxxList.Spsm == null) ? "" : DeleteUnVisibleChar(mxxxList.Spsm, 0));
                mxxxList.Yhsm = ((mxxxList.Yhsm == null) ? "" : DeleteUnVisibleChar(mxxxList.Yhsm, 0));
            }
        }
        #endregion

        #region [ 名    称 ] 设置发票打印相关参数
        /// <summary>
        /// [ 名    称 ]  设置发票打印相关参数
        /// </summary>
        private void ApplyTaxRateLimits(TaxCard card)
        {
            // ReleaseTaxCard runs before any check, so it happens on every call, including the
            // error return below.
            this.ReleaseTaxCard(card);
            // When SkipSetup is true, the card check and rate loading are skipped and only the
            // fixed ConfigConstants values further down are applied.
            if (!SkipSetup)
            {
                // A card whose QYLX.ISJDC is false fails here. The warning list is emptied,
                // operationType becomes OpType.ER and Code receives the error key. The method then
                // returns before SkipSetup is reset and before any ConfigConstants number is set.
                if (!card.QYLX.ISJDC)
                {
                    ConfigConstants.WarningMessages.Clear();
                    this.operationType = OpType.ER;
                    Logger.Debug(StringResources.MessageTable.AJHOYSOkPT(9422));
                    this.Code = StringResources.MessageTable.AJHOYSOkPT(9458);
                    return;
                }
                this.IsQuotaExempt = false;
                // WarningMessages is a shared static list, so it is cleared before refilling;
                // otherwise rates from an earlier call would stay in it.
                ConfigConstants.WarningMessages.Clear();
                // The JDCFP entry supplies both the amount limit, which is formatted into
                // FieldLabel, and the rate list.
                PZSQType pzsqtype = card.SQInfo[Alritec.FTaxBase.InvoiceType.JDCFP];
                this.FieldLabel = pzsqtype.InvAmountLimit.ToString(StringResources.MessageTable.AJHOYSOkPT(9470));
                using (List<TaxRateType>.Enumerator enumerator = pzsqtype.TaxRate.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        // Each rate goes through its string form and is rounded away from zero to
                        // DefaultPrintCopies decimal places. For example, with 2 places, 0.125
                        // becomes 0.13 and 0.165 becomes 0.17.
                        string item = decimal.Round(decimal.Parse(enumerator.Current.Rate.ToString()), ConfigConstants.DefaultPrintCopies, MidpointRounding.AwayFromZero).ToString();
                        ConfigConstants.WarningMessages.Add(item);
                    }
                }
            }
            // Reset here so that one SkipSetup request affects only a single successful call.
            SkipSetup = false;
            // These fixed numbers overwrite the shared ConfigConstants for every later reader, and
            // NormalizeCode then runs with them in place.
            ConfigConstants.WriteBufferSize = 100;
            ConfigConstants.MaxItemsPerPage = 100;
            ConfigConstants.MaxInvoiceNoLength = 92;
            ConfigConstants.MaxSearchResults = 15;
            ConfigConstants.MaxExportRows = 20;
            ConfigConstants.ImportBatchSize = 15;
            ConfigConstants.PreviewRowCount = 20;
            ConfigConstants.RoundingMode = 2;
            ConfigConstants.NoSelectionIndex = -1;
            this.NormalizeCode();
        }
        #endregion

        #region [ 功  能 ] 设置发票限额参数
        /// <summary>
        /// [ 功    能 ]  设置发票限额参数
        /// </summary>
        private void ApplyAmountLimitFromSpecialType(TaxCard card)
        {
            // Unlike the other setup methods, this one neither releases the card nor looks at QYLX
            // or SkipSetup. It only takes the JDCJZFP amount limit into FieldLabel and sets
            // MaxRetryAttempts to 72, overwriting any earlier value.
            PZSQType pzsqtype = card.SQInfo[Alritec.FTaxBase.InvoiceType.JDCJZFP];
            this.FieldLabel = pzsqtype.InvAmountLimit.ToString(StringResources.MessageTable.AJHOYSOkPT(9470));
            ConfigConstants.MaxRetryAttempts = 72;
        }
        #endregion

        #region [ 名    称 ] 设置税率及打印参数
        /// <summary>
        /// [ 名    称 ]  设置税率及打印参数
        /// </summary>
        private void ConfigureTaxParameters(TaxCard card, string fplx)
        {
            // Same shape as ApplyTaxRateLimits, but for the PTFP entry and the InfoMessages list.
            // The card is released first, so the error path releases it too.
            this.ReleaseTaxCard(card);
            if (!SkipSetup)
            {
                // The call fails when ISPTFPJSP is false: InfoMessages is cleared, operationType
                // becomes OpType.ER and the error key goes into Code. The early return leaves
                // SkipSetup and all numeric settings unchanged.
                if (!card.QYLX.ISPTFPJSP)
                {
                    ConfigConstants.InfoMessages.Clear();
                    this.operationType = OpType.ER;
                    Logger.Debug(StringResources.MessageTable.AJHOYSOkPT(9480));
                    this.Code = StringResources.MessageTable.AJHOYSOkPT(9516);
                    return;
                }
                this.IsQuotaExempt = false;

                // IsFixedBatch is set before the PTFP entry is read, so it holds even when that
                // entry is null.
                this.IsFixedBatch = true;
                PZSQType pzsqtype = card.SQInfo[Alritec.FTaxBase.InvoiceType.PTFP];
                // With a null entry, InfoMessages and FieldLabel keep their previous contents,
                // because the clear happens only inside this block.
                if (pzsqtype != null)
                {
                    ConfigConstants.InfoMessages.Clear();
                    foreach (TaxRateType taxRateType in pzsqtype.TaxRate)
                    {
                        string item = decimal.Round(decimal.Parse(taxRateType.Rate.ToString()), ConfigConstants.DefaultPrintCopies, MidpointRounding.AwayFromZero).ToString();
                        ConfigConstants.InfoMessages.Add(item);
                    }
                    this.FieldLabel = pzsqtype.InvAmountLimit.ToString(StringResources.MessageTable.AJHOYSOkPT(9470));
                }
                this.SnyEnabled = false;
                this.SkipXtTypeCheck = false;
            }
            SkipSetup = false;
            // This method writes 80 and ApplyAmountLimitFromSpecialType writes 72 to the same
            // static, so the value left is the one from whichever method ran last.
            ConfigConstants.MaxRetryAttempts = 80;
            // fplx is turned into an empty string when null, so the IndexOf calls and equality
            // tests below never receive null.
            fplx = ((fplx == null) ? "" : fplx);
            // Matching is by containment, so any fplx that holds this resource string qualifies.
            // Both containment branches load identical numbers.
            if (fplx.IndexOf(StringResources.MessageTable.AJHOYSOkPT(9528)) >= 0)
            {
                ConfigConstants.MaxInvoiceNoLength = 40;
                ConfigConstants.MaxSearchResults = 15;
                ConfigConstants.MaxExportRows = 20;
                ConfigConstants.ImportBatchSize = 15;
                ConfigConstants.PreviewRowCount = 20;
                ConfigConstants.RoundingMode = 2;
                ConfigConstants.NoSelectionIndex = 14;
            }
            else if (fplx.IndexOf(StringResources.MessageTable.AJHOYSOkPT(9542)) >= 0)
            {
                ConfigConstants.MaxInvoiceNoLength = 40;
                ConfigConstants.MaxSearchResults = 15;
                ConfigConstants.MaxExportRows = 20;
                ConfigConstants.ImportBatchSize = 15;
                ConfigConstants.PreviewRowCount = 20;
                ConfigConstants.RoundingMode = 2;
                ConfigConstants.NoSelectionIndex = 14;
            }
            else
            {
                // An unmatched fplx zeroes all seven numbers and logs fplx. The method still goes
                // on and returns normally.
                ConfigConstants.MaxInvoiceNoLength = 0;
                ConfigConstants.MaxSearchResults = 0;
                ConfigConstants.MaxExportRows = 0;
                ConfigConstants.ImportBatchSize = 0;
                ConfigConstants.PreviewRowCount = 0;
                ConfigConstants.RoundingMode = 0;
                ConfigConstants.NoSelectionIndex = 0;
                Logger.ErrorFormat(StringResources.MessageTable.AJHOYSOkPT(9556), fplx);
            }
            // These common values are set for every fplx. NormalizeCode runs with them before the
            // exact-match overrides below, so it never sees the overridden HeaderFieldCount or
            // MaxFileSizeKb.
            ConfigConstants.HeaderFieldCount = 6;
            ConfigConstants.MaxFileSizeKb = 230;
            ConfigConstants.MaxColumnsPerSheet = 20;
            ConfigConstants.MaxSheetNameLength = 20;
            ConfigConstants.MaxItemsPerPage = 100;
            this.NormalizeCode();
            // This test uses exact equality, unlike the containment tests above. A match changes
            // HeaderFieldCount to 13 and MaxFileSizeKb to 170 only after NormalizeCode has run.
            if (fplx == StringResources.MessageTable.AJHOYSOkPT(9592))
            {
                ConfigConstants.HeaderFieldCount = 13;
                ConfigConstants.MaxFileSizeKb = 170;
            }
            else if (fplx == StringResources.MessageTable.AJHOYSOkPT(9622))
            {
                ConfigConstants.MaxFileSizeKb = 136;
                ConfigConstants.HeaderFieldCount = 6;
            }
        }

        #endregion

        #region [ 名    称 ] 检查发票明细数量是否正确
        /// <summary>
        /// [ 名    称 ]  检查发票明细数量是否正确
        /// </summary>
        private bool ValidateLargeInvoiceDetail(string flag = "0")
        {
            // On cards with IsLargeInvDetail, the limit starts at DefaultPortNumber and may be
            // replaced twice. The date check comes later, so it wins over the SkipDiscountLines
            // switch when both apply.
            if (TaxCardFactory.CreateTaxCard().IsLargeInvDetail)
            {
                int num = ConfigConstants.DefaultPortNumber;
                // AlternatePortNumber applies only when SkipDiscountLines is set and the card's
                // SoftVersion differs from the resource string.
                if (this.SkipDiscountLines && !string.Equals(TaxCardFactory.CreateTaxCard().SoftVersion, StringResources.MessageTable.AJHOYSOkPT(2418)))
                {
                    num = ConfigConstants.AlternatePortNumber;
                }
                if (FieldFormatter.Text2.IsDateReached(2019, 7, 1, 0, 0, 0))
                {
                    num = ConfigConstants.MaxUploadSizeKb;
                }
                // With this flag, one extra row is allowed, yet Params still reports the
                // unadjusted limit. For example, a limit of 8 becomes 9: 8 rows pass, and 9 rows
                // fail with Params holding "8".
                if (flag == StringResources.MessageTable.AJHOYSOkPT(486))
                {
                    num++;
                }
                // The comparison is strict less-than, so a count equal to the limit fails. Without
                // the flag, a limit of 8 lets 7 rows pass, and 8 rows fail with Params holding
                // "8".
                if (this.Items.Count < num)
                {
                    return true;
                }
                if (flag == StringResources.MessageTable.AJHOYSOkPT(486))
                {
                    this.Params = new string[]
                    {
                        (num - 1).ToString()
                    };
                }
                else
                {
                    this.Params = new string[]
                    {
                        num.ToString()
                    };
                }
                // Both Params branches lead to the same Code key; only the reported number
                // differs.
                this.Code = StringResources.MessageTable.AJHOYSOkPT(9652);
                return false;
            }
            // Cards without IsLargeInvDetail are count-checked only for this flag value. Any other
            // flag returns true with no count check.
            if (flag == StringResources.MessageTable.AJHOYSOkPT(480))
            {
                // ChecksumLength is the default limit, and BufferSizeKb replaces it when
                // SkipDiscountLines is set. The greater-or-equal test below rejects a count equal
                // to the limit, the same rule as the large-detail branch.
                int num2 = ConfigConstants.ChecksumLength;
                if (this.SkipDiscountLines)
                {
                    num2 = ConfigConstants.BufferSizeKb;
                }
                if (flag == StringResources.MessageTable.AJHOYSOkPT(486))
                {
                    num2++;
                }
                if (this.Items.Count >= num2)
                {
                    if (flag == StringResources.MessageTable.AJHOYSOkPT(486))
                    {
                        this.Params = new string[]
                        {
                            (num2 - 1).ToString()
                        };
                    }
                    else
                    {
                        this.Params = new string[]
                        {
                            num2.ToString()
                        };
                    }
                    this.Code = StringResources.MessageTable.AJHOYSOkPT(9652);
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region [ 名    称 ] 检查发票明细税额金额是否正确
        /// <summary>
        /// [ 名    称 ]  检查发票明细税额金额是否正确
        /// </summary>
        private bool ValidateDetailRows(List<Dictionary<InvoiceItemField, string>> lst)
        {
            // Rows are checked in order, and the first failing row ends the method; an empty list
            // returns true. Each row must contain the JE, SE and SLV keys, or the dictionary
            // indexer throws KeyNotFoundException.
            foreach (Dictionary<InvoiceItemField, string> dictionary in lst)
            {
                string text = dictionary[InvoiceItemField.JE];
                string text2 = dictionary[InvoiceItemField.SE];
                string text3 = dictionary[InvoiceItemField.SLV];
                // The amount checked against the tax depends on SpecialType. HYSY adds the tax to
                // the amount. JZ_50_15 divides amount plus tax by a resource-string divisor,
                // rounded with RoundingMode. CEZS subtracts the KCE value. Other types use JE
                // unchanged.
                if (this.SpecialType == InvoiceCategory.HYSY)
                {
                    text = FieldFormatter.Text2.Add(text, text2);
                }
                else if (this.SpecialType == InvoiceCategory.JZ_50_15)
                {
                    text = FieldFormatter.Text2.Divide(FieldFormatter.Text2.Add(text, text2), StringResources.MessageTable.AJHOYSOkPT(9664), ConfigConstants.RoundingMode);
                }
                else if (this.SpecialType == InvoiceCategory.CEZS)
                {
                    // KCE is read only for CEZS rows, so rows of other types need not carry that
                    // key.
                    text = FieldFormatter.Text2.Subtract(text, dictionary[InvoiceItemField.KCE], 1);
                }
                // ReportFooter serves as the tolerance passed to TaxMatchesRate and also reported
                // in Params.
                string text4 = ConfigConstants.ReportFooter;
                // The tax check runs only when ZeroTaxFlag is 0, the tolerance is greater than
                // BaseResourcePath and the row's rate is not empty. A row with an empty SLV is
                // never rejected here, whatever its tax.
                if (this.ZeroTaxFlag == 0 && FieldFormatter.Text2.IsGreater(text4, ConfigConstants.BaseResourcePath, true) && text3.Length > 0 && !FieldFormatter.Text2.TaxMatchesRate(text, text3, text2, ConfigConstants.RoundingMode, text4))
                {
                    this.Code = StringResources.MessageTable.AJHOYSOkPT(9676);
                    // Params holds the 1-based row number and the tolerance. IndexOf finds the
                    // first matching reference, so the third row reports 3 unless the same
                    // dictionary object also appears earlier in lst.
                    this.Params = new string[]
                    {
                        Convert.ToString(lst.IndexOf(dictionary) + 1),
                        text4
                    };
                    return false;
                }
                if (this.SpecialType == InvoiceCategory.JZ_50_15)
                {
                    text = FieldFormatter.Text2.Add(dictionary[InvoiceItemField.JE], text2);
                    text2 = FieldFormatter.Text2.Divide(text2, StringResources.MessageTable.AJHOYSOkPT(9664), ConfigConstants.RoundingMode);
                }
            }
            return true;
        }
        #endregion
    }
}
