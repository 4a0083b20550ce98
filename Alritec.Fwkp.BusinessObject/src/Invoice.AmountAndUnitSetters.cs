/*
 * Validates a new amount for one invoice line and, once it is accepted, rounds it and splits it
 * into amount and tax according to the invoice flags and categories, then rederives quantity or
 * unit price from it; TrySetUnit checks a unit of measure against line nature and invoice category
 * before storing it. Both methods report through the shared Code and Params members: Code holds a
 * result code and Params the failing row counted from 1, so index 0 is reported as "1". SetJe
 * snapshots the line's amount, tax, price, quantity and tax-included flag first and writes them
 * back on every failure that follows a change, so a rejected edit leaves the line as it was. A
 * SetJe call that actually changes the line also clears pendingTaxCode and CachedMessage on
 * success.
 */
using System;

using AppConfiguration;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// 开票对象
    /// </summary>
    public partial class Invoice
    {
        //设置金额 返回false表示出错，并且定位到出错行
        public bool SetJe(int index, string value)
        {
            // The line and its old-value snapshot are declared outside the try so the catch block
            // can restore them; while spxx is still null the catch restores nothing.
            InvoiceItem spxx = null;
            string strOldJe = "";
            string strOldSe = "";
            string strOldDj = "";
            bool blnOldHsbz = false;
            string strOldSL = "";
            try
            {
                //数据索引是否超出范围
                if (index > Items.Count - 1)
                {
                    // Only an index past the end is caught here, and unlike the same code in
                    // TrySetUnit no Params are set.
                    Code = "1001";
                    return false;
                }

                //金额是否被修改
                spxx = Items[index];
                strOldJe = spxx.Je;
                strOldSe = spxx.Se;
                strOldDj = spxx.Dj;
                blnOldHsbz = spxx.GetTaxIncluded();
                strOldSL = spxx.SL;

                // Without CheckAmountFlag an unchanged string is accepted at once; this return,
                // like the one after the numeric check below, leaves Code, pendingTaxCode and
                // CachedMessage untouched.
                if (!CheckAmountFlag && spxx.Je == value)
                {
                    return true;
                }
                //修改金额时，金额如果不为空，则必须为数字
                if (value.Length > 0 && !decimal.TryParse(value, out _))
                {
                    // An empty value passes this check and later clears the amount; a null value
                    // throws on Length and is reported by the catch with this same code 2031.
                    Code = "2031";
                    Params = new string[1] { Convert.ToString(index + 1) };
                    return false;
                }
                // Without CheckAmountFlag, a numeric value that ValidateAmount accepts against the
                // current amount is also treated as no change and returns without rewriting the
                // line.
                if (!CheckAmountFlag && decimal.TryParse(value, out _) && decimal.TryParse(spxx.Je, out _) && FieldFormatter.Text2.ValidateAmount(value, spxx.Je))
                    return true;

                // The value is rounded to two places before ValidateAmount is applied against
                // BaseResourcePath; a true result rejects it with 2000.
                if (value.Length > 0 && FieldFormatter.Text2.ValidateAmount(FieldFormatter.Text2.DoConvertToTwoDecimalPlace(value, ConfigConstants.RoundingMode), ConfigConstants.BaseResourcePath))
                {
                    Code = "2000";
                    Params = new string[1] { Convert.ToString(index + 1) };
                    return false;
                }
                // With AppendBlankRate, non-HYFP invoices reject when CheckAmount with false
                // returns true (2019), while HYFP invoices reject when CheckAmount with true
                // returns false (2020).
                if (AppendBlankRate == true)
                {
                    if (invoiceType != InvoiceType2.HYFP)
                    {
                        if (value.Length > 0 && FieldFormatter.Text2.CheckAmount(value, ConfigConstants.BaseResourcePath, false))
                        {
                            Code = "2019";
                            Params = new string[1] { Convert.ToString(index + 1) };
                            return false;
                        }
                    }
                    else
                    {
                        if (value.Length > 0 && !FieldFormatter.Text2.CheckAmount(value, ConfigConstants.BaseResourcePath, true))
                        {
                            Code = "2020";
                            Params = new string[1] { Convert.ToString(index + 1) };
                            return false;
                        }
                    }
                }
                else
                {
                    //非折扣行
                    if (spxx.GetLineNature() != LineNature.ZKXX && spxx.GetLineNature() != LineNature.XHQDZK)
                    {
                        // Without AppendBlankRate only lines other than ZKXX and XHQDZK get this
                        // check; a ZKXX line skips it but is still rejected with 2029 below.
                        if (value.Length > 0 && !FieldFormatter.Text2.CheckAmount(value, ConfigConstants.BaseResourcePath, true))
                        {
                            Code = "2021";
                            Params = new string[1] { Convert.ToString(index + 1) };
                            return false;
                        }
                    }
                }
                //金额为空时，数量、单价不能同时有值
                if (value.Length == 0 && spxx.SL.Length > 0 && spxx.Dj.Length > 0)
                {
                    // Clearing the amount is refused when both quantity and price are filled, so
                    // the empty-amount path below runs only with at most one of them set.
                    Code = "2033";
                    Params = new string[1] { Convert.ToString(index + 1) };
                    return false;
                }
                // Line nature checks come after the format checks, so a malformed value on one of
                // these lines reports the format code instead of 2028 or 2029.
                if (spxx.GetLineNature() == LineNature.SPXX_ZK)
                {
                    Code = "2028";
                    Params = new string[1] { Convert.ToString(index + 1) };
                    return false;
                }
                if (spxx.GetLineNature() == LineNature.ZKXX)
                {
                    Code = "2029";
                    Params = new string[1] { Convert.ToString(index + 1) };
                    return false;
                }
                strOldJe = spxx.Je;
                strOldSe = spxx.Se;
                strOldDj = spxx.Dj;
                blnOldHsbz = spxx.GetTaxIncluded();
                strOldSL = spxx.SL;
                //金额为空时，清空金额和税额
                if (value.Length == 0)
                {
                    // Only amount and tax are cleared; whichever of quantity or price is filled
                    // stays as it was.
                    spxx.Je = "";
                    spxx.Se = "";
                    Code = OutputCode.Invoice_0001;
                    this.pendingTaxCode = null;
                    this.CachedMessage = null;
                    return true;
                }
                //不为零则需要重新计算
                else
                {
                    // From here value holds the two-place rounded amount, and every later step,
                    // including the price division, uses this rounded form rather than the raw
                    // input.
                    value = FieldFormatter.Text2.DoConvertToTwoDecimalPlace(value, ConfigConstants.RoundingMode);

                    // With CheckAmountFlag on and an invoice other than HYSY, value is the figure
                    // to be split into Je and Se; otherwise Je is simply the rounded value.
                    if (this.CheckAmountFlag && SpecialType != InvoiceCategory.HYSY)
                    {
                        if (spxx.SLv.Length > 0)
                        {
                            if (SpecialType != InvoiceCategory.JZ_50_15 && SpecialType != InvoiceCategory.CEZS)
                            {
                                // Je is value divided by the sum of SLv and OutputCode.Invoice_1;
                                // JZ_50_15 and CEZS invoices use getOriJe instead.
                                spxx.Je = FieldFormatter.Text2.DivideAmount(value, FieldFormatter.Text2.Add(spxx.SLv, OutputCode.Invoice_1), ConfigConstants.RoundingMode);
                            }
                            else
                            {
                                spxx.Je = FieldFormatter.Text2.getOriJe(SpecialType, value, ConfigConstants.RoundingMode, null, spxx);
                            }
                        }
                        else
                        {
                            // With no rate, Je is value minus the existing Se, or minus
                            // Invoice_ZeroText when Se is empty, rounded to two places.
                            spxx.Je = FieldFormatter.Text2.DoConvertToTwoDecimalPlace(FieldFormatter.Text2.Subtract(value, spxx.Se.Length > 0 ? spxx.Se : OutputCode.Invoice_ZeroText, 0), ConfigConstants.RoundingMode);
                        }
                    }
                    else
                    {
                        spxx.Je = FieldFormatter.Text2.DoConvertToTwoDecimalPlace(value, ConfigConstants.RoundingMode);
                    }

                    //计算金额对应的税额
                    if (spxx.GetCategory() == InvoiceCategory.HYSY)
                        spxx.Se = FieldFormatter.Text2.DivideAmount(FieldFormatter.Text2.Multiply(spxx.Je, spxx.SLv), FieldFormatter.Text2.Subtract(OutputCode.Invoice_1, spxx.SLv, 0), ConfigConstants.RoundingMode);
                    else
                    {
                        // Items whose own category is HYSY got Se from Je times SLv over Invoice_1
                        // minus SLv; for the rest under CheckAmountFlag, Se is what remains of
                        // value after Je, so the two together split the entered figure.
                        if (this.CheckAmountFlag)
                        {
                            spxx.Se = FieldFormatter.Text2.Subtract(value, spxx.Je, 0);
                        }
                        else
                        {
                            if (spxx.GetCategory() != InvoiceCategory.JZ_50_15 && spxx.GetCategory() != InvoiceCategory.CEZS)
                            {
                                // If SLv is empty Se is not recomputed and keeps its previous
                                // value.
                                if (spxx.SLv.Length > 0)
                                {
                                    spxx.Se = FieldFormatter.Text2.getDisSe(spxx.Je, spxx.SLv, ConfigConstants.RoundingMode);
                                }
                            }
                            else
                            {
                                // JZ_50_15 and CEZS items take Se from getSE, which also receives
                                // the whole line.
                                spxx.Se = FieldFormatter.Text2.getSE(spxx.GetCategory(), spxx.Je, ConfigConstants.RoundingMode, spxx);
                            }
                        }
                    }
                }

                //金额、税额长度未超出规定长度时
                if (!(spxx.Je.Length > ConfigConstants.MaxHistoryDays || spxx.Se.Length > ConfigConstants.MaxPrintCopies
                    || (ConfigConstants.NoSelectionIndex > 0 ? spxx.GetTotalAmount().Length > ConfigConstants.NoSelectionIndex + (spxx.GetTotalAmount().StartsWith(OutputCode.Invoice_TipDigit) ? 1 : 0) : false)))
                {
                    // Reached when Je fits in MaxHistoryDays characters, Se in MaxPrintCopies,
                    // and, when NoSelectionIndex is positive, the line total in NoSelectionIndex
                    // characters plus one more if it starts with Invoice_TipDigit. With
                    // AppendBlankRate a filled price is kept and quantity rederived; without it
                    // quantity has priority, so when both are filled this flag decides which one
                    // moves.
                    if (AppendBlankRate)
                    {
                        if (spxx.Dj.Length > 0)
                        {
                            if (spxx.GetCategory() == InvoiceCategory.HYSY)
                            {
                                spxx.SL = FieldFormatter.Text2.Divide(spxx.GetTotalAmount(), spxx.GetTaxInclusivePrice(), ConfigConstants.ImportBatchSize);
                            }
                            else
                            {
                                // Outside HYSY, quantity is Je plus Se, or Je alone when the line
                                // is not tax-included, divided by Dj, then passed through
                                // convertNum.
                                spxx.SL = FieldFormatter.Text2.convertNum(FieldFormatter.Text2.Divide(
                                    spxx.GetTaxIncluded() ? FieldFormatter.Text2.Add(spxx.Je, spxx.Se) : spxx.Je, spxx.Dj, ConfigConstants.ImportBatchSize),
                                    ConfigConstants.PreviewRowCount, false, -1, true);
                            }
                            // A second convertNum pass with DecimalScale; a null result restores
                            // the snapshot and returns 2023.
                            string strTemp = FieldFormatter.Text2.convertNum(spxx.SL, ConfigConstants.PreviewRowCount, false, ConfigConstants.DecimalScale, false);
                            if (strTemp == null)
                            {
                                if (spxx != null)
                                {
                                    spxx.Je = strOldJe;
                                    spxx.Se = strOldSe;
                                    spxx.Dj = strOldDj;
                                    spxx.SetTaxIncluded(blnOldHsbz);
                                    spxx.SL = strOldSL;
                                }
                                Code = "2023";
                                Params = new string[1] { Convert.ToString(index + 1) };
                                return false;
                            }
                            spxx.SL = strTemp;
                        }
                        else
                        {
                            // With no price, a filled quantity makes the price the value to
                            // rederive.
                            if (spxx.SL.Length > 0)
                            {
                                if (spxx.GetCategory() == InvoiceCategory.HYSY)
                                {
                                    spxx.Dj = FieldFormatter.Text2.Divide(spxx.GetTotalAmount(), spxx.SL, ConfigConstants.MaxSearchResults);
                                }
                                else
                                {
                                    // The flag is set to CheckAmountFlag because Dj divides the
                                    // rounded value, which equals Je plus Se in that mode and Je
                                    // alone otherwise.
                                    spxx.SetTaxIncluded(this.CheckAmountFlag);
                                    spxx.Dj = FieldFormatter.Text2.Divide(value, spxx.SL, ConfigConstants.MaxSearchResults);
                                }
                                // convertNum with MaxExportRows and DecimalScale must return
                                // non-null, otherwise the line is restored and 2009 returned.
                                string strTemp = FieldFormatter.Text2.convertNum(spxx.Dj, ConfigConstants.MaxExportRows, false, ConfigConstants.DecimalScale, true);
                                if (strTemp == null)
                                {
                                    if (spxx != null)
                                    {
                                        spxx.Je = strOldJe;
                                        spxx.Se = strOldSe;
                                        spxx.Dj = strOldDj;
                                        spxx.SetTaxIncluded(blnOldHsbz);
                                        spxx.SL = strOldSL;
                                    }
                                    Code = "2009";
                                    Params = new string[1] { Convert.ToString(index + 1) };
                                    return false;
                                }
                                spxx.Dj = strTemp;
                            }
                        }
                    }
                    else
                    {
                        // Without AppendBlankRate a filled quantity always rederives the price,
                        // even when a price is also filled.
                        if (spxx.SL.Length > 0)
                        {
                            if (spxx.GetCategory() == InvoiceCategory.HYSY)
                            {
                                spxx.Dj = FieldFormatter.Text2.Divide(spxx.GetTotalAmount(), spxx.SL, ConfigConstants.MaxSearchResults);
                            }
                            else
                            {
                                // As in the AppendBlankRate branch, the flag records whether Dj
                                // was computed from Je plus Se or from Je alone.
                                spxx.SetTaxIncluded(this.CheckAmountFlag);
                                spxx.Dj = FieldFormatter.Text2.Divide(value, spxx.SL, ConfigConstants.MaxSearchResults);
                            }
                            string strTemp = FieldFormatter.Text2.convertNum(spxx.Dj, ConfigConstants.MaxExportRows, false,
                                ConfigConstants.DecimalScale, true);
                            if (strTemp == null)
                            {
                                if (spxx != null)
                                {
                                    spxx.Je = strOldJe;
                                    spxx.Se = strOldSe;
                                    spxx.Dj = strOldDj;
                                    spxx.SetTaxIncluded(blnOldHsbz);
                                    spxx.SL = strOldSL;
                                }
                                Code = "2009";
                                Params = new string[1] { Convert.ToString(index + 1) };
                                return false;
                            }
                            spxx.Dj = strTemp;
                        }
                        else
                        {
                            // A filled price rederives quantity only when quantity is empty; with
                            // neither filled the line keeps just amount and tax.
                            if (spxx.Dj.Length > 0)
                            {
                                if (spxx.GetCategory() == InvoiceCategory.HYSY)
                                {
                                    spxx.SL = FieldFormatter.Text2.Divide(spxx.GetTotalAmount(), spxx.Dj, ConfigConstants.ImportBatchSize);
                                }
                                else
                                {
                                    spxx.SL = FieldFormatter.Text2.convertNum(FieldFormatter.Text2.Divide(
                                        spxx.GetTaxIncluded() ? FieldFormatter.Text2.Add(spxx.Je, spxx.Se) : spxx.Je, spxx.Dj, ConfigConstants.ImportBatchSize),
                                        ConfigConstants.PreviewRowCount, false, -1, true);
                                }
                                string strTemp = FieldFormatter.Text2.convertNum(spxx.SL, ConfigConstants.PreviewRowCount, false,
                                    ConfigConstants.DecimalScale, false);
                                if (strTemp == null)
                                {
                                    if (spxx != null)
                                    {
                                        spxx.Je = strOldJe;
                                        spxx.Se = strOldSe;
                                        spxx.Dj = strOldDj;
                                        spxx.SetTaxIncluded(blnOldHsbz);
                                        spxx.SL = strOldSL;
                                    }
                                    Code = "2023";
                                    Params = new string[1] { Convert.ToString(index + 1) };
                                    return false;
                                }
                                spxx.SL = strTemp;
                            }
                        }
                    }
                    // Both cached members are cleared on each successful change, as in the
                    // empty-amount path.
                    Code = OutputCode.Invoice_0001;
                    this.pendingTaxCode = null;
                    this.CachedMessage = null;
                    return true;
                }
                else
                {
                    if (spxx != null)
                    {
                        spxx.Je = strOldJe;
                        spxx.Se = strOldSe;
                        spxx.Dj = strOldDj;
                        spxx.SetTaxIncluded(blnOldHsbz);
                        spxx.SL = strOldSL;
                    }
                    // An overlong amount, tax or total rolls the line back and reports 2025.
                    Code = "2025";
                    Params = new string[1] { Convert.ToString(index + 1) };
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception from the helpers, or from a null value, restores the snapshot and
                // reports 2031, the same code as a non-numeric amount.
                if (spxx != null)
                {
                    spxx.Je = strOldJe;
                    spxx.Se = strOldSe;
                    spxx.Dj = strOldDj;
                    spxx.SetTaxIncluded(blnOldHsbz);
                    spxx.SL = strOldSL;
                }

                Code = "2031";
                Params = new string[1] { Convert.ToString(index + 1) };
                return false;
            }
        }

        //设置计量单位，返回错误表示出错，并且定位到出错行
        public bool TrySetUnit(int index, string value)
        {
            //数据索引是否超出范围
            if (index > Items.Count - 1)
            {
                // Here the failing row is included in Params, unlike the same code in SetJe.
                Code = "1001";
                Params = new string[1] { Convert.ToString(index + 1) };
                return false;
            }

            // Nothing in this method is wrapped in try/catch, so a null value throws from Equals
            // below and reaches the caller.
            InvoiceItem spxx = Items[index];
            // Discount lines take no unit, checked in the same order and with the same codes as in
            // SetJe.
            if (spxx.GetLineNature() == LineNature.SPXX_ZK)
            {
                Code = "2028";
                Params = new string[1] { Convert.ToString(index + 1) };
                return false;
            }
            if (spxx.GetLineNature() == LineNature.ZKXX)
            {
                Code = "2029";
                Params = new string[1] { Convert.ToString(index + 1) };
                return false;
            }
            // For SNY, SNY_DDZG, RLY and RLY_DDZG invoices the only unit accepted is BlankText;
            // every other category skips this test.
            if (!(value.Equals(ConfigConstants.BlankText) || (SpecialType != InvoiceCategory.SNY
                && SpecialType != InvoiceCategory.SNY_DDZG && SpecialType != InvoiceCategory.RLY
                && SpecialType != InvoiceCategory.RLY_DDZG)))
            {
                Code = "2033";
                Params = new string[1] { Convert.ToString(index + 1) };
                return false;
            }
            // CPY invoices limit the unit to entries of DefaultReplacements, with the allowed set
            // depending on invoice type and AppendBlankRate.
            if (SpecialType == InvoiceCategory.CPY)
            {
                if (InvoiceType == InvoiceType2.JSFP)
                {
                    // On JSFP only entry 1 is accepted while AppendBlankRate is off; with it on,
                    // any unit passes.
                    if (false == value.Equals(ConfigConstants.DefaultReplacements[1]) && false == this.AppendBlankRate)
                    {
                        Code = "2030";
                        Params = new string[1] { Convert.ToString(index + 1) };
                        return false;
                    }
                }
                else
                {
                    // On other invoice types entries 0 and 1 are accepted, and entry 2 as well
                    // when AppendBlankRate is on.
                    if (!((this.AppendBlankRate && (value.Equals(ConfigConstants.DefaultReplacements[0])
                        || value.Equals(ConfigConstants.DefaultReplacements[1])
                        || value.Equals(ConfigConstants.DefaultReplacements[2])))
                        || (!this.AppendBlankRate && (value.Equals(ConfigConstants.DefaultReplacements[0])
                        || value.Equals(ConfigConstants.DefaultReplacements[1])))))
                    {
                        Code = "2030";
                        Params = new string[1] { Convert.ToString(index + 1) };
                        return false;
                    }
                }
            }

            // Code is set before the unit is stored; unlike SetJe, pendingTaxCode and
            // CachedMessage are left untouched.
            Code = OutputCode.Invoice_0001;
            spxx.JLdw = value;
            return true;
        }
    }
}
