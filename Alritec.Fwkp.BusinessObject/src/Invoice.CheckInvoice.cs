/*
 * Validates an invoice before it is issued, and compares a stored invoice record with what the tax
 * card reports for it. CheckInvoice runs a fixed sequence of checks on rates, items and header
 * fields; at the first failure it sets Code, and sometimes Params, and returns false. CheckSpxx
 * checks one item and copies that item's error code and parameters into this invoice, with a
 * 1-based row number in front. CompareFP reads the invoice back from the tax card and returns 0 on
 * a match or on a training card, 1 for card code 220, -2 for other read errors, and -1 at the
 * first differing field.
 */
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.Text;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class Invoice
    {
        public bool CheckInvoice()
        {
            // The rate-consistency block runs only when AppendBlankRate is set. It is skipped
            // entirely when DiscountFlag equals the literal on the next line.
            if (AppendBlankRate)
            {
                // Starts as passing; the branches below may clear it, and later overrides may set
                // it back.
                bool blnCheckOk = true;
                if (DiscountFlag != "报废冲销")
                {
                    if (invoiceType == InvoiceType2.JDCFP)
                    {
                        if (taxRateText != "0.00" &&
                            taxRateText != "0.0")
                        {
                            // By De Morgan this fails when ChargeMode is "0.0" and the header rate
                            // is not a taxable item name, or when ChargeMode is "0.00" and it is.
                            // A rate written as "0.00" or "0.0" bypasses the test.
                            if (!((ChargeMode != "0.0" || IsTaxableItemName(taxRateText)) &&
                                (ChargeMode != "0.00" || !IsTaxableItemName(taxRateText))))
                            {
                                this.Code = "20013";

                                return false;
                            }
                        }
                    }
                    else
                    {
                        if (ChargeMode == "0.0" && SpecialType == InvoiceCategory.HYSY)
                        {
                            this.Code = "20013";

                            return false;
                        }

                        // blnAllSlNullorZero stays true only if every item rate is "0.00" or
                        // "0.0". blnHasSlNullorZero ANDs IsTaxableItemName over the non-zero
                        // rates.
                        bool blnHasSlNullorZero = true, blnAllSlNullorZero = true;
                        List<Dictionary<InvoiceItemField, string>> spxxs = GetSpxxs();
                        for (int i = 0; i < spxxs.Count; i++)
                        {
                            if (spxxs[i][InvoiceItemField.SLV] != "0.00" &&
                                spxxs[i][InvoiceItemField.SLV] != "0.0")
                            {
                                blnAllSlNullorZero = false;
                                blnHasSlNullorZero = blnHasSlNullorZero && IsTaxableItemName(spxxs[i][InvoiceItemField.SLV]);
                                // Stops at the first non-zero rate that is not a taxable item
                                // name, so the flags then reflect that item. Example: rates "0.00"
                                // and "0.13", with IsTaxableItemName("0.13") false, leave both
                                // flags false, so ChargeMode "0.0" fails.
                                if (!blnHasSlNullorZero)
                                {
                                    break;
                                }
                            }
                        }
                        if (ChargeMode == "0.0" && !blnHasSlNullorZero)
                        {
                            blnCheckOk = false;
                        }
                        else if (ChargeMode == "0.00" && blnHasSlNullorZero && !blnAllSlNullorZero)
                        {
                            blnCheckOk = false;
                        }

                        // These two overrides come after the checks above, so they win. A single
                        // item with an empty rate, or ChargeMode "0.00" together with HYSY, always
                        // passes this block.
                        if (spxxs.Count == 1 && spxxs[0][InvoiceItemField.SLV] == "")
                        {
                            blnCheckOk = true;
                        }

                        if (ChargeMode == "0.00" && SpecialType == InvoiceCategory.HYSY)
                        {
                            blnCheckOk = true;
                        }
                    }
                }
                if (!blnCheckOk)
                {
                    this.Code = "20013";

                    return false;
                }
            }

            // For ESC only the header validation runs; none of the item or field checks below
            // apply.
            if (invoiceType == InvoiceType2.ESC)
            {
                return ValidateInvoiceHeader();
            }

            if (invoiceType == InvoiceType2.JDCFP && Items.Count == 0)
            {
                bool isxgm = TaxCardFactory.CreateTaxCard().QYLX.ISXGM;
                string quotaString = "";
                // The quota text is whatever follows the first occurrence of the marker in
                // RawTaxCardData. If the marker is absent, the array has one element and the quota
                // stays empty.
                string[] quotaArray = RawTaxCardData.Split(new string[] { "税率为4%、" }, StringSplitOptions.None);
                if (quotaArray.Length > 1)
                    quotaString = quotaArray[1];
                // With no items, the header rate is validated once, with index -1 and KeyCode in
                // the slot that item rows fill with Flbm.
                if (!ValidateItem(taxRateText, -1, isxgm, true, KeyCode, quotaString))
                    return false;
            }
            else
            {
                bool isxgm = TaxCardFactory.CreateTaxCard().QYLX.ISXGM;
                for (int i = 0; i < Items.Count; i++) // 校验Spxxs信息
                {
                    InvoiceItem spxx = Items[i];
                    // Items with either of these two line natures are not validated here.
                    if (!(spxx.GetLineNature() == LineNature.XHQDZK || spxx.GetLineNature() == LineNature.XJXHQD))
                    {
                        // Passes the item's own rate, position, classification code and Lslvbs;
                        // the first failing item ends the whole check.
                        if (!ValidateItem(Items[i].SLv, i, isxgm, true, Items[i].Flbm, Items[i].Lslvbs))
                            return false;
                    }
                }
            }

            if (!ValidateItems(1, 1, false))
            {
                return false;
            }

            // Fails only when SkipDetailCheck is off, the type is ZZSFP and ExtraInfo is empty.
            if (!(SkipDetailCheck || invoiceType != InvoiceType2.ZZSFP || ExtraInfo.Length != 0))
            {
                this.Code = "20030";
                return false;
            }
            else if (AppendBlankRate && !String.IsNullOrEmpty(OriginalFpdm) && !String.IsNullOrEmpty(OriginalFphm)
                  && String.Equals(OriginalFpdm, BlueFpdm) && String.Equals(OriginalFphm.PadLeft(8, '0'), CurrentFphm.PadLeft(8, '0')))
            {
                this.Code = "20031";
                return false;
            }
            else if (invoiceType == InvoiceType2.ZZSFP || invoiceType == InvoiceType2.PTFP || invoiceType == InvoiceType2.DZFP || invoiceType == InvoiceType2.JSFP)
            {
                if (this.BuyerName.Length == 0)
                {
                    this.Code = "20032";
                    return false;
                }
                else if (SpecialType != InvoiceCategory.NCP_SG && CargoListNo.Length == 0)
                {
                    this.Code = "20033";
                    return false;
                }
                else if (CommodityCode.Length == 0)
                {
                    this.Code = "20034";
                    return false;
                }
                else if (!this.SkipXtTypeCheck && (this.SpecialType == InvoiceCategory.XT_CCP || this.SpecialType == InvoiceCategory.XT_YCL || SpecialType == InvoiceCategory.XT_JSJHJ || SpecialType == InvoiceCategory.XT_CPJGF))
                {
                    this.Code = "20035";
                    return false;
                }
            }
            if (invoiceType == InvoiceType2.JDCFP && !SkipDetailCheck)
            {
                StringBuilder strMsg = new StringBuilder();
                string ah = string.Empty;
                // Unlike the chain above, every empty field adds its code here, so one failure can
                // report several missing fields at once through Params.
                strMsg.Append((this.BuyerName.Length == 0 ? "20036" : ""))
                      .Append((this.SellerName.Length == 0 ? "20037" : ""))
                      .Append((this.SellerAddressPhone2.Length == 0 ? "20038" : ""))
                      .Append((this.SellerBankAccount.Length == 0 ? "20039" : ""))
                      .Append((this.origin.Length == 0 ? "20040" : ""))
                      .Append((this.Remark3.Length == 0 ? "20041" : ""));
                if (strMsg.Length > 0)
                {
                    this.Params = new string[1] { strMsg.ToString().Substring(0, strMsg.Length - 1) };
                    this.Code = "20042";
                    return false;
                }
                ah = GetHjJeNotHs();

                // Fails only when AppendBlankRate is off, KeyCode is "0.0" and the pre-tax total
                // from GetHjJeNotHs is not greater than zero.
                if (!(AppendBlankRate || KeyCode != "0.0" || FieldFormatter.Text2.IsGreater(ah, "0.0", true)))
                {
                    this.Code = "20043";
                    return false;
                }
            }
            if (invoiceType == InvoiceType2.HYFP && !SkipDetailCheck)
            {
                StringBuilder strMsg = new StringBuilder();
                // Same pattern as the block above, applied to the HYFP fields, and it also reports
                // code 20042.
                strMsg.Append(BuyerName.Length == 0 ? "20044" : "")
                      .Append(ReviewerName2.Length == 0 ? "20045" : "")
                      .Append(Cashier.Length == 0 ? "20046" : "")
                      .Append(ExtraInfo.Length == 0 ? "20047" : "")
                      .Append(Drawer2.Length == 0 ? "20048" : "")
                      .Append(PayeeName.Length == 0 ? "20049" : "");

                if (strMsg.Length > 0)
                {
                    this.Params = new string[1] { strMsg.ToString().Substring(0, strMsg.Length - 1) };
                    this.Code = "20042";
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// index is 0-based and is not range-checked here. An empty item list counts as a pass and
        /// still sets code 20050.
        /// </summary>
        public bool CheckSpxx(int index)
        {
            if (this.Items.Count == 0)
            {
                this.Code = "20050";
                this.Params = null;
                return true;
            }
            else if (!Items[index].Check(this.CheckAmountFlag))
            {
                this.Code = Items[index].GetErrorCode();
                // Params becomes the row number followed by the item's own error parameters. For
                // example, item index 2 with parameters {"a"} gives {"3","a"}.
                this.Params = new string[Items[index].ErrorParams.Length + 1];
                Params[0] = Convert.ToString(index + 1);
                Array.ConstrainedCopy(Items[index].ErrorParams, 0, this.Params, 1, Items[index].ErrorParams.Length);
                return false;
            }
            this.Code = "20050";
            this.Params = null;
            return true;

        }

        public int CompareFP(InvoiceRecord invoice)
        {
            TaxCard tc = TaxCardFactory.CreateTaxCard();
            // Training cards skip the comparison and report a match.
            if (tc.IsTrain)
            {
                return 0;
            }
            InvDetail detail = tc.QueryInvInfo(invoice.fpdm, ToolUtil.ObjectToInt(invoice.fphm)
                                                            , invoice.dzsyh, invoice.kpsxh
                                                            , ToolUtil.ObjectToDateTime(invoice.kprq));
            if (tc.RetCode != 0)
            {
                // Code 220 is treated as "not yet issued" and returns 1; any other nonzero code
                // shows the card's error and returns -2.
                if (220 == tc.RetCode)
                {
                    Logger.Debug("有未开票信息,发票未开具!");
                    return 1;
                }
                else
                {
                    Logger.Debug("读税盘中发票信息出错，errcode=" + tc.RetCode.ToString());
                    MessageManager.ShowMsgBox(tc.ErrCode);
                    return -2;
                }
            }
            InvoiceRecord nFPXX = new InvoiceRecord();
            // Linux cards return the record as Base64 in OldInvNo, which is decoded and
            // deserialized. Other cards rebuild the record from the detail through RepairInv.
            if ("Linux" == tc.SoftVersion)
            {
                byte[] bytes = ToolUtil.FromBase64String(detail.OldInvNo);
                nFPXX = InvoiceRecord.DeSeriealize_Linux(bytes);
            }
            else
            {
                nFPXX.RepairInv(detail, -1);  // 读取税盘该发票信息;
            }
            if (!IsEncodingRoundTripValid(invoice.kprq, nFPXX.kprq, "开票人信息错误"))
            {
                return -1;

            }
            // Padding both values to at least 20 characters with '0' makes index 10 readable in
            // the checks below.
            invoice.yysbz = invoice.yysbz.PadRight(20, '0');
            nFPXX.yysbz = nFPXX.yysbz.PadRight(20, '0');
            // A blank buyer id on the stored record is padded with '0' to the card value's length
            // before comparing, so a 15-character card value is compared with fifteen zeros.
            if (string.IsNullOrWhiteSpace(invoice.gfsh))
            {
                if (!IsEncodingRoundTripValid((invoice.gfsh ?? string.Empty).PadRight(nFPXX.gfsh.Length, '0'), nFPXX.gfsh, "购方识别号信息错误"))
                {
                    return -1;
                }
            }
            else
            {
                if (!IsEncodingRoundTripValid(invoice.gfsh, nFPXX.gfsh, "购方识别号信息错误"))
                {
                    return -1;
                }
            }

            if (!IsEncodingRoundTripValid(invoice.xfsh, nFPXX.xfsh, "销方识别号信息错误"))
            {
                return -1;
            }
            // Amount and tax are compared as doubles with a 0.01 tolerance, so 100.00 against
            // 100.02 fails.
            if (Math.Abs(ToolUtil.ObjectToDouble(invoice.je) - ToolUtil.ObjectToDouble(nFPXX.je)) > 0.01d)
            {
                Logger.Debug("金额信息错误");
                return -1;
            }
            else if (Math.Abs(ToolUtil.ObjectToDouble(invoice.se) - ToolUtil.ObjectToDouble(nFPXX.se)) > 0.01d)
            {
                Logger.Debug("税额信息错误");
                return -1;
            }
            else if (invoice.zfbz != nFPXX.zfbz)
            {
                Logger.Debug("作废标志错误!");
                return -1;
            }
            else if (nFPXX.yysbz.Length > 10)
            {
                if (invoice.yysbz[10] != nFPXX.yysbz[10])
                {
                    Logger.Debug("税控机税控设备号错误");
                    return -1;
                }
                else if (((nFPXX.yysbz[10] == '1') || (nFPXX.yysbz[10] == '2'))
                        && invoice.Mxxx != null && nFPXX.Mxxx != null)
                {
                    if (invoice.Mxxx.Count != nFPXX.Mxxx.Count)
                    {
                        Logger.Debug("商品明细条数错误");
                        return -1;
                    }
                    else
                    {
                        int i = 0;
                        for (; i < nFPXX.Mxxx.Count; i++)
                        {
                            if (!IsEncodingRoundTripValid(invoice.Mxxx[i][InvoiceItemField.JLDW], nFPXX.Mxxx[i][InvoiceItemField.JLDW], "商品信息中的商品单位错误"))
                            {
                                return -1;
                            }
                            else if (Math.Abs(ToolUtil.ObjectToDouble(invoice.Mxxx[i][InvoiceItemField.SL]) - ToolUtil.ObjectToDouble(nFPXX.Mxxx[i][InvoiceItemField.SL])) > 0.01d)
                            {
                                Logger.Debug("商品信息中的数量错误");
                                return -1;
                            }
                            else if (!IsEncodingRoundTripValid(invoice.Mxxx[i][InvoiceItemField.FLBM], nFPXX.Mxxx[i][InvoiceItemField.FLBM], "商品信息中的分类编码错误"))
                            {
                                return -1;
                            }
                        }
                    }
                }
            }

            return 0;
        }
    }
}
