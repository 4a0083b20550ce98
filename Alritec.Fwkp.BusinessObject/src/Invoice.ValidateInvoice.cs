/*
 * Validates an invoice's totals and tax, and turns its lines into field maps for output.
 * ValidateInvoice checks the pre-tax and tax-inclusive totals against FieldLabel and picks a base
 * amount by SpecialType. It then recomputes the expected tax, from the invoice rate or by summing
 * item amounts, and compares it with GetHjSe. Each failing check sets Code, and Params where one
 * is built, then returns false. BuildSummaryRows builds one dictionary per item in Items and may
 * append two total rows. Both methods read shared instance state such as invoiceType, SpecialType,
 * taxRateText and AppendBlankRate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AppConfiguration;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class Invoice
    {
        /// <summary>
        /// 金额和税额校验
        /// </summary>
        /// <returns></returns>
        private bool ValidateInvoice()
        {
            // These start empty so later steps can tell whether a total was already fetched and
            // reuse it instead of calling the getter again.
            String noHjJe = "";
            String HjJe = "";
            String HjJe_;
            String HjSe;
            // The pre-tax check runs only when SkipSetup is false and one of two cases holds: the
            // type is PTFP, DZFP, HYFP or JSFP, or the type is the default and SpecialType is not
            // HYSY. Otherwise noHjJe stays empty.
            if (!(SkipSetup || ((invoiceType != default(InvoiceType2) || SpecialType == InvoiceCategory.HYSY)
                    && (invoiceType != InvoiceType2.PTFP && invoiceType != InvoiceType2.DZFP && invoiceType != InvoiceType2.HYFP)
                    && invoiceType != InvoiceType2.JSFP)))
            {
                //不含税金额
                noHjJe = GetHjJeNotHs();
                // A leading prefix (resource 5748) is stripped so only the digits are compared
                // with FieldLabel; the error Params carry the limit and the unstripped total.
                if (FieldFormatter.Text2.IsGreater(noHjJe.StartsWith(ResourceStrings.StringLookup.GetString(5748)) ? noHjJe.Substring(1) : noHjJe, FieldLabel.ToString(), false))
                {
                    Code = ResourceStrings.StringLookup.GetString(9688);
                    Params = new String[] { FieldLabel, noHjJe };
                    return false;
                }
            }
            // The tax-inclusive check runs only when SkipSetup is false and either the type is
            // JDCFP, or the type is the default and SpecialType is HYSY.
            if (!(SkipSetup || ((invoiceType != default(InvoiceType2) || SpecialType != InvoiceCategory.HYSY)
                    && invoiceType != InvoiceType2.JDCFP)))
            {
                //含税金额
                HjJe = GetHjJeHs();
                if (FieldFormatter.Text2.IsGreater(HjJe.StartsWith(ResourceStrings.StringLookup.GetString(5748)) ? HjJe.Substring(1) : HjJe, FieldLabel.ToString(), false))
                {
                    Code = ResourceStrings.StringLookup.GetString(9688);
                    Params = new String[] { FieldLabel, HjJe };
                    return false;
                }
            }
            // Picks the base amount for the tax check. HYSY uses the tax-inclusive total. JZ_50_15
            // divides that total by the value of resource 9664 using RoundingMode. Every other
            // case uses the pre-tax total.
            if (SpecialType == InvoiceCategory.HYSY)
            {
                HjJe_ = string.IsNullOrEmpty(HjJe) ? GetHjJeHs() : HjJe;
            }
            else if (SpecialType == InvoiceCategory.JZ_50_15)
            {
                HjJe_ = FieldFormatter.Text2.Divide(string.IsNullOrEmpty(HjJe) ? GetHjJeHs() : HjJe, ResourceStrings.StringLookup.GetString(9664), ConfigConstants.RoundingMode);
            }
            else
            {
                HjJe_ = string.IsNullOrEmpty(noHjJe) ? GetHjJeNotHs() : noHjJe;
            }
            HjSe = GetHjSe();
            // The whole tax-consistency block is skipped unless ReportFooter compares greater than
            // BaseResourcePath; ReportFooter is also the tolerance used below.
            if (FieldFormatter.Text2.IsGreater(ConfigConstants.ReportFooter, ConfigConstants.BaseResourcePath, true))
            {
                string sl;
                // BaseResourcePath seeds the expected-tax accumulator that the item loop adds to.
                sl = ConfigConstants.BaseResourcePath;

                // With an invoice-level rate and a non-CEZS invoice, the expected tax is base
                // times rate, rounded. Otherwise it is summed per item: Je 100 at 0.13 plus Je 200
                // at 0.06 adds 13 and then 12 to the seed. CEZS items use CalculateTax instead of
                // plain multiplication.
                if (taxRateText.Length > 0 && SpecialType != InvoiceCategory.CEZS)
                    sl = FieldFormatter.Text2.MultiplyRound(HjJe_, taxRateText, ConfigConstants.RoundingMode);
                else
                {
                    for (int i = 0; i < Items.Count; i++)
                    {
                        if (Items[i].SLv.Length > 0)
                        {
                            if (SpecialType == InvoiceCategory.CEZS)
                                sl = FieldFormatter.Text2.Add(sl, FieldFormatter.Text2.CalculateTax(SpecialType, Items[i].Je, ConfigConstants.MaxSearchResults, Items[i]));
                            else
                                sl = FieldFormatter.Text2.Add(sl, FieldFormatter.Text2.Multiply(Items[i].Je, Items[i].SLv));
                        }
                        else
                        {
                            // An item with no rate clears sl and ends the loop when
                            // AppendBlankRate is set, which sends control to the range check
                            // below. Without that flag, such an item simply contributes nothing.
                            if (AppendBlankRate)
                            {
                                sl = "";
                                break;
                            }
                        }
                    }
                }
                // Tax is compared only when ZeroTaxFlag is 0; any other value skips both
                // comparisons.
                if (ZeroTaxFlag == 0)
                {
                    if (sl.Length == 0)
                    {
                        // With no expected tax, the bound is |base| times CompletedLabel, rounded,
                        // plus ReportFooter. It must compare greater than |HjSe| or the check
                        // fails; absolute values let negative totals pass the same test.
                        if (!FieldFormatter.Text2.IsGreater(FieldFormatter.Text2.Add(FieldFormatter.Text2.MultiplyRound(Math.Abs(decimal.Parse(HjJe_)).ToString(), ConfigConstants.CompletedLabel, ConfigConstants.RoundingMode), ConfigConstants.ReportFooter), Math.Abs(decimal.Parse(HjSe)).ToString(), true))
                        {
                            Code = ResourceStrings.StringLookup.GetString(9700);
                            Params = new String[] { ConfigConstants.ReportFooter };
                            return false;
                        }
                    }
                    else
                    {
                        // With an expected tax, it must match the declared tax within ReportFooter
                        // by AreClose or the invoice fails with the same code.
                        if (FieldFormatter.Text2.AreClose(sl, HjSe, ConfigConstants.RoundingMode, ConfigConstants.ReportFooter) == false)
                        {
                            Code = ResourceStrings.StringLookup.GetString(9700);
                            Params = new String[] { ConfigConstants.ReportFooter };
                            return false;
                        }
                    }
                }
            }
            // A base amount equal to BaseResourcePath is rejected unless SkipDetailCheck is set.
            if (!SkipDetailCheck && FieldFormatter.Text2.IsEqual(HjJe_, ConfigConstants.BaseResourcePath))
            {
                Code = ResourceStrings.StringLookup.GetString(9712);
                return false;
            }
            // Fails when the base amount and the tax lie on opposite sides of BaseResourcePath,
            // one strictly above and the other strictly below; values equal to it never trigger
            // this.
            if ((FieldFormatter.Text2.IsGreater(HjJe_, ConfigConstants.BaseResourcePath, false) && FieldFormatter.Text2.IsGreater(ConfigConstants.BaseResourcePath, HjSe, false))
                || (FieldFormatter.Text2.IsGreater(ConfigConstants.BaseResourcePath, HjJe_, false) && FieldFormatter.Text2.IsGreater(HjSe, ConfigConstants.BaseResourcePath, false)))
            {
                Code = ResourceStrings.StringLookup.GetString(9724);
                return false;
            }
            // pendingTaxCode is set to null for the GetHjJeNotHs call and put back before the
            // comparison, so the field keeps its value whether the check passes or fails. The
            // saved value and the computed total must agree within PrimaryTemplateName.
            if (pendingTaxCode != null && Items.Count > 0)
            {
                string saved = pendingTaxCode;
                pendingTaxCode = null;
                string calculated = GetHjJeNotHs();
                pendingTaxCode = saved;
                if (FieldFormatter.Text2.AreClose(saved, calculated, ConfigConstants.RoundingMode, ConfigConstants.PrimaryTemplateName) == false)
                {
                    Code = ResourceStrings.StringLookup.GetString(9736);
                    Params = new String[] { ConfigConstants.PrimaryTemplateName };
                    return false;
                }
            }
            // Only reached when every check passed; Code is set to resource 2406.
            Code = ResourceStrings.StringLookup.GetString(2406);
            return true;
        }

        /// <summary>
        /// Turns each item into one dictionary keyed by InvoiceItemField, in Items order. isHege
        /// selects recomputed price and amount values; otherwise the raw Dj and Je are used.
        /// </summary>
        private List<Dictionary<InvoiceItemField, String>> BuildSummaryRows(bool isHege)
        {
            // All four accumulators start from resource 4730 and are extended by
            // FieldFormatter.Text2.Add.
            String noQDjs = ResourceStrings.StringLookup.GetString(4730);
            String noQDse = ResourceStrings.StringLookup.GetString(4730);
            String sumJe = ResourceStrings.StringLookup.GetString(4730);
            String sumSe = ResourceStrings.StringLookup.GetString(4730);
            List<Dictionary<InvoiceItemField, String>> spxxs = new List<Dictionary<InvoiceItemField, String>>();

            bool useZero = false;
            String qdLslvbs = "";
            int spxxIndex = 0;
            foreach (InvoiceItem spxx in Items)
            {
                // Totals gather only for a submitted invoice. ZKXX lines feed sumJe and sumSe;
                // other lines with a non-empty Je feed noQDjs and noQDse.
                if (IsSubmitted)
                {
                    if (spxx.GetLineNature() == LineNature.ZKXX)
                    {
                        sumJe = FieldFormatter.Text2.Add(sumJe, spxx.Je);
                        sumSe = FieldFormatter.Text2.Add(sumSe, spxx.Se);
                    }
                    else
                    {
                        if (spxx.Je.Length > 0)
                        {
                            noQDjs = FieldFormatter.Text2.Add(noQDjs, spxx.Je);
                            noQDse = FieldFormatter.Text2.Add(noQDse, spxx.Se);
                        }
                    }
                }

                // A single XHQDZK line anywhere in Items is enough to suppress the two appended
                // total rows.
                if (spxx.GetLineNature() == LineNature.XHQDZK)
                {
                    useZero = true;
                }

                Dictionary<InvoiceItemField, string> item = new Dictionary<InvoiceItemField, string>();

                // When Bmjc is non-empty, the name becomes Bmjc wrapped in resource 7318 on both
                // sides, followed by Spmc.
                item.Add(InvoiceItemField.SPMC, spxx.Bmjc != "" ? ResourceStrings.StringLookup.GetString(7318) + spxx.Bmjc + ResourceStrings.StringLookup.GetString(7318) + spxx.Spmc : spxx.Spmc);
                item.Add(InvoiceItemField.SPBH, spxx.Spbh);
                item.Add(InvoiceItemField.XTHASH, spxx.XTHash);
                item.Add(InvoiceItemField.SPSM, spxx.Spsm);
                item.Add(InvoiceItemField.KCE, spxx.Kce);
                // JSFP rows always blank GGXH. JLDW is filled from resource 9748 only for CPY
                // invoices, and then only for lines that are not ZKXX and not blank-quantity lines
                // under AppendBlankRate.
                if (invoiceType == InvoiceType2.JSFP)
                {
                    item.Add(InvoiceItemField.GGXH, "");
                    if (SpecialType == InvoiceCategory.CPY)
                    {
                        if ((AppendBlankRate && spxx.SL == "") || spxx.GetLineNature() == LineNature.ZKXX)
                        {
                            item.Add(InvoiceItemField.JLDW, "");
                        }
                        else
                        {
                            item.Add(InvoiceItemField.JLDW, ResourceStrings.StringLookup.GetString(9748));
                        }
                    }
                    else
                    {
                        item.Add(InvoiceItemField.JLDW, "");
                    }
                }
                else
                {
                    item.Add(InvoiceItemField.GGXH, spxx.Ggxh);
                    item.Add(InvoiceItemField.JLDW, spxx.JLdw);
                }
                item.Add(InvoiceItemField.SL, spxx.SL);
                // JE is added before DJ because the CEZS branch reads item[JE] and item[SL] back
                // from the dictionary; Dictionary.Add would throw if a field were added twice.
                if (isHege)
                {
                    if (SpecialType == InvoiceCategory.HYSY)
                    {
                        item.Add(InvoiceItemField.DJ, spxx.GetDj());
                        item.Add(InvoiceItemField.JE, spxx.Je);
                    }
                    else
                    {
                        item.Add(InvoiceItemField.JE, CheckAmountFlag ? spxx.GetPriceFields() : spxx.Je);
                        if (SpecialType == InvoiceCategory.CEZS && !string.IsNullOrEmpty(item[InvoiceItemField.JE])
                            && !string.IsNullOrEmpty(item[InvoiceItemField.SL]))
                        {
                            // CEZS unit price is derived from the row's own JE and SL via
                            // CalculatePrice, and only when both are non-empty.
                            item.Add(InvoiceItemField.DJ, FieldFormatter.Text2.CalculatePrice(item[InvoiceItemField.JE],
                                item[InvoiceItemField.SL], ConfigConstants.MaxSearchResults));
                        }
                        else
                        {
                            item.Add(InvoiceItemField.DJ, CheckAmountFlag ? spxx.GetDj() : spxx.GetCalculatedPrice());
                        }
                    }
                }
                else
                {
                    item.Add(InvoiceItemField.DJ, spxx.Dj);
                    item.Add(InvoiceItemField.JE, spxx.Je);
                }
                item.Add(InvoiceItemField.SLV, spxx.SLv);
                item.Add(InvoiceItemField.SE, spxx.Se);
                // FPHXZ is the line nature formatted with resource 8964, and HSJBZ is resource 486
                // or 480 depending on IsBlankFPHXZ.
                item.Add(InvoiceItemField.FPHXZ, spxx.GetLineNature().ToString(ResourceStrings.StringLookup.GetString(8964)));
                item.Add(InvoiceItemField.HSJBZ, spxx.IsBlankFPHXZ() ? ResourceStrings.StringLookup.GetString(486) : ResourceStrings.StringLookup.GetString(480));
                item.Add(InvoiceItemField.FLBM, spxx.Flbm);
                item.Add(InvoiceItemField.XSYH, spxx.Xsyh);
                item.Add(InvoiceItemField.YHSM, spxx.Yhsm);
                item.Add(InvoiceItemField.LSLVBS, spxx.Lslvbs);
                item.Add(InvoiceItemField.BMJC, spxx.Bmjc);

                spxxs.Add(item);

                // When taxRateText equals BaseResourcePath, qdLslvbs keeps the first item's Lslvbs
                // and becomes empty once any item differs, so values "1", "1", "2" end as "". The
                // condition does not depend on the item, so it holds for every pass or for none.
                if (!string.IsNullOrEmpty(taxRateText) && FieldFormatter.Text2.IsEqual(taxRateText, ConfigConstants.BaseResourcePath))
                {
                    if (spxxIndex == 0)
                    {
                        qdLslvbs = spxx.Lslvbs;
                    }
                    else
                    {
                        if (!spxx.Lslvbs.Equals(qdLslvbs))
                        {
                            qdLslvbs = "";
                        }
                    }
                }
                spxxIndex++;
            }

            // Two extra rows are added only when isHege is false, no XHQDZK line was seen, and
            // sumJe differs from BaseResourcePath. The first carries the non-ZKXX totals under
            // ProtocolSuffix, the second the ZKXX totals under ServerAddressLabel. Both share
            // taxRateText and qdLslvbs.
            if (!isHege && !useZero && !FieldFormatter.Text2.IsEqual(sumJe, ConfigConstants.BaseResourcePath))
            {
                spxxs.Add(new Dictionary<InvoiceItemField, String>() { 
                    {InvoiceItemField.FPHXZ,ResourceStrings.StringLookup.GetString(6444)},
                    {InvoiceItemField.JE,noQDjs},{InvoiceItemField.SLV,taxRateText},{InvoiceItemField.SE,noQDse},
                    {InvoiceItemField.SPMC,ConfigConstants.ProtocolSuffix},
                    {InvoiceItemField.SPBH,""},
                    {InvoiceItemField.SPSM,ResourceStrings.StringLookup.GetString(9754)},
                    {InvoiceItemField.HSJBZ,ResourceStrings.StringLookup.GetString(480)},
                    {InvoiceItemField.DJ,""},{InvoiceItemField.GGXH,""},{InvoiceItemField.JLDW,""},{InvoiceItemField.SL,""},{InvoiceItemField.KCE,""},
                    {InvoiceItemField.LSLVBS,qdLslvbs},{InvoiceItemField.FLBM,""},{InvoiceItemField.XSYH,ResourceStrings.StringLookup.GetString(480)},{InvoiceItemField.YHSM,""},{InvoiceItemField.BMJC,""}
                    });

                spxxs.Add(new Dictionary<InvoiceItemField, String>() { 
                    {InvoiceItemField.FPHXZ,ResourceStrings.StringLookup.GetString(6444)},
                    {InvoiceItemField.JE,sumJe},{InvoiceItemField.SLV,taxRateText},{InvoiceItemField.SE,sumSe},
                    {InvoiceItemField.SPMC,ConfigConstants.ServerAddressLabel},
                    {InvoiceItemField.SPBH,""},
                    {InvoiceItemField.SPSM,ResourceStrings.StringLookup.GetString(9754)},
                    {InvoiceItemField.HSJBZ,ResourceStrings.StringLookup.GetString(480)},
                    {InvoiceItemField.DJ,""},{InvoiceItemField.GGXH,""},{InvoiceItemField.JLDW,""},{InvoiceItemField.SL,""},{InvoiceItemField.KCE,""},
                    {InvoiceItemField.LSLVBS,qdLslvbs},{InvoiceItemField.FLBM,""},{InvoiceItemField.XSYH,ResourceStrings.StringLookup.GetString(480)},{InvoiceItemField.YHSM,""},{InvoiceItemField.BMJC,""}
                    });
            }

            return spxxs;
        }
    }
}
