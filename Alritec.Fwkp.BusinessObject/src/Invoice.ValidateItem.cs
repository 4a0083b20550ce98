/*
 * Checks one tax rate text, either for a single invoice line (rowIndex >= 0) or for the invoice as
 * a whole (rowIndex -1), and returns true when it is accepted. On a rejection it sets Code to a
 * message-table entry and Params to a one-element array, usually the 1-based row number. The
 * checks run in a fixed order, and the first one that fails returns. The order is: a suppression
 * switch, an OpType.DJ shortcut, the empty-rate rules, the strict charge-mode and taxpayer rules,
 * a CodeText list path, the per-invoice-type lists, and finally agreement with every existing
 * item's SLv. Apart from the OpType.DJ shortcut, each acceptance sets Code to entry 2406.
 */
using Alritec.Framework.Plugin.Core;
using System;
using System.IO;
using System.Reflection;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// 发票信息
    /// </summary>
    public partial class Invoice
    {
        /// <summary>
        /// strict, remark and flag only matter in the strict block, which runs only while
        /// AppendBlankRate is false. Besides returning a result, a call can clear taxRateText
        /// (blank rate accepted) and can extend CodeText (CodeText path), so calls are not free of
        /// side effects.
        /// </summary>
        private bool ValidateItem(string taxRate, int rowIndex, bool checkTaxpayer, bool strict = false, string remark = "", string flag = "")
        {
            // While message 184 is suppressed, every rate is rejected without touching Code or
            // Params, so callers see whatever Code held before the call.
            if (StringResources.MessageTable.IsSuppressed(184))
            {
                return false;
            }
            // checkTaxpayer stays true only if the caller asked for it and the tax card's
            // SQInfo.NSRXZ differs from entry 6444. The tax card is obtained through
            // TaxCardFactory.CreateTaxCard() on every call.
            checkTaxpayer = checkTaxpayer && TaxCardFactory.CreateTaxCard().SQInfo.NSRXZ != StringResources.MessageTable.GetString(6444);
            // For OpType.DJ none of the checks below run. A null taxRateValidator accepts any
            // rate, even an empty one, and Code is left unchanged in both outcomes.
            if (operationType == OpType.DJ)
            {
                return taxRateValidator == null || taxRateValidator(taxRate, rowIndex);
            }
            // An empty rate is handled here, before normalization, and every branch below returns.
            if (taxRate.Length == 0)
            {
                // A blank rate can be tolerated only when SpecialType is none of HYSY, JZ_50_15
                // and CEZS and invoiceType is neither DZFP nor JSFP. Otherwise it falls to the
                // rejection after this block.
                if (!(SpecialType == InvoiceCategory.HYSY || SpecialType == InvoiceCategory.JZ_50_15 || SpecialType == InvoiceCategory.CEZS || invoiceType == InvoiceType2.DZFP)
                    && invoiceType != InvoiceType2.JSFP)
                {
                    // Without AppendBlankRate a blank rate is rejected. Params holds rowIndex + 1,
                    // so an invoice-level check (rowIndex -1) reports "0".
                    if (!AppendBlankRate)
                    {
                        Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9778) : StringResources.MessageTable.GetString(9766));
                        Params = new string[1]
                        {
                            Convert.ToString(rowIndex + 1)
                        };
                        return false;
                    }
                    // With AppendBlankRate, a blank rate is allowed only on a sole line. A row
                    // edit fails when more than one item exists: row 0 with Items.Count 1 passes,
                    // with Items.Count 2 it fails. An invoice-level check (rowIndex -1) fails when
                    // any item exists. A rowIndex below -1 matches neither test and is accepted.
                    if (rowIndex >= 0)
                    {
                        if (Items.Count > 1)
                        {
                            Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9778) : StringResources.MessageTable.GetString(9766));
                            Params = new string[1]
                            {
                                Convert.ToString(rowIndex + 1)
                            };
                            return false;
                        }
                    }
                    else if (rowIndex == -1 && Items.Count > 0)
                    {
                        Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9778) : StringResources.MessageTable.GetString(9766));
                        Params = new string[1]
                        {
                            Convert.ToString(rowIndex + 1)
                        };
                        return false;
                    }
                    // Accepting a blank rate also clears taxRateText.
                    taxRateText = string.Empty;
                    Code = StringResources.MessageTable.GetString(2406);
                    return true;
                }
                Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9778) : StringResources.MessageTable.GetString(9766));
                Params = new string[1]
                {
                    Convert.ToString(rowIndex + 1)
                };
                return false;
            }

            // All later comparisons use the normalized text, so the entries and lists they compare
            // against must match what Normalize produces.
            taxRate = FieldFormatter.Text2.Normalize(taxRate, AppConfiguration.ConfigConstants.DefaultPrintCopies);
            // The strict rules apply only when the caller passed strict and AppendBlankRate is
            // off.
            if (!AppendBlankRate && strict)
            {
                // The taxpayer rules skip NCP_SG. A rate outside entries 2510, 6730 and 9076 goes
                // through the nested checks. A rate equal to one of those three is rejected only
                // when remark starts with entry 8378.
                if (checkTaxpayer && SpecialType != InvoiceCategory.NCP_SG)
                {
                    if (taxRate != StringResources.MessageTable.GetString(2510) && taxRate != StringResources.MessageTable.GetString(6730) && taxRate != StringResources.MessageTable.GetString(9076))
                    {
                        // For ZYFP a rate outside those three passes this block unchecked. For
                        // other types it may continue only if it equals entry 4730 or 480, and
                        // then the tax code, flag and remark decide.
                        if (invoiceType != InvoiceType2.ZYFP)
                        {
                            if (taxRate != StringResources.MessageTable.GetString(4730) && taxRate != StringResources.MessageTable.GetString(480))
                            {
                                // Unlike the blank-rate messages, these strict messages put the
                                // rate itself in Params for an invoice-level check and the 1-based
                                // row number for a row check.
                                Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9802) : StringResources.MessageTable.GetString(9790));
                                Params = new string[1]
                                {
                                    (rowIndex >= 0) ? Convert.ToString(rowIndex + 1) : taxRate
                                };
                                return false;
                            }
                            // The rate is allowed when any of three conditions holds. The first is
                            // a 15-character TaxCode whose two characters at index 8 equal entry
                            // 4608. The second is flag equal to entry 486 with remark not starting
                            // with entry 8378. The third is flag equal to entry 438 with remark
                            // starting with entry 8378.
                            string taxCode = TaxCardFactory.CreateTaxCard().TaxCode;
                            bool allowed;
                            if (!string.IsNullOrEmpty(taxCode) && taxCode.Length == 15 && taxCode.Substring(8, 2) == StringResources.MessageTable.GetString(4608))
                            {
                                allowed = true;
                            }
                            else if (flag == StringResources.MessageTable.GetString(486) && !remark.StartsWith(StringResources.MessageTable.GetString(8378)))
                            {
                                allowed = true;
                            }
                            else
                            {
                                allowed = flag == StringResources.MessageTable.GetString(438) && remark.StartsWith(StringResources.MessageTable.GetString(8378));
                            }
                            if (!allowed)
                            {
                                Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9802) : StringResources.MessageTable.GetString(9790));
                                Params = new string[1]
                                {
                                    (rowIndex >= 0) ? Convert.ToString(rowIndex + 1) : taxRate
                                };
                                return false;
                            }
                        }
                    }
                    else if (remark.StartsWith(StringResources.MessageTable.GetString(8378)))
                    {
                        Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9802) : StringResources.MessageTable.GetString(9790));
                        Params = new string[1]
                        {
                            (rowIndex >= 0) ? Convert.ToString(rowIndex + 1) : taxRate
                        };
                        return false;
                    }
                }
                // ChargeMode is compared with the same entries 486 and 438 that flag uses above.
                // Entry 486 rejects a set of eight rates.
                if (ChargeMode == StringResources.MessageTable.GetString(486)
                    && (taxRate == StringResources.MessageTable.GetString(2462) || taxRate == StringResources.MessageTable.GetString(6686) || taxRate == StringResources.MessageTable.GetString(2474) || taxRate == StringResources.MessageTable.GetString(9030) || taxRate == StringResources.MessageTable.GetString(9042) || taxRate == StringResources.MessageTable.GetString(9066) || taxRate == StringResources.MessageTable.GetString(9054) || taxRate == StringResources.MessageTable.GetString(2486)))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9802) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        (rowIndex >= 0) ? Convert.ToString(rowIndex + 1) : taxRate
                    };
                    return false;
                }
                // Entry 438 rejects four rates, except that a HYSY invoice keeps entry 2510: with
                // SpecialType HYSY and rate 2510 this check passes.
                if (ChargeMode == StringResources.MessageTable.GetString(438)
                    && (taxRate == StringResources.MessageTable.GetString(2510) || taxRate == StringResources.MessageTable.GetString(2498) || taxRate == StringResources.MessageTable.GetString(6730) || taxRate == StringResources.MessageTable.GetString(9076))
                    && !(SpecialType == InvoiceCategory.HYSY && taxRate == StringResources.MessageTable.GetString(2510)))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9802) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        (rowIndex >= 0) ? Convert.ToString(rowIndex + 1) : taxRate
                    };
                    return false;
                }
            }

            // The test is SkipDiscountLines and (not checkTaxpayer, or invoiceType neither ZYFP
            // nor PTFP). Every branch inside returns, so when it holds the per-type lists and the
            // item loop below are never reached.
            if ((SkipDiscountLines && !checkTaxpayer) || (SkipDiscountLines && checkTaxpayer && invoiceType != InvoiceType2.ZYFP && invoiceType != InvoiceType2.PTFP))
            {
                // When CodeText ends with entry 9946, it is extended with separator entry 7000. If
                // the file named by entry 9966 exists next to the executing assembly, that file's
                // text follows the separator. Because CodeText itself changes, later calls test
                // against the extended text.
                if (CodeText.EndsWith(StringResources.MessageTable.GetString(9946)))
                {
                    // The folder comes from Assembly.GetExecutingAssembly().Location, so the file
                    // is looked up beside this assembly rather than in the working directory.
                    string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), StringResources.MessageTable.GetString(9966));
                    if (File.Exists(path))
                    {
                        CodeText = CodeText + StringResources.MessageTable.GetString(7000) + File.ReadAllText(path);
                    }
                    else
                    {
                        CodeText += StringResources.MessageTable.GetString(7000);
                    }
                }
                // Wrapping the rate in the separator on both sides makes it match only as a whole
                // token: with separator S, the rate x matches "SxS" but not "SxyS". A rate outside
                // the list is still accepted when AppendBlankRate is on, or ExternalLinkCode
                // equals entry 486, and the rate is one of six entries.
                bool listed = CodeText.Contains(StringResources.MessageTable.GetString(7000) + taxRate + StringResources.MessageTable.GetString(7000))
                    || ((AppendBlankRate || ExternalLinkCode == StringResources.MessageTable.GetString(486))
                        && (taxRate == StringResources.MessageTable.GetString(2462) || taxRate == StringResources.MessageTable.GetString(6686) || taxRate == StringResources.MessageTable.GetString(9030) || taxRate == StringResources.MessageTable.GetString(9042) || taxRate == StringResources.MessageTable.GetString(9066) || taxRate == StringResources.MessageTable.GetString(2474)));
                if (!listed)
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9802) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        (rowIndex >= 0) ? Convert.ToString(rowIndex + 1) : taxRate
                    };
                    return false;
                }
                // Even a listed rate must equal entry 2510 on an HYSY invoice. This message uses
                // entry 9814 for the invoice-level case rather than 9802.
                if (SpecialType == InvoiceCategory.HYSY && !FieldFormatter.Text2.AreEqual(taxRate, StringResources.MessageTable.GetString(2510)))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9814) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
                // A JZ_50_15 invoice likewise accepts only entry 9076.
                if (SpecialType == InvoiceCategory.JZ_50_15 && !FieldFormatter.Text2.AreEqual(taxRate, StringResources.MessageTable.GetString(9076)))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9802) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        (rowIndex < 0) ? taxRate : Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
                // Unless SkipSetup is set, an HYFP invoice must also find the rate in
                // ExcludedItems, the same list the HYFP branch further down uses.
                if (!SkipSetup && invoiceType == InvoiceType2.HYFP && !AppConfiguration.ConfigConstants.ExcludedItems.Contains(taxRate))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9886) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
                // A ZYFP invoice on this path rejects a rate equal to BaseResourcePath.
                if (invoiceType == InvoiceType2.ZYFP && FieldFormatter.Text2.AreEqual(taxRate, AppConfiguration.ConfigConstants.BaseResourcePath))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9814) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
                Code = StringResources.MessageTable.GetString(2406);
                return true;
            }

            // When SkipSetup is set, the per-type lists are skipped. Instead a rate is rejected if
            // it contains CompletedLabel or FallbackLabel contains it. A rate that passes goes on
            // to the item loop.
            if (SkipSetup)
            {
                if (FieldFormatter.Text2.Contains(taxRate, AppConfiguration.ConfigConstants.CompletedLabel, false) || FieldFormatter.Text2.Contains(AppConfiguration.ConfigConstants.FallbackLabel, taxRate, false))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9922) : StringResources.MessageTable.GetString(9910));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
            }
            else if (invoiceType == InvoiceType2.ZYFP)
            {
                // For ZYFP, HYSY and JZ_50_15 invoices need both a fixed rate (entry 2510 or 9076)
                // and membership in SkippedItems, then go on to the item loop.
                if (SpecialType == InvoiceCategory.HYSY)
                {
                    if (!(FieldFormatter.Text2.AreEqual(taxRate, StringResources.MessageTable.GetString(2510)) && AppConfiguration.ConfigConstants.SkippedItems.Contains(taxRate)))
                    {
                        Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9814) : StringResources.MessageTable.GetString(9790));
                        Params = new string[1]
                        {
                            Convert.ToString(rowIndex + 1)
                        };
                        return false;
                    }
                }
                else if (SpecialType == InvoiceCategory.JZ_50_15)
                {
                    if (!(FieldFormatter.Text2.AreEqual(taxRate, StringResources.MessageTable.GetString(9076)) && AppConfiguration.ConfigConstants.SkippedItems.Contains(taxRate)))
                    {
                        Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9814) : StringResources.MessageTable.GetString(9790));
                        Params = new string[1]
                        {
                            Convert.ToString(rowIndex + 1)
                        };
                        return false;
                    }
                }
                else
                {
                    // Other ZYFP invoices need the rate in PendingItems and are accepted at once,
                    // so their items are never checked against each other.
                    if (!AppConfiguration.ConfigConstants.PendingItems.Contains(taxRate))
                    {
                        Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9814) : StringResources.MessageTable.GetString(9790));
                        Params = new string[1]
                        {
                            Convert.ToString(rowIndex + 1)
                        };
                        return false;
                    }
                    Code = StringResources.MessageTable.GetString(2406);
                    return true;
                }
            }
            else if (invoiceType == InvoiceType2.PTFP)
            {
                // For PTFP, an NCP_SG invoice needs a non-empty rate equal to BaseResourcePath. A
                // JZ_50_15 invoice needs entry 9076 present in FailedItems. Any other category
                // needs the rate in ErrorMessages.
                if (SpecialType == InvoiceCategory.NCP_SG)
                {
                    if (!(taxRate.Length != 0 && FieldFormatter.Text2.AreEqual(taxRate, AppConfiguration.ConfigConstants.BaseResourcePath)))
                    {
                        Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9838) : StringResources.MessageTable.GetString(9826));
                        Params = new string[1]
                        {
                            Convert.ToString(rowIndex + 1)
                        };
                        return false;
                    }
                }
                else if (SpecialType == InvoiceCategory.JZ_50_15)
                {
                    if (!(FieldFormatter.Text2.AreEqual(taxRate, StringResources.MessageTable.GetString(9076)) && AppConfiguration.ConfigConstants.FailedItems.Contains(taxRate)))
                    {
                        Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9850) : StringResources.MessageTable.GetString(9790));
                        Params = new string[1]
                        {
                            Convert.ToString(rowIndex + 1)
                        };
                        return false;
                    }
                }
                else if (!AppConfiguration.ConfigConstants.ErrorMessages.Contains(taxRate))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9850) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
            }
            else if (invoiceType == InvoiceType2.DZFP)
            {
                // For DZFP, an NCP_SG invoice follows the same BaseResourcePath rule as PTFP.
                if (!(SpecialType != InvoiceCategory.NCP_SG || (taxRate.Length != 0 && FieldFormatter.Text2.AreEqual(taxRate, AppConfiguration.ConfigConstants.BaseResourcePath))))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9838) : StringResources.MessageTable.GetString(9826));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
                // The rate must then appear in ImportedFileNames, or AppendBlankRate must be on
                // and the rate be one of the same six entries as the CodeText path.
                bool allowed = AppConfiguration.ConfigConstants.ImportedFileNames.Contains(taxRate)
                    || (AppendBlankRate && (taxRate == StringResources.MessageTable.GetString(2462) || taxRate == StringResources.MessageTable.GetString(6686) || taxRate == StringResources.MessageTable.GetString(9030) || taxRate == StringResources.MessageTable.GetString(9042) || taxRate == StringResources.MessageTable.GetString(9066) || taxRate == StringResources.MessageTable.GetString(2474)));
                if (!allowed)
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9862) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
            }
            else if (invoiceType == InvoiceType2.JSFP)
            {
                // For JSFP the rate must appear in InfoMessages.
                if (!AppConfiguration.ConfigConstants.InfoMessages.Contains(taxRate))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9874) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
            }
            else if (invoiceType == InvoiceType2.HYFP)
            {
                // For HYFP the rate must appear in ExcludedItems.
                if (!AppConfiguration.ConfigConstants.ExcludedItems.Contains(taxRate))
                {
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9886) : StringResources.MessageTable.GetString(9790));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
            }
            else if (invoiceType == InvoiceType2.JDCFP && !AppConfiguration.ConfigConstants.WarningMessages.Contains(taxRate))
            {
                Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9898) : StringResources.MessageTable.GetString(9790));
                Params = new string[1]
                {
                    Convert.ToString(rowIndex + 1)
                };
                return false;
            }

            // Every existing item other than the row being edited must already carry this rate in
            // SLv, and the comparison is case-sensitive. Example: SLv values "a", "a", "b" with
            // rowIndex 2 and rate "a" pass, because index 2 is skipped. With rowIndex -1 the same
            // items fail at index 2. With no items the loop does nothing.
            for (int i = 0; i < Items.Count; i++)
            {
                // The check is waived entirely while IsFixedBatch is set, unless SpecialType is
                // JZ_50_15 or CEZS.
                bool consistent = (IsFixedBatch && SpecialType != InvoiceCategory.JZ_50_15 && SpecialType != InvoiceCategory.CEZS)
                    || taxRate.Equals(Items[i].SLv)
                    || i == rowIndex;
                if (!consistent)
                {
                    // Params reports rowIndex + 1, the row being validated, not the index of the
                    // item that disagreed.
                    Code = ((rowIndex < 0) ? StringResources.MessageTable.GetString(9300) : StringResources.MessageTable.GetString(9934));
                    Params = new string[1]
                    {
                        Convert.ToString(rowIndex + 1)
                    };
                    return false;
                }
            }
            // Reached only after every check that applies to this invoice type has passed.
            Code = StringResources.MessageTable.GetString(2406);
            return true;
        }
    }
}
