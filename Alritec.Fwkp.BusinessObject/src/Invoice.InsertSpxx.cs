/*
 * Validates one InvoiceItem against the invoice's current state, normalises its numeric text
 * fields in place, and then inserts it at a requested position or appends it. It returns the
 * resulting position, or -1 after setting Code and usually Params. The string-based overloads
 * build an InvoiceItem and hand it to the main method. Items, taxRateText, pendingTaxCode and
 * CachedMessage are shared across calls: the first item sets taxRateText, later items are compared
 * against it, and each successful insert clears pendingTaxCode and CachedMessage.
 * ValidateInvoiceHeader checks required header fields in groups, then checks pendingTaxCode after
 * calling GetHjJe and, in AppendBlankRate mode, a value read from escRemark.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alritec.Framework.Plugin.Core;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class Invoice
    {
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. spxx is changed in place as
        /// they run: SLv is rounded, zero Dj or SL are blanked, Je and Se are reformatted and Kce
        /// may be filled. These changes stay even when a later check returns -1.
        /// </summary>
        public int InsertSpxx(int index, InvoiceItem spxx)
        {
            // A false result returns -1, and this method sets no Code of its own on this path.
            if (!ValidateLargeInvoiceDetail(ResourceStrings.StringLookup.GetString(480)))
            {
                return -1;
            }
            // The item's category must equal the invoice's SpecialType, so one invoice cannot mix
            // categories.
            if (spxx.GetZyfplx() != this.SpecialType)
            {
                Code = ResourceStrings.StringLookup.GetString(9156);
                return -1;
            }
            if (this.invoiceType == InvoiceType2.JDCFP)
            {
                Code = ResourceStrings.StringLookup.GetString(9168);
                return -1;
            }
            // The condition reduces to "Je is non-empty and equal to ZeroValue", so a zero amount
            // is rejected while an empty Je passes. Params holds a 1-based row number: appending
            // (index < 0) to 3 existing items reports row 4.
            if (!(string.IsNullOrEmpty(spxx.Je) || !FieldFormatter.Text2.IsEqual(spxx.Je, AppConfiguration.ConfigConstants.ZeroValue)))
            {
                Code = ResourceStrings.StringLookup.GetString(9180);
                Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                return -1;
            }
            decimal dTmp;
            // A non-empty SLv must parse as a decimal. The parsed value is discarded, and only the
            // rounding below is kept.
            if (spxx.SLv.Length > 0)
            {
                if (!decimal.TryParse(spxx.SLv, out dTmp))
                {
                    Code = ResourceStrings.StringLookup.GetString(9192);
                    Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                    return -1;
                }
            }
            if (spxx.SLv.Length > 0)
            {
                spxx.SLv = FieldFormatter.Text2.TaxRateRound(spxx.SLv, AppConfiguration.ConfigConstants.TaxRateDigits);
            }

            // Zero Dj or SL become empty, so the checks below treat them as absent. Text that
            // fails to parse is left unchanged, and ToMaxAmountValue later rejects it.
            if (decimal.TryParse(spxx.Dj, out dTmp) && decimal.Equals(dTmp, 0))
            {
                spxx.Dj = string.Empty;
            }
            if (decimal.TryParse(spxx.SL, out dTmp) && decimal.Equals(dTmp, 0))
            {
                spxx.SL = string.Empty;
            }

            // When SLv is empty, neither Dj nor SL may be given. Because zeros were blanked just
            // above, a Dj of "0" still passes here.
            if (string.IsNullOrEmpty(spxx.SLv) && !string.IsNullOrEmpty(spxx.Dj))
            {
                Code = ResourceStrings.StringLookup.GetString(9204);
                Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                return -1;//税率为空，单价不为空
            }
            if (string.IsNullOrEmpty(spxx.SLv) && !string.IsNullOrEmpty(spxx.SL))
            {
                Code = ResourceStrings.StringLookup.GetString(9216);
                Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                return -1;//税率为空，数量不为空
            }
            spxx.SetGenerateQD(AppendBlankRate);
            // Sign rules for a non-empty Je. With AppendBlankRate, a non-HYFP invoice needs
            // CompareAmount(Je, zero, false), while an HYFP invoice needs the true form. Without
            // AppendBlankRate, ZKXX and XHQDZK lines are exempt and all others need the true form.
            if (!(spxx.Je == null || spxx.Je.Length <= 0))
            {
                if (AppendBlankRate)
                {
                    if (!(invoiceType == InvoiceType2.HYFP || FieldFormatter.Text2.CompareAmount(spxx.Je, AppConfiguration.ConfigConstants.ZeroValue, false)))
                    {
                        Code = ResourceStrings.StringLookup.GetString(9228);
                        Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                        return -1;
                    }
                    if (!(invoiceType != InvoiceType2.HYFP || FieldFormatter.Text2.CompareAmount(spxx.Je, AppConfiguration.ConfigConstants.ZeroValue, true)))
                    {
                        Code = ResourceStrings.StringLookup.GetString(9240);
                        Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                        return -1;
                    }
                }
                else if (!(spxx.GetLineNature() == LineNature.ZKXX || spxx.GetLineNature() == LineNature.XHQDZK || FieldFormatter.Text2.CompareAmount(spxx.Je, AppConfiguration.ConfigConstants.ZeroValue, true)))
                {
                    Code = ResourceStrings.StringLookup.GetString(9252);
                    Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                    return -1;
                }
            }
            if (!string.IsNullOrEmpty(spxx.SL))
            {
                // ToMaxAmountValue returns null when SL does not fit QuantityMaxLength and
                // ValueDecimals. Otherwise the result is rounded to QuantityDecimals away from
                // zero, so with 2 decimals 1.005 becomes 1.01, not 1.00.
                string sTmp = FieldFormatter.Text2.ToMaxAmountValue(spxx.SL, AppConfiguration.ConfigConstants.QuantityMaxLength, false, AppConfiguration.ConfigConstants.ValueDecimals, false);
                if (sTmp == null)
                {
                    Code = ResourceStrings.StringLookup.GetString(9264);
                    Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                    return -1;//数量非法
                }
                spxx.SL = Decimal.Round(Decimal.Parse(sTmp), AppConfiguration.ConfigConstants.QuantityDecimals, MidpointRounding.AwayFromZero).ToString();
            }
            // Dj is handled the same way, using PriceMaxLength and PriceDecimals with the last
            // flag set to true.
            if (!string.IsNullOrEmpty(spxx.Dj))
            {
                string sTmpDj = FieldFormatter.Text2.ToMaxAmountValue(spxx.Dj, AppConfiguration.ConfigConstants.PriceMaxLength, false, AppConfiguration.ConfigConstants.ValueDecimals, true);
                if (sTmpDj == null)
                {
                    Code = ResourceStrings.StringLookup.GetString(9276);
                    Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                    return -1;//单价非法
                }
                spxx.Dj = Decimal.Round(Decimal.Parse(sTmpDj), AppConfiguration.ConfigConstants.PriceDecimals, MidpointRounding.AwayFromZero).ToString();
            }

            // Je is formatted before its length is checked, so the limits apply to the formatted
            // text. The integer-part limit allows one extra character when the integer part starts
            // with lookup string 5748.
            if (!string.IsNullOrEmpty(spxx.Je))
            {
                spxx.Je = FieldFormatter.Text2.FormatAmount(spxx.Je, AppConfiguration.ConfigConstants.AmountFormat);
                if (spxx.Je.Length > AppConfiguration.ConfigConstants.AmountMaxLength || (AppConfiguration.ConfigConstants.AmountIntegerDigits > 0 && spxx.GetIntegerPart().Length > AppConfiguration.ConfigConstants.AmountIntegerDigits + (spxx.GetIntegerPart().StartsWith(ResourceStrings.StringLookup.GetString(5748)) ? 1 : 0)))
                {
                    Code = ResourceStrings.StringLookup.GetString(7490);
                    Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                    return -1;//商品金额非法
                }
            }
            // Se has only a length check, TaxAmountMaxLength, applied after formatting.
            if (!string.IsNullOrEmpty(spxx.Se))
            {
                spxx.Se = FieldFormatter.Text2.FormatAmount(spxx.Se, AppConfiguration.ConfigConstants.AmountFormat);
                if (spxx.Se.Length > AppConfiguration.ConfigConstants.TaxAmountMaxLength)
                {
                    Code = ResourceStrings.StringLookup.GetString(9288);
                    Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                    return -1;//商品税额非法
                }
            }            

            // For CEZS invoices an empty Kce is filled in. ZKXX lines and zero-rate lines get
            // lookup string 480. Other lines get a computed value when Je, Se and SLv are all
            // present, and keep an empty Kce otherwise.
            if (SpecialType == InvoiceCategory.CEZS && string.IsNullOrEmpty(spxx.Kce))
            {
                if (spxx.GetLineNature() != LineNature.ZKXX)
                {
                    if (string.IsNullOrEmpty(spxx.Kce) && !string.IsNullOrEmpty(spxx.Je) && !string.IsNullOrEmpty(spxx.Se) && !string.IsNullOrEmpty(spxx.SLv))
                    {
                        if (FieldFormatter.Text2.IsEqual(spxx.SLv, AppConfiguration.ConfigConstants.ZeroValue))
                        {
                            spxx.Kce = ResourceStrings.StringLookup.GetString(480);
                        }
                        else
                        {
                            // Kce = (Je + Se) − ((lookup string 486 + SLv) / SLv) × Se, with the
                            // product formatted using AmountFormat. The zero-rate branch above
                            // keeps DivideAmount from dividing by a rate equal to ZeroValue.
                            spxx.Kce = FieldFormatter.Text2.SubAmount(FieldFormatter.Text2.AddAmount(spxx.Je, spxx.Se), FieldFormatter.Text2.MultiplyAmount(FieldFormatter.Text2.DivideAmount(FieldFormatter.Text2.AddAmount(ResourceStrings.StringLookup.GetString(486), spxx.SLv), spxx.SLv), spxx.Se, AppConfiguration.ConfigConstants.AmountFormat), 0);
                        }
                    }
                }
                else
                {
                    spxx.Kce = ResourceStrings.StringLookup.GetString(480);
                }
            }
            
            bool bNJGEnableDiscount = false;
            // A false result returns -1, and this method sets no Code of its own on this path.
            if (!CanAddSpxx(1, false))
            {
                return -1;
            }
            // The first item sets taxRateText. With AppendBlankRate, an XHXXTXD or PTFP invoice
            // and an empty SLv, that first item becomes an XJDYZSFPQD line: Dj and SL are cleared
            // and Spmc is replaced by BlankItemName.
            if (Items.Count == 0)
            {
                taxRateText = spxx.SLv;
                if (AppendBlankRate && ((invoiceType == InvoiceType2.XHXXTXD)
                                      || (invoiceType == InvoiceType2.PTFP))
                                      && string.Equals(spxx.SLv, string.Empty))
                {
                    spxx.SetLineNature(LineNature.XJDYZSFPQD);
                    spxx.Dj = string.Empty;
                    spxx.SL = string.Empty;
                    spxx.Spmc = AppConfiguration.ConfigConstants.BlankItemName;
                }
                // The value from the tax card's QYLX.ISXGM is used only in this first-item
                // ValidateItem call.
                bNJGEnableDiscount = TaxCardFactory.CreateTaxCard().QYLX.ISXGM;
                if (!ValidateItem(spxx.SLv, -1, bNJGEnableDiscount, false, "", ""))
                {
                    return -1;
                }
            }
            else
            {
                // A later item with a different SLv is refused unless IsFixedBatch is set and
                // SpecialType is not JZ_50_15. Even then, CEZS invoices are refused, while other
                // categories clear taxRateText instead. Once taxRateText is cleared, each later
                // item with a non-empty SLv differs again and takes this same path.
                if (!taxRateText.Equals(spxx.SLv) || !FieldFormatter.Text2.IsEqual(taxRateText, spxx.SLv))
                {
                    if (IsFixedBatch && SpecialType != InvoiceCategory.JZ_50_15)
                    {
                        if (SpecialType != InvoiceCategory.CEZS)
                        {
                            taxRateText = string.Empty;
                        }
                        else
                        {
                            Code = ResourceStrings.StringLookup.GetString(9300);
                            return -1;  //商品税率不一致
                        }
                    }
                    else
                    {
                        Code = ResourceStrings.StringLookup.GetString(9300);
                        return -1;//商品税率不一致
                    }
                }
            }

            // Every nature other than XJDYZSFPQD is overwritten with SPXX here. A ZKXX or XHQDZK
            // nature set by the caller therefore affects only the earlier checks.
            if (spxx.GetLineNature() != LineNature.XJDYZSFPQD)
            {
                spxx.SetLineNature(LineNature.SPXX);
            }
            // On failure, Params starts with the row number, followed by the item's own
            // ErrorParams. For example, two ErrorParams give a three-entry Params.
            if (!spxx.Check(CheckAmountFlag))
            {
                Code = spxx.GetErrorCode();
                Params = new string[spxx.ErrorParams.Length + 1];
                Params[0] = Convert.ToString((index >= 0 ? index : Items.Count) + 1);
                spxx.ErrorParams.CopyTo(Params, 1);
                return -1;
            }

            // For SNY, SNY_DDZG, RLY and RLY_DDZG, JLdw becomes DefaultUnit. The category suffix
            // is removed wherever it occurs in Spmc and appended once at the end, so a name
            // already ending in it is not doubled. CategorySuffixes needs a key for each of these
            // four categories.
            if ((spxx.GetLineNature() == LineNature.SPXX || spxx.GetLineNature() == LineNature.SPXX_ZK)
                && (SpecialType == InvoiceCategory.SNY
                        || SpecialType == InvoiceCategory.SNY_DDZG
                        || SpecialType == InvoiceCategory.RLY
                        || SpecialType == InvoiceCategory.RLY_DDZG))
            {
                spxx.JLdw = AppConfiguration.ConfigConstants.DefaultUnit;
                string sExtSpmc = spxx.Spmc.Replace(AppConfiguration.ConfigConstants.CategorySuffixes[SpecialType], "") + AppConfiguration.ConfigConstants.CategorySuffixes[SpecialType];
                spxx.Spmc = sExtSpmc;
                if (!string.Equals(spxx.Spmc, sExtSpmc))
                {
                    Code = ResourceStrings.StringLookup.GetString(9312);
                    Params = new string[] { Convert.ToString((index < 0 ? Items.Count : index) + 1) };
                    return -1;
                }
            }
            //判断是否有插入不合理
            if (index >= 0 && index < Items.Count) 
            {
                InvoiceItem sConnectSpxx = Items[index];
                if (index > 0
                    && ((sConnectSpxx.GetLineNature() == LineNature.SPXX_ZK && Items[index - 1].GetLineNature() == LineNature.SPXX_ZK)
                    || (sConnectSpxx.GetLineNature() == LineNature.ZKXX && Items[index - 1].GetLineNature() == LineNature.SPXX_ZK)))
                {
                    if (!(sConnectSpxx.GetLineNature() == LineNature.ZKXX))
                    {
                        Code = ResourceStrings.StringLookup.GetString(9336);
                    }
                    else
                    {
                        Code = ResourceStrings.StringLookup.GetString(9324);
                    }
                    return -1;
                }
                //以上判断修正通过，进行正是的插入
                Items.Insert(index, spxx);
                Code = ResourceStrings.StringLookup.GetString(2406);
                pendingTaxCode = null;  //商品明细改变
                CachedMessage = null;
                return index;
            }
            else
            {
                // Any index outside 0..Count-1, negative or past the end, appends. The return
                // value is then Items.Count - 1, not the requested index.
                Items.Add(spxx);
                Code = ResourceStrings.StringLookup.GetString(2406);
                pendingTaxCode = null;  //商品明细改变
                CachedMessage = null;
                return Items.Count - 1;
            }                
        }

        /// <summary>
        /// Builds an item with lookup string 4892 ahead of Spmc and Je, empty rate, price and
        /// quantity, and the invoice's CheckAmountFlag. It then delegates, so every check above
        /// applies.
        /// </summary>
        public int InsertSpxx(int index, String Spmc, String Je, InvoiceCategory Zyfplx)
        {
            InvoiceItem spxx = new InvoiceItem(ResourceStrings.StringLookup.GetString(4892), Spmc, Je, "", "", "", this.CheckAmountFlag, Zyfplx);
            int code = InsertSpxx(index, spxx);
            return code;
        }

        /// <summary>
        /// Unlike the previous overload, Spmc, Je and Kce fill the first three constructor
        /// positions.
        /// </summary>
        public int InsertSpxx(int index, String Spmc, String Je, String Kce, InvoiceCategory Zyfplx)
        {
            InvoiceItem spxx = new InvoiceItem(Spmc, Je, Kce, "", "", "", this.CheckAmountFlag, Zyfplx);
            int code = InsertSpxx(index, spxx);
            return code;
        }

        /// <summary>
        /// Passes every field, using the caller's Qd where the other overloads pass
        /// CheckAmountFlag.
        /// </summary>
        public int InsertSpxx(int index, String Spmc, String Je, String Kce, String SLv, String Dj, String Sl, Boolean Qd, InvoiceCategory Zyfplx)
        {
            InvoiceItem spxxinfo = new InvoiceItem(Spmc, Je, Kce, SLv, Dj, Sl, Qd, Zyfplx);
            int code = InsertSpxx(index, spxxinfo);
            return code;
        }

        /// <summary>
        /// Checks the header fields in four groups and reports only the first group found lacking.
        /// That group's lookup string becomes the single Params entry, with Code set to lookup
        /// string 9398.
        /// </summary>
        private bool ValidateInvoiceHeader()
        {
            {
                string sParamList = "";
                if (BuyerName.Length == 0 || SellerName3.Length == 0 || SellerTaxNumber.Length == 0 ||
                     SellerAddress.Length == 0 || SellerBankAccount3.Length == 0 || SellerPhone.Length == 0 ||
                     SellerBankName.Length == 0 || BuyerAddress.Length == 0)
                {
                    sParamList = ResourceStrings.StringLookup.GetString(9388);//非空
                }
                else if (BuyerTaxNumber.Length == 0 || BuyerBankName.Length == 0 || BuyerBankAccount2.Length == 0 || BuyerPhone.Length == 0 ||
                     Payee2.Length == 0 || Reviewer2.Length == 0)
                {
                    sParamList = ResourceStrings.StringLookup.GetString(9380);//非空
                }
                else if ((InvoiceTypeCode == ResourceStrings.StringLookup.GetString(486) || InvoiceTypeCode == ResourceStrings.StringLookup.GetString(438)) &&
                        (AgentName.Length == 0 || AgentAddress.Length == 0 || AgentTaxNumber.Length == 0))
                {
                    sParamList = ResourceStrings.StringLookup.GetString(9362);//非空
                }
                else if (InvoiceTypeCode == ResourceStrings.StringLookup.GetString(4578) && (OriginalInvoiceCode.Length == 0 || OriginalInvoiceNumber.Length == 0 || OriginalInvoiceDate.Length == 0))
                {
                    sParamList = ResourceStrings.StringLookup.GetString(9348);//非空
                }
                if (sParamList != "")
                {
                    Code = ResourceStrings.StringLookup.GetString(9398);
                    Params = new string[] { sParamList };
                    return false;
                }
                else
                {
                    // GetHjJe runs before pendingTaxCode is compared with lookup string 480, and a
                    // match fails the validation.
                    GetHjJe();
                    if (FieldFormatter.Text2.IsEqual(pendingTaxCode, ResourceStrings.StringLookup.GetString(480)))
                    {
                        Code = ResourceStrings.StringLookup.GetString(9410);
                        return false;
                    }
                    // In AppendBlankRate mode, NotesUtil.GetInfo(escRemark, 5, "") must equal
                    // InvoiceCode2 followed by CurrentFphm left-padded with '0' to 8 characters;
                    // for example, "123" becomes "00000123". An empty value and a mismatch report
                    // different codes but carry the same two Params.
                    if (AppendBlankRate)
                    {
                        string strMakenotesStamp;
                        strMakenotesStamp = NotesUtil.GetInfo(escRemark, 5, "");
                        if (strMakenotesStamp == "")
                        {
                            Code = ResourceStrings.StringLookup.GetString(8618);
                            Params = new string[] { InvoiceCode2, CurrentFphm.PadLeft(8, '0') };
                            return false;
                        }
                        else if (strMakenotesStamp != InvoiceCode2 + CurrentFphm.PadLeft(8, '0'))
                        {
                            Code = ResourceStrings.StringLookup.GetString(8598);
                            Params = new string[] { InvoiceCode2, CurrentFphm.PadLeft(8, '0') };
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
