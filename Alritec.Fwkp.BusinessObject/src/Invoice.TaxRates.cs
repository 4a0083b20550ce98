/*
 * Loads tax rate lists for one invoice type from a tax card's SQInfo into shared lists on
 * AppConfiguration.ConfigConstants, and writes a fixed set of shared limit values for that type.
 * Each loader is gated by a MessageTable flag and calls ReleaseTaxCard first. When SkipSetup is
 * false and the card lacks the type's QYLX flag, the loader puts the invoice in the error state
 * (operationType ER, Code set, a debug log) and returns. Otherwise it fills the lists and
 * FieldLabel unless SkipSetup is set, then clears SkipSetup and writes the limits. Three loaders
 * end with NormalizeCode, which edits CodeText based on what GetSqSLv returns; the file also holds
 * two small setters.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class Invoice
    {
        /// <summary>
        /// Rewrites CodeText in place. A piece is removed whenever GetSqSLv lacks a given tag, and
        /// two pieces are prepended whenever CodeText itself lacks them. The order matters: the
        /// 10516 string removed by the second check is prepended again by the fifth check whenever
        /// CodeText lacks the 2474 string. Reordering these steps changes the result.
        /// </summary>
        private void NormalizeCode()
        {
            if (StringResources.MessageTable.GetFlag(200))
            {
                return;
            }
            // GetSqSLv is called again for each test rather than stored once, so every check sees
            // its return value at that moment.
            if (!GetSqSLv().Contains(StringResources.MessageTable.GetString(2462)))
            {
                CodeText = CodeText.Replace(StringResources.MessageTable.GetString(10502), "");
            }
            if (!GetSqSLv().Contains(StringResources.MessageTable.GetString(2474)))
            {
                CodeText = CodeText.Replace(StringResources.MessageTable.GetString(10516), "");
            }
            if (!GetSqSLv().Contains(StringResources.MessageTable.GetString(9030)))
            {
                CodeText = CodeText.Replace(StringResources.MessageTable.GetString(10530), "");
            }
            if (!CodeText.Contains(StringResources.MessageTable.GetString(9054)))
            {
                CodeText = StringResources.MessageTable.GetString(10544) + CodeText;
            }
            if (!CodeText.Contains(StringResources.MessageTable.GetString(2474)))
            {
                CodeText = StringResources.MessageTable.GetString(10516) + CodeText;
            }
            if (!GetSqSLv().Contains(StringResources.MessageTable.GetString(6686)))
            {
                CodeText = CodeText.Replace(StringResources.MessageTable.GetString(10558), "");
            }
            // This removal runs only when GetSqSLv contains none of three strings and does not end
            // with a fourth. The 10584 string is both one of the tested tags and one of the two
            // pieces removed.
            if (!GetSqSLv().Contains(StringResources.MessageTable.GetString(9042)) && !GetSqSLv().Contains(StringResources.MessageTable.GetString(10572)) && !GetSqSLv().Contains(StringResources.MessageTable.GetString(10584)) && !GetSqSLv().EndsWith(StringResources.MessageTable.GetString(9066)))
            {
                CodeText = CodeText.Replace(StringResources.MessageTable.GetString(10596), "");
                CodeText = CodeText.Replace(StringResources.MessageTable.GetString(10584), "");
            }
        }

        // 使用指定的类型初始化界面项
        private void LoadStandardRates(Alritec.FTaxBase.TaxCard tc)
        {
            // When flag 204 is clear nothing happens at all, not even ReleaseTaxCard, and
            // SkipSetup keeps its value.
            if (StringResources.MessageTable.GetFlag(204))
            {
                ReleaseTaxCard(tc);
                // On this error path both ZYFP lists end up empty and the method returns early.
                // SkipSetup is not reset, no limits are written and NormalizeCode does not run.
                if (!SkipSetup && !tc.QYLX.ISZYFP)
                {
                    AppConfiguration.ConfigConstants.PendingItems.Clear();
                    AppConfiguration.ConfigConstants.SkippedItems.Clear();
                    operationType = OpType.ER;
                    Logger.Debug(StringResources.MessageTable.GetString(10610));
                    Code = StringResources.MessageTable.GetString(10646);
                    return;
                }
                else if (!SkipSetup)
                {
                    // IsQuotaExempt has just been set to false, so the else branch is the one
                    // taken and PreviewRowCount becomes 20.
                    IsQuotaExempt = false;
                    IsFixedBatch = true;
                    if (IsQuotaExempt)
                    {
                        AppConfiguration.ConfigConstants.PreviewRowCount = 18;
                    }
                    else
                    {
                        AppConfiguration.ConfigConstants.PreviewRowCount = 20;
                    }
                    // A null entry skips this block: PendingItems and SkippedItems keep whatever
                    // they held before, and FieldLabel is unchanged.
                    Alritec.FTaxBase.PZSQType pzsq = tc.SQInfo[Alritec.FTaxBase.InvoiceType.ZYFP];
                    if (pzsq != null)
                    {

                        AppConfiguration.ConfigConstants.PendingItems.Clear();
                        List<Alritec.FTaxBase.TaxRateType> rates = pzsq.TaxRate;
                        for (int index = 0; index < rates.Count; index++)
                        {
                            // Each rate is turned to text, parsed back as a decimal and rounded
                            // half away from zero to DefaultPrintCopies places. For example, with
                            // 2 places a rate of 0.125 gives "0.13", while 0.1 stays "0.1" because
                            // no padding is added.
                            string item = decimal.Round(decimal.Parse(rates[index].Rate.ToString()), AppConfiguration.ConfigConstants.DefaultPrintCopies, MidpointRounding.AwayFromZero).ToString();
                            AppConfiguration.ConfigConstants.PendingItems.Add(item);
                        }
                        // The blank entry is appended only after the TaxRate values; the TaxRate2
                        // list never gets one.
                        if (AppendBlankRate)
                        {
                            AppConfiguration.ConfigConstants.PendingItems.Add("");
                        }

                        AppConfiguration.ConfigConstants.SkippedItems.Clear();
                        List<Alritec.FTaxBase.TaxRateType> secondRates = pzsq.TaxRate2;
                        for (int index = 0; index < secondRates.Count; index++)
                        {
                            string item = decimal.Round(decimal.Parse(secondRates[index].Rate.ToString()), AppConfiguration.ConfigConstants.DefaultPrintCopies, MidpointRounding.AwayFromZero).ToString();
                            AppConfiguration.ConfigConstants.SkippedItems.Add(item);
                        }
                        // FieldLabel holds the card's invoice amount limit, formatted with the
                        // format string from entry 9470.
                        FieldLabel = pzsq.InvAmountLimit.ToString(StringResources.MessageTable.GetString(9470));

                    }
                    // These card flags are copied only on the setup path, so a call with SkipSetup
                    // set keeps their earlier values.
                    SnyEnabled = tc.QYLX.ISSNY;
                    SkipXtTypeCheck = tc.QYLX.ISXT;
                }
                // Reached on both the setup path and the SkipSetup path. Clearing it here makes a
                // skip apply to one call only.
                SkipSetup = false;

                // These shared values are written on every call that gets past the flag gate and
                // the card check, whether setup ran or was skipped.
                AppConfiguration.ConfigConstants.MaxRetryAttempts = 100;
                AppConfiguration.ConfigConstants.MaxInvoiceNoLength = 92;
                AppConfiguration.ConfigConstants.MaxFileSizeKb = 230;
                AppConfiguration.ConfigConstants.MaxColumnsPerSheet = 20;
                AppConfiguration.ConfigConstants.MaxSheetNameLength = 20;
                AppConfiguration.ConfigConstants.MaxItemsPerPage = 100;
                AppConfiguration.ConfigConstants.MaxSearchResults = 15;
                AppConfiguration.ConfigConstants.MaxExportRows = 20;
                AppConfiguration.ConfigConstants.ImportBatchSize = 15;
                AppConfiguration.ConfigConstants.RoundingMode = 2;
                AppConfiguration.ConfigConstants.NoSelectionIndex = -1;
                // CodeText is adjusted after the limits are set, and this also happens when setup
                // was skipped.
                NormalizeCode();
            }
        }

        // 使用指定类型初始化界面项
        private void LoadSpecialRates(Alritec.FTaxBase.TaxCard tc)
        {
            // Follows the same steps as the ZYFP loader, but is gated by flag 208, checks ISPTFP
            // and reads the PTFP entry. TaxRate goes to ErrorMessages and TaxRate2 to FailedItems.
            if (StringResources.MessageTable.GetFlag(208))
            {
                ReleaseTaxCard(tc);
                // On this error path ErrorMessages and FailedItems end up empty, and the limits
                // and NormalizeCode are skipped.
                if (!SkipSetup && !tc.QYLX.ISPTFP)
                {
                    AppConfiguration.ConfigConstants.ErrorMessages.Clear();
                    AppConfiguration.ConfigConstants.FailedItems.Clear();
                    operationType = OpType.ER;
                    Logger.Debug(StringResources.MessageTable.GetString(10658));
                    Code = StringResources.MessageTable.GetString(10694);
                    return;
                }
                else if (!SkipSetup)
                {
                    IsQuotaExempt = false;
                    IsFixedBatch = true;
                    if (IsQuotaExempt)
                    {
                        AppConfiguration.ConfigConstants.PreviewRowCount = 18;
                    }
                    else
                    {
                        AppConfiguration.ConfigConstants.PreviewRowCount = 20;
                    }
                    Alritec.FTaxBase.PZSQType pzsq = tc.SQInfo[Alritec.FTaxBase.InvoiceType.PTFP];
                    // A null PTFP entry leaves both lists and FieldLabel as they were before the
                    // call.
                    if (pzsq != null)
                    {

                        AppConfiguration.ConfigConstants.ErrorMessages.Clear();
                        List<Alritec.FTaxBase.TaxRateType> rates = pzsq.TaxRate;
                        for (int index = 0; index < rates.Count; index++)
                        {
                            string item = decimal.Round(decimal.Parse(rates[index].Rate.ToString()), AppConfiguration.ConfigConstants.DefaultPrintCopies, MidpointRounding.AwayFromZero).ToString();
                            AppConfiguration.ConfigConstants.ErrorMessages.Add(item);
                        }
                        if (AppendBlankRate)
                        {
                            AppConfiguration.ConfigConstants.ErrorMessages.Add("");
                        }

                        AppConfiguration.ConfigConstants.FailedItems.Clear();
                        List<Alritec.FTaxBase.TaxRateType> secondRates = pzsq.TaxRate2;
                        for (int index = 0; index < secondRates.Count; index++)
                        {
                            string item = decimal.Round(decimal.Parse(secondRates[index].Rate.ToString()), AppConfiguration.ConfigConstants.DefaultPrintCopies, MidpointRounding.AwayFromZero).ToString();
                            AppConfiguration.ConfigConstants.FailedItems.Add(item);
                        }
                        FieldLabel = pzsq.InvAmountLimit.ToString(StringResources.MessageTable.GetString(9470));
                    }
                    SnyEnabled = tc.QYLX.ISSNY;
                    SkipXtTypeCheck = tc.QYLX.ISXT;
                }
                SkipSetup = false;

                AppConfiguration.ConfigConstants.MaxRetryAttempts = 100;
                AppConfiguration.ConfigConstants.MaxInvoiceNoLength = 92;
                AppConfiguration.ConfigConstants.MaxFileSizeKb = 230;
                AppConfiguration.ConfigConstants.MaxColumnsPerSheet = 20;
                AppConfiguration.ConfigConstants.MaxSheetNameLength = 20;
                AppConfiguration.ConfigConstants.MaxItemsPerPage = 100;
                AppConfiguration.ConfigConstants.MaxSearchResults = 15;
                AppConfiguration.ConfigConstants.MaxExportRows = 20;
                AppConfiguration.ConfigConstants.ImportBatchSize = 15;
                AppConfiguration.ConfigConstants.RoundingMode = 2;
                AppConfiguration.ConfigConstants.NoSelectionIndex = -1;
                NormalizeCode();
            }
        }

        // 使用指定类型初始化界面项
        private void LoadElectronicRates(Alritec.FTaxBase.TaxCard tc)
        {
            // Unlike the other loaders, this gate works the opposite way. A set flag 212 makes the
            // method return at once, and a clear flag runs the whole body.
            if (StringResources.MessageTable.GetFlag(212))
            {
                return;
            }
            ReleaseTaxCard(tc);
            // The card must allow PTFPDZ; otherwise ImportedFileNames is emptied and the invoice
            // is put in the error state.
            if (!SkipSetup && !tc.QYLX.ISPTFPDZ)
            {
                AppConfiguration.ConfigConstants.ImportedFileNames.Clear();
                operationType = OpType.ER;
                Logger.Debug(StringResources.MessageTable.GetString(10706));
                Code = StringResources.MessageTable.GetString(10742);
                return;
            }
            else if (!SkipSetup)
            {
                IsQuotaExempt = false;
                IsFixedBatch = true;
                if (IsQuotaExempt)
                {
                    AppConfiguration.ConfigConstants.PreviewRowCount = 18;
                }
                else
                {
                    AppConfiguration.ConfigConstants.PreviewRowCount = 20;
                }
                // Only TaxRate is read from the PTFPDZ entry, so ImportedFileNames is the single
                // list filled here.
                Alritec.FTaxBase.PZSQType pzsq = tc.SQInfo[Alritec.FTaxBase.InvoiceType.PTFPDZ];
                if (pzsq != null)
                {

                    AppConfiguration.ConfigConstants.ImportedFileNames.Clear();
                    List<Alritec.FTaxBase.TaxRateType> rates = pzsq.TaxRate;
                    for (int index = 0; index < rates.Count; index++)
                    {
                        string item = decimal.Round(decimal.Parse(rates[index].Rate.ToString()), AppConfiguration.ConfigConstants.DefaultPrintCopies, MidpointRounding.AwayFromZero).ToString();
                        AppConfiguration.ConfigConstants.ImportedFileNames.Add(item);
                    }
                    if (AppendBlankRate)
                    {
                        AppConfiguration.ConfigConstants.ImportedFileNames.Add("");
                    }
                    FieldLabel = pzsq.InvAmountLimit.ToString(StringResources.MessageTable.GetString(9470));
                }
                SnyEnabled = tc.QYLX.ISSNY;
                SkipXtTypeCheck = tc.QYLX.ISXT;
            }
            SkipSetup = false;

            AppConfiguration.ConfigConstants.MaxRetryAttempts = 100;
            AppConfiguration.ConfigConstants.MaxInvoiceNoLength = 92;
            AppConfiguration.ConfigConstants.MaxFileSizeKb = 230;
            AppConfiguration.ConfigConstants.MaxColumnsPerSheet = 20;
            AppConfiguration.ConfigConstants.MaxSheetNameLength = 20;
            AppConfiguration.ConfigConstants.MaxItemsPerPage = 100;
            AppConfiguration.ConfigConstants.MaxSearchResults = 15;
            AppConfiguration.ConfigConstants.MaxExportRows = 20;
            AppConfiguration.ConfigConstants.ImportBatchSize = 15;
            AppConfiguration.ConfigConstants.RoundingMode = 2;
            AppConfiguration.ConfigConstants.NoSelectionIndex = -1;
            NormalizeCode();
        }

        // 使用指定类型初始化界面项
        private void LoadTypeElevenRates(Alritec.FTaxBase.TaxCard tc)
        {
            // Gated by flag 216 and checks ISHY. Compared with the other loaders, it leaves
            // IsFixedBatch and the two card flags alone, sets FieldLabel before reading rates,
            // ignores AppendBlankRate and never calls NormalizeCode.
            if (StringResources.MessageTable.GetFlag(216))
            {
                ReleaseTaxCard(tc);
                // On this error path ExcludedItems is emptied and the method returns before any
                // limits are written.
                if (!SkipSetup && !tc.QYLX.ISHY)
                {
                    AppConfiguration.ConfigConstants.ExcludedItems.Clear();
                    operationType = OpType.ER;
                    Logger.Debug(StringResources.MessageTable.GetString(10754));
                    Code = StringResources.MessageTable.GetString(10790);
                    return;
                }
                else if (!SkipSetup)
                {
                    IsQuotaExempt = false;
                    AppConfiguration.ConfigConstants.ExcludedItems.Clear();
                    // A missing entry leaves the rate list empty and FieldLabel as it was, but the
                    // limits below are still set.
                    Alritec.FTaxBase.PZSQType pzsq = tc.SQInfo[Alritec.FTaxBase.InvoiceType.HYFP];
                    if (pzsq != null)
                    {
                        FieldLabel = pzsq.InvAmountLimit.ToString(StringResources.MessageTable.GetString(9470));
                        List<Alritec.FTaxBase.TaxRateType> rates = pzsq.TaxRate;
                        for (int i = 0; i < rates.Count; i++)
                        {
                            // Uses the same rounding as the other loaders: text, then decimal,
                            // rounded half away from zero to DefaultPrintCopies places.
                            string value = decimal.Round(decimal.Parse(rates[i].Rate.ToString()), AppConfiguration.ConfigConstants.DefaultPrintCopies, MidpointRounding.AwayFromZero).ToString();
                            AppConfiguration.ConfigConstants.ExcludedItems.Add(value);
                        }
                    }
                }



                SkipSetup = false;
                // This type writes its own set of values, which are lower than the other loaders
                // for MaxRetryAttempts, MaxInvoiceNoLength, MaxFileSizeKb and MaxItemsPerPage.
                // Only this loader writes WriteBufferSize, and it sets PreviewRowCount on every
                // path, not just during setup.
                AppConfiguration.ConfigConstants.MaxRetryAttempts = 80;
                AppConfiguration.ConfigConstants.MaxInvoiceNoLength = 20;
                AppConfiguration.ConfigConstants.MaxFileSizeKb = 200;
                AppConfiguration.ConfigConstants.MaxColumnsPerSheet = 20;
                AppConfiguration.ConfigConstants.MaxSheetNameLength = 20;
                AppConfiguration.ConfigConstants.WriteBufferSize = 100;
                AppConfiguration.ConfigConstants.MaxItemsPerPage = 80;
                AppConfiguration.ConfigConstants.MaxSearchResults = 15;
                AppConfiguration.ConfigConstants.MaxExportRows = 20;
                AppConfiguration.ConfigConstants.ImportBatchSize = 15;
                AppConfiguration.ConfigConstants.PreviewRowCount = 20;
                AppConfiguration.ConfigConstants.RoundingMode = 2;
                AppConfiguration.ConfigConstants.NoSelectionIndex = -1;



            }
        }

        /// <summary>
        /// Sets Bmjc on the item at index i and returns true. An index past the end instead sets
        /// Code to message 8214 and puts the 1-based position in Params, then returns false without
        /// changing any item. For example, i = 5 on a three-item list gives Params {"6"}.
        /// </summary>
        public bool SetItemName(int i, string str)
        {
            if (i > this.Items.Count - 1)
            {
                this.Code = StringResources.MessageTable.GetString(8214);
                this.Params = new string[] { Convert.ToString(i + 1) };
                bool result = false;
                return result;
            }
            InvoiceItem item = this.Items[i];
            item.Bmjc = str;
            return true;
        }

        public void SetData(object[] data)
        {
            // Keeps the caller's array reference, so later changes the caller makes to that array
            // are visible through DataArgs.
            this.DataArgs = data;
        }
    }
}
