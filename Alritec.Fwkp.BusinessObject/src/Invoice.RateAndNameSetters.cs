/*
 * Per-line setters for an invoice: each takes a zero-based index into Items and a string value,
 * checks it, writes it to that InvoiceItem, and reports the outcome through the bool result and
 * Code, with Params sometimes holding the 1-based line number. SetSLv does most of the work. It
 * normalizes and validates a rate, changes the line nature, keeps the invoice-wide taxRateText
 * consistent across lines, then recomputes Je, Dj and Se. It restores the rate, rate text and
 * nature when a result overflows or an exception occurs. Most other setters check
 * MessageTable.IsBlocked, the index and the line nature before assigning one field.
 */
using System;
using Alritec.Framework.Plugin.Core;
using AppConfiguration;

namespace Alritec.Fwkp.BusinessObject {
    public partial class Invoice {

        /// <summary>
        /// Steps run in a fixed order: index check, parse and Strip, snapshot, no-change shortcut,
        /// nature checks, ValidateItem, nature change, taxRateText update, then amounts. Nothing on
        /// the item is changed before ValidateItem passes.
        /// </summary>
        public bool SetSLv(int index, string value) {
            string oldTaxRate = "";
            string oldTaxRateText = "";
            LineNature oldNature = LineNature.SPXX;
            InvoiceItem item = null;
            try {
                // Both bounds are checked here: with 3 items, index 3 or -1 fails with message
                // 8214.
                if ((index < 0) || (index > (this.Items.Count - 1))) {
                    this.Code = StringResources.MessageTable.Get(8214);
                    return false;
                }
                decimal num;
                // An empty value skips parsing and is accepted further down as clearing the rate.
                if (value.Length > 0) {
                    if (!decimal.TryParse(value, out num)) {
                        this.Code = StringResources.MessageTable.Get(9192);
                        // Params carries the 1-based line number, so index 0 reports "1".
                        this.Params = new string[] { Convert.ToString(index + 1) };
                        return false;
                    }
                    if (value.Length > 0) {
                        // The stripped text replaces value, so the equality test, ValidateItem and
                        // the stored SLv all see the stripped form.
                        value = FieldFormatter.Text2.Strip(value, ConfigConstants.DefaultPrintCopies);
                    }
                }
                item = this.Items[index];
                // These values are saved before any change so each failure path, the catch block
                // included, can put the rate, rate text and nature back.
                oldTaxRate = item.SLv;
                oldTaxRateText = this.taxRateText;
                oldNature = item.GetLineNature();
                // Returns success early when the new and current rates both parse and AreEqual
                // says they match, unless the value matches message 2510's text. This path leaves
                // Code, pendingTaxCode and CachedMessage as they were.
                if (decimal.TryParse(value, out num) && decimal.TryParse(item.SLv, out num) && FieldFormatter.Text2.AreEqual(value, item.SLv) && !FieldFormatter.Text2.AreEqual(value, StringResources.MessageTable.Get(2510))) {
                    return true;
                }
                // Lines of nature SPXX_ZK or ZKXX are refused before anything is modified, so no
                // rollback is needed.
                if (item.GetLineNature() == LineNature.SPXX_ZK) {
                    this.Code = StringResources.MessageTable.Get(10814);
                    return false;
                }
                if (item.GetLineNature() == LineNature.ZKXX) {
                    this.Code = StringResources.MessageTable.Get(10826);
                    return false;
                }
                bool iSXGM = TaxCardFactory.CreateTaxCard().QYLX.ISXGM;
                // ValidateItem receives the tax card's QYLX.ISXGM flag; on failure this method
                // returns false without setting Code itself.
                if (!this.ValidateItem(value, index, iSXGM, false, "", "")) {
                    return false;
                }
                // An empty rate turns the line into XJDYZSFPQD, clears Dj and SL and sets Spmc to
                // ConfigConstants.LicenseFileName; any non-empty rate sets SPXX.
                if (value.Length == 0) {
                    item.SetLineNature(LineNature.XJDYZSFPQD);
                    item.Dj = string.Empty;
                    item.SL = string.Empty;
                    item.Spmc = ConfigConstants.LicenseFileName;
                }
                else {
                    item.SetLineNature(LineNature.SPXX);
                }
                // taxRateText holds the rate shared by every line, or empty when lines differ.
                // With lines [0.13, 0.13, 0.06], setting index 2 to 0.13 leaves flag true and
                // taxRateText becomes 0.13. Setting index 0 to 0.09 clears flag, which is refused
                // with 9300 unless IsFixedBatch is set and SpecialType is neither JZ_50_15 nor
                // CEZS. In that case taxRateText becomes empty.
                if (this.Items.Count == 1) {
                    this.taxRateText = value;
                }
                else if (!this.taxRateText.Equals(value)) {
                    int num3 = 0;
                    bool flag = true;
                    while (num3 < this.Items.Count) {
                        if ((num3 != index) && !this.Items[num3].SLv.Equals(value)) {
                            flag = false;
                        }
                        num3++;
                    }
                    if (!flag && (!this.IsFixedBatch || ((this.SpecialType == InvoiceCategory.JZ_50_15) || (this.SpecialType == InvoiceCategory.CEZS)))) {
                        this.Code = StringResources.MessageTable.Get(9300);
                        return false;
                    }
                    this.taxRateText = flag ? value : string.Empty;
                }
                // SLv is written before the amount formulas so they read the new rate.
                item.SLv = value;
                if (item.IsTaxInclusive()) {
                    // Je is recomputed only when both Dj and SL are present. HYSY multiplies Dj×SL
                    // by the text of message 7478 minus SLv. CEZS passes Dj×SL to
                    // ComputeDeductionAmount. Other categories use GetUnitPrice()×SL.
                    if (item.Dj.Length > 0 && item.SL.Length > 0) {
                        if (item.GetCategory() == InvoiceCategory.HYSY) {
                            item.Je = FieldFormatter.Text2.Multiply(FieldFormatter.Text2.MultiplyExact(item.Dj, item.SL), FieldFormatter.Text2.Subtract(StringResources.MessageTable.Get(7478), item.SLv, 0), ConfigConstants.RoundingMode);

                        } else if (this.SpecialType == InvoiceCategory.CEZS) {
                            item.Je = FieldFormatter.Text2.ComputeDeductionAmount(this.SpecialType,
                              FieldFormatter.Text2.Multiply(item.Dj, item.SL, ConfigConstants.RoundingMode), ConfigConstants.RoundingMode, null, item);
                        } else {
                            item.Je = FieldFormatter.Text2.Multiply(item.GetUnitPrice(), item.SL, ConfigConstants.RoundingMode);
                        }
                    }
                    // Je longer than ConfigConstants.MaxHistoryDays fails. So does amount text
                    // longer than NoSelectionIndex when that is positive, with one extra character
                    // allowed when the text starts with message 5748's text. Only SLv, taxRateText
                    // and nature are restored, so Je keeps its recomputed value.
                    if ((item.Je.Length > ConfigConstants.MaxHistoryDays)
                        || ((ConfigConstants.NoSelectionIndex > 0) && (item.GetAmountText().Length > ConfigConstants.NoSelectionIndex + (item.GetAmountText().StartsWith(StringResources.MessageTable.Get(5748)) ? 1 : 0)))) {
                        if (item != null) {
                            item.SLv = oldTaxRate;
                            this.taxRateText = oldTaxRateText;
                            item.SetLineNature(oldNature);
                        }
                        this.Code = StringResources.MessageTable.Get(7490);
                        this.Params = new string[] { Convert.ToString(index + 1) };
                        return false;
                    }
                }
                else {
                    if (item.GetCategory() == InvoiceCategory.HYSY) {
                        // A non-inclusive HYSY line is switched to tax-inclusive, and its Dj is
                        // divided by the text of message 7478 minus SLv.
                        item.SetTaxInclusive(true);
                    }
                    if ((item.Dj.Length > 0) && (item.GetCategory() == InvoiceCategory.HYSY)) {
                        item.Dj = FieldFormatter.Text2.Divide(item.Dj, FieldFormatter.Text2.Subtract(StringResources.MessageTable.Get(7478), item.SLv, 0), ConfigConstants.MaxSearchResults);
                        string str = FieldFormatter.Text2.FormatDecimal(item.Dj, ConfigConstants.MaxExportRows, false, ConfigConstants.DecimalScale, true);
                        // A null from FormatDecimal fails with 9276; Dj has already been
                        // overwritten by the division and is not restored.
                        if (str == null) {
                            if (item != null) {
                                item.SLv = oldTaxRate;
                                this.taxRateText = oldTaxRateText;
                                item.SetLineNature(oldNature);
                            }
                            this.Code = StringResources.MessageTable.Get(9276);
                            this.Params = new string[] { Convert.ToString(index + 1) };
                            return false;
                        }
                        item.Dj = str;
                    }
                }
                // Se is recomputed only when Je is non-empty. For an inclusive line with Dj and
                // SL, Se = SL×Dj − Je. For HYSY, Se = SLv×Je divided by (message 7478 text − SLv).
                // Otherwise Se is built from SLv when SLv is non-empty; an empty SLv leaves Se
                // unchanged.
                if (item.Je.Length > 0) {
                    if (item.IsTaxInclusive() && item.Dj.Length > 0 && item.SL.Length > 0) {
                        item.Se = FieldFormatter.Text2.Subtract(FieldFormatter.Text2.Multiply(item.SL, item.Dj, ConfigConstants.RoundingMode), item.Je, 0);
                    }
                    else if (item.GetCategory() == InvoiceCategory.HYSY) {
                        item.Se = FieldFormatter.Text2.DivideRounded(FieldFormatter.Text2.MultiplyExact(item.SLv, item.Je), FieldFormatter.Text2.Subtract(StringResources.MessageTable.Get(7478), item.SLv, 0), ConfigConstants.RoundingMode);
                    }
                    else if (item.SLv.Length > 0) {
                        if ((item.GetCategory() != InvoiceCategory.JZ_50_15) && (item.GetCategory() != InvoiceCategory.CEZS)) {
                            // For example Je 100.00 and SLv 0.13 give Se = 13.00, with 2 passed as
                            // the third argument.
                            item.Se =
                                  FieldFormatter.Text2.Multiply(item.Je, item.SLv, 2);
                        }
                        else {
                            // JZ_50_15 and CEZS lines get Se from ComputeDeductionTax instead of a
                            // plain product.
                            item.Se = FieldFormatter.Text2.ComputeDeductionTax(item.GetCategory(), item.Je, ConfigConstants.RoundingMode, item);
                        }
                    }
                    // Same limits as above, plus Se length against ConfigConstants.MaxPrintCopies,
                    // with the same partial rollback.
                    if ((item.Se.Length > ConfigConstants.MaxPrintCopies) || (item.Je.Length > ConfigConstants.MaxHistoryDays)
                        || ((ConfigConstants.NoSelectionIndex > 0) && (item.GetAmountText().Length > ConfigConstants.NoSelectionIndex + (item.GetAmountText().StartsWith(StringResources.MessageTable.Get(5748)) ? 1 : 0)))) {
                        if (item != null) {
                            item.SLv = oldTaxRate;
                            this.taxRateText = oldTaxRateText;
                            item.SetLineNature(oldNature);
                        }
                        this.Code = StringResources.MessageTable.Get(7490);
                        this.Params = new string[] { Convert.ToString(index + 1) };
                        return false;
                    }
                }
                // pendingTaxCode and CachedMessage are cleared only on this full-success path.
                this.Code = StringResources.MessageTable.Get(2406);
                this.pendingTaxCode = null;
                this.CachedMessage = null;
            }
            catch (Exception) {
                // An exception before item is assigned, such as a null value reaching
                // value.Length, sets only Code and Params. After that point the three snapshot
                // fields are restored as well.
                if (item != null) {
                    item.SLv = oldTaxRate;
                    this.taxRateText = oldTaxRateText;
                    item.SetLineNature(oldNature);
                }
                this.Code = StringResources.MessageTable.Get(9192);
                this.Params = new string[] { Convert.ToString(index + 1) };
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the upper bound is checked; success stores the value in Spbh without touching Code.
        /// </summary>
        public bool SetSpbh(int index, string value) {
            if (index > (this.Items.Count - 1)) {
                this.Code = StringResources.MessageTable.Get(8214);
                this.Params = new string[] { Convert.ToString(index + 1) };
                return false;
            }
            InvoiceItem spxx = this.Items[index];
            spxx.Spbh = value;
            return true;
        }

        public bool SetSpbm(int index, string value) {
            // Blocked flag 248 refuses the call with 10814; on success the value is stored in the
            // item's Spbh field.
            if (StringResources.MessageTable.IsBlocked(248)) {
                this.Code = StringResources.MessageTable.Get(10814);
                return false;
            }
            if (index > (this.Items.Count - 1)) {
                this.Code = StringResources.MessageTable.Get(8214);
                return false;
            }
            InvoiceItem spxx = this.Items[index];
            if (spxx.GetLineNature() == LineNature.SPXX_ZK) {
                this.Code = StringResources.MessageTable.Get(10814);
                return false;
            }
            this.Code = StringResources.MessageTable.Get(2406);
            spxx.Spbh = value;
            return true;
        }

        public bool SetSpmc(int index, string value) {
            string o;
            // Blocked flag 252 returns false without setting Code.
            if (StringResources.MessageTable.IsBlocked(252)) {
                return false;
            }
            if (index > (this.Items.Count - 1)) {
                this.Code = StringResources.MessageTable.Get(8214);
                return false;
            }
            InvoiceItem spxx = this.Items[index];
            if (spxx.GetLineNature() == LineNature.SPXX_ZK) {
                this.Code = StringResources.MessageTable.Get(10814);
                return false;
            }
            // ZKXX lines are refused only when SkipDiscountLines is false.
            if (!this.SkipDiscountLines && (spxx.GetLineNature() == LineNature.ZKXX)) {
                this.Code = StringResources.MessageTable.Get(10826);
                return false;
            }
            // An unchanged name succeeds without writing; o keeps the old name for the restore
            // below.
            if (string.Equals(o = spxx.Spmc, value)) {
                this.Code = StringResources.MessageTable.Get(2406);
                return true;
            }
            spxx.Spmc = value;
            if (((spxx.GetLineNature() == LineNature.SPXX) || (spxx.GetLineNature() == LineNature.SPXX_ZK))
                && ((this.SpecialType == InvoiceCategory.SNY) || (this.SpecialType == InvoiceCategory.SNY_DDZG) || (this.SpecialType == InvoiceCategory.RLY) || (this.SpecialType == InvoiceCategory.RLY_DDZG))) {
                // Every occurrence of the category label is removed and one copy appended, so it
                // ends the name exactly once: with label "X", "AXB" becomes "ABX".
                string s = spxx.Spmc.Replace(ConfigConstants.InvoiceTypeLabels[this.SpecialType], "") + ConfigConstants.InvoiceTypeLabels[this.SpecialType];
                spxx.Spmc = s;
                // Spmc is read back after assignment; if the stored text differs from s, the old
                // name is put back and 9312 is returned.
                if (!string.Equals(spxx.Spmc, s)) {
                    spxx.Spmc = o;
                    this.Code = StringResources.MessageTable.Get(9312);
                    this.Params = new string[] { Convert.ToString(index + 1) };
                    return false;
                }
            }
            this.Code = StringResources.MessageTable.Get(2406);
            return true;
        }

        public bool SetSpsm(int index, string value) {
            // Blocked flag 256 refuses the call with 10814, as do SPXX_ZK lines below.
            if (StringResources.MessageTable.IsBlocked(256)) {
                this.Code = StringResources.MessageTable.Get(10814);
                return false;
            }
            if (index > (this.Items.Count - 1)) {
                this.Code = StringResources.MessageTable.Get(8214);
                return false;
            }
            InvoiceItem spxx = this.Items[index];
            if (spxx.GetLineNature() == LineNature.SPXX_ZK) {
                this.Code = StringResources.MessageTable.Get(10814);
                return false;
            }
            this.Code = StringResources.MessageTable.Get(2406);
            spxx.Spsm = value;
            return true;
        }

        public bool SetXsyh(int index, string value) {
            // Only the upper bound is checked; a failure sets Params to the 1-based line number.
            if (index > (this.Items.Count - 1)) {
                this.Code = StringResources.MessageTable.Get(8214);
                this.Params = new string[] { Convert.ToString(index + 1) };
                return false;
            }
            InvoiceItem spxx = this.Items[index];
            spxx.Xsyh = value;
            return true;
        }

        public bool SetXtHash(int index, string value) {
            // Blocked flag 260 is checked first, then both index bounds, then SPXX_ZK nature.
            if (StringResources.MessageTable.IsBlocked(260)) {
                this.Code = StringResources.MessageTable.Get(10814);
                return false;
            }
            if ((index < 0) || (index > (this.Items.Count - 1))) {
                this.Code = StringResources.MessageTable.Get(8214);
                return false;
            }
            InvoiceItem spxx = this.Items[index];
            if (spxx.GetLineNature() == LineNature.SPXX_ZK) {
                this.Code = StringResources.MessageTable.Get(10814);
                return false;
            }
            this.Code = StringResources.MessageTable.Get(2406);
            spxx.XTHash = value;
            return true;
        }

        public bool SetYhsm(int index, string value) {
            // Mirrors SetXsyh: upper bound only, and Code is left unchanged on success.
            if (index > (this.Items.Count - 1)) {
                this.Code = StringResources.MessageTable.Get(8214);
                this.Params = new string[] { Convert.ToString(index + 1) };
                return false;
            }
            InvoiceItem spxx = this.Items[index];
            spxx.Yhsm = value;
            return true;
        }
    }
}
