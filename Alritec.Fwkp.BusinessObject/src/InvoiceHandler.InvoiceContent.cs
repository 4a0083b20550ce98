/*
 * Serializes one InvoiceRecord into a single delimited string of fields, choosing one of four
 * layouts by fp.fplx: the XXFP/PTFP/DZFP/JSFP family, HYFP, JDCFP or ESC. Each header field is
 * followed by the lookup-4850 string, and sub-values inside one field are joined with other lookup
 * strings so they do not add to the field count. Fixed-width detail rows follow the header, capped
 * by a byte budget. The taxCard supplies the control number, cipher and driver versions and a
 * period count that is also written back to fp.bsq. The finished text is checked by counting
 * lookup-4850 matches against a count fixed per layout before it is handed out through s.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using Alritec.Fwkp.BusinessObject;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.FTaxBase;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class InvoiceHandler
    {
        /// <summary>
        /// Returns a status string and, only on success, the built content in s. Success is the
        /// lookup-2406 string. Every validation failure, GetPeriodCount error or caught exception
        /// leaves s empty and returns another string instead: a lookup string, or retVal passed
        /// through unchanged from the tax card. isAutoSelect skips the period-count query and
        /// writes the lookup-486 string in its place, leaving fp.bsq untouched. The method mutates
        /// fp.bsq as a side effect whenever it does query the card.
        /// </summary>
        private string BuildInvoiceContent(InvoiceRecord fp, out string s, bool isAutoSelect = false)
        {
            // s is assigned up front so every early return, including the ones inside the
            // period-count blocks, hands back an empty string.
            s = string.Empty;
            string ret;
            try
            {
                if (fp == null)
                {
                    ret = ResourceStrings.StringLookup.Get(20926);
                }
                else if (fp.Mxxx == null && fp.fplx != InvoiceType2.JDCFP && fp.fplx != InvoiceType2.ESC)
                {
                    ret = ResourceStrings.StringLookup.Get(20938);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    // The four types in this test share the general layout in the else branch
                    // further down. Other types go through the HYFP, JDCFP or ESC branches. A type
                    // matching none of them appends nothing, and because the final count checks
                    // cover only these seven types, it reaches the success branch with an empty
                    // builder.
                    if (!(fp.fplx == InvoiceType2.XXFP || fp.fplx == InvoiceType2.PTFP || fp.fplx == InvoiceType2.DZFP || fp.fplx == InvoiceType2.JSFP))
                    {
                        if (fp.fplx == InvoiceType2.HYFP)
                        {
                            // The first field is the lookup-8266 string, which identifies this
                            // layout. JDCFP uses lookup-8272 and ESC uses lookup-8284 in the same
                            // position.
                            sb.Append(ResourceStrings.StringLookup.Get(8266)).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.spfnsrsbh).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.cyrnsrsbh).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.zgswjgdm).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.zgswjgmc).Append(ResourceStrings.StringLookup.Get(4850));
                            // fpdm and bmbbbh share one field joined by the lookup-4898 string,
                            // the same joiner that extended mode uses on the VAT-family flag.
                            string kpjms = fp.fpdm + ResourceStrings.StringLookup.Get(4898) + fp.bmbbbh;
                            sb.Append(kpjms).Append(ResourceStrings.StringLookup.Get(4850));
                            //发票号码
                            sb.Append(fp.fphm).Append(ResourceStrings.StringLookup.Get(4850));

                            string checkCode = string.Empty;
                            // The control number is read from the tax card for this record's kpjh;
                            // only the out value is used, and the call's return value is not
                            // checked.
                            taxCard.GetInvControlNum(out checkCode, fp.kpjh);
                            sb.Append(checkCode).Append(ResourceStrings.StringLookup.Get(4850));

                            // The issue date comes from the handler's nowTime field, not from
                            // the record. The lookup-5748 string is removed from it.
                            string strKprq = ToolUtil.FormatDateTime(nowTime).Replace(ResourceStrings.StringLookup.Get(5748), "");
                            sb.Append(strKprq).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.cyrmc).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.spfmc).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.shrmc).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.shrnsrsbh).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.fhrmc).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.fhrnsrsbh).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.qyd).Append(ResourceStrings.StringLookup.Get(4850));
                            //金额
                            sb.Append(fp.je).Append(ResourceStrings.StringLookup.Get(4850));
                            //税率
                            sb.Append(fp.sLv).Append(ResourceStrings.StringLookup.Get(4850));
                            //税额
                            sb.Append(fp.se).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.czch).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.ccdw).Append(ResourceStrings.StringLookup.Get(4850));
                            //收款人
                            sb.Append(fp.skr).Append(ResourceStrings.StringLookup.Get(4850));
                            //复核人
                            sb.Append(fp.fhr).Append(ResourceStrings.StringLookup.Get(4850));
                            //开票人
                            sb.Append(fp.kpr).Append(ResourceStrings.StringLookup.Get(4850));
                            //备注
                            sb.Append(fp.bz).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.yshwxx).Append(ResourceStrings.StringLookup.Get(4850));
                            // The card's cipher version is written as a field of its own here,
                            // after the record fields.
                            sb.Append(taxCard.CipherVersion).Append(ResourceStrings.StringLookup.Get(4850));
                            //周期剩余金额
                            string periodResidueAmounts = string.Empty;
                            // In auto-select mode the card is not queried; the lookup-486 string
                            // stands in for the period count, and fp.bsq keeps whatever value it
                            // already had.
                            if (isAutoSelect)
                            {
                                periodResidueAmounts = ResourceStrings.StringLookup.Get(486);
                            }
                            else
                            {
                                List<int> periodResidueAmountValues = null;
                                // 11 is the type argument passed for this layout, in contrast to
                                // 12 for JDCFP and (int)fp.fplx for the VAT family. A non-zero
                                // error code from retVal is returned as the method's result
                                // without change.
                                string retVal = taxCard.GetPeriodCount(11, out periodResidueAmountValues, fp.kpjh);
                                if (ToolUtil.GetReturnErrCode(retVal) != 0)
                                {
                                    logger.Error(ResourceStrings.StringLookup.Get(20950) + retVal);
                                    return retVal;
                                }
                                if (periodResidueAmountValues == null)
                                {
                                    logger.Error(ResourceStrings.StringLookup.Get(20998));
                                    return ResourceStrings.StringLookup.Get(21056);
                                }
                                // The value at index 1 is the one used below, so a list with fewer
                                // than two entries is rejected. Both this case and a null list
                                // return the same lookup-21056 result.
                                if (periodResidueAmountValues.Count < 2)
                                {
                                    logger.Error(ResourceStrings.StringLookup.Get(21068) + periodResidueAmountValues.Count);
                                    return ResourceStrings.StringLookup.Get(21056);
                                }
                                // The period count is written back to the record before the
                                // content is validated, so fp.bsq changes even if a later check
                                // fails.
                                fp.bsq = periodResidueAmountValues[1];
                                periodResidueAmounts = "" + periodResidueAmountValues[1];
                            }
                            // The original code and number are appended only when both are set.
                            // Otherwise two lookup-5716 joiners with empty values are appended, so
                            // this field keeps the same number of sub-parts either way.
                            if (!string.IsNullOrEmpty(fp.blueFpdm) && !string.IsNullOrEmpty(fp.blueFphm))
                            {
                                // blueFphm goes through int.Parse and the lookup-21132 format. A
                                // non-numeric value throws, and the catch at the end turns that
                                // into the lookup-15640 result.
                                periodResidueAmounts += ResourceStrings.StringLookup.Get(5716) + fp.blueFpdm + ResourceStrings.StringLookup.Get(5716) + string.Format(ResourceStrings.StringLookup.Get(21132), int.Parse(fp.blueFphm));
                            }
                            else
                            {
                                periodResidueAmounts += ResourceStrings.StringLookup.Get(5716) + string.Empty + ResourceStrings.StringLookup.Get(5716) + string.Empty;
                            }
                            // The SE of every detail row is joined with the lookup-6192 string,
                            // with no trailing joiner. For three rows with SE "1.30", "2.60" and
                            // "0.39", the text is "1.30", joiner, "2.60", joiner, "0.39", all
                            // added to this one field after a lookup-5716 joiner.
                            if ((fp.Mxxx != null) && fp.Mxxx.Count > 0)
                            {
                                periodResidueAmounts += ResourceStrings.StringLookup.Get(5716);
                                string taxamountString = "";
                                // n counts rows from 1 so that the joiner is skipped only when n
                                // equals Mxxx.Count, which is the last row.
                                int n = 1;
                                foreach (Dictionary<InvoiceItemField, string> detail in fp.Mxxx)
                                {
                                    taxamountString += detail[InvoiceItemField.SE];

                                    if (n != fp.Mxxx.Count)
                                    {
                                        taxamountString += ResourceStrings.StringLookup.Get(6192);
                                    }
                                    n++;
                                }
                                periodResidueAmounts += taxamountString;
                            }
                            sb.Append(periodResidueAmounts).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(fp.zyspmc).Append(ResourceStrings.StringLookup.Get(4850));

                            // Row capacity is what remains of a 64000-byte budget after the
                            // header, divided by the 266-byte row width. A 1200-byte header gives
                            // (64000 - 1200) / 266 = 236 rows after integer division.
                            int printLineCount = (64000 - ToolUtil.GetByteCount(sb.ToString())) / 266;
                            // Cards reporting IsLargeInvDetail get a fixed cap of 6000 rows
                            // instead of the byte-based figure.
                            if (taxCard.IsLargeInvDetail)
                            {
                                printLineCount = 6000;
                            }

                            int index = 1;
                            foreach (Dictionary<InvoiceItemField, string> item in fp.Mxxx)
                            {
                                // Rows beyond the cap are silently dropped rather than reported;
                                // the count check below does not detect this, because detail rows
                                // add no lookup-4850 matches of their own.
                                if (index > printLineCount)
                                {
                                    break;
                                }

                                // The widths passed for each row, 112+8+30+30+30+3+50+3, add up to
                                // 266, the divisor in the capacity formula. The printed index
                                // starts at 1 and counts only rows actually written.
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.SPMC], 112, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(index.ToString(), 8, true, true));
                                sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.JE], 30, true, -1, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.FLBM], 30, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.SPBH], 30, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.XSYH], 3, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.YHSM], 50, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.LSLVBS], 3, true, true));

                                index++;
                            }
                        }
                        else if (fp.fplx == InvoiceType2.JDCFP)
                        {
                            #region 机动车
                            sb.Append(ResourceStrings.StringLookup.Get(8272)).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.gfsh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.xfsh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.clsbdh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.zgswjgdm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.zgswjgmc).Append(ResourceStrings.StringLookup.Get(4850));

                            string kpjms = fp.fpdm + ResourceStrings.StringLookup.Get(4898) + fp.bmbbbh;
                            sb.Append(kpjms).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.fphm).Append(ResourceStrings.StringLookup.Get(4850));

                            string checkCode = string.Empty;
                            taxCard.GetInvControlNum(out checkCode, fp.kpjh);
                            sb.Append(checkCode).Append(ResourceStrings.StringLookup.Get(4850));

                            string strKprq = ToolUtil.FormatDateTime(nowTime).Replace(ResourceStrings.StringLookup.Get(5748), "");
                            // The date, ProductName.innerVersion and the driver version share one
                            // field, joined with the lookup-5716 string.
                            strKprq += ResourceStrings.StringLookup.Get(5716) + ProductName.innerVersion + ResourceStrings.StringLookup.Get(5716) + taxCard.StateInfo.DriverVersion;
                            sb.Append(strKprq).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.gfmc).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.cllx).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.cpxh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.cd).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.hgzh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.jkzmsh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.sjdh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.fdjhm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.xfmc).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.xfdz).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.xfdh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.xfyh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.xfzh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.je).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.sLv).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.se).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.dw).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.xcrs).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.kpr).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.sccjmc).Append(ResourceStrings.StringLookup.Get(4850));

                            // Unlike the date field, the cipher version is a separate field in
                            // this layout.
                            sb.Append(taxCard.CipherVersion).Append(ResourceStrings.StringLookup.Get(4850));

                            //周期剩余金额
                            string periodResidueAmounts1 = string.Empty;
                            if (isAutoSelect)
                            {
                                periodResidueAmounts1 = ResourceStrings.StringLookup.Get(486);
                            }
                            else
                            {
                                List<int> periodResidueAmountValues = null;
                                // The JDCFP query uses 12 as its type argument and logs failures
                                // at debug level rather than error level. The returned list is
                                // indexed at 1 directly, without the null and count checks used in
                                // the other two layouts.
                                string retVal = taxCard.GetPeriodCount(12, out periodResidueAmountValues, fp.kpjh);
                                if (ToolUtil.GetReturnErrCode(retVal) != 0)
                                {
                                    logger.Debug(ResourceStrings.StringLookup.Get(20950) + retVal);
                                    return retVal;
                                }
                                fp.bsq = periodResidueAmountValues[1];
                                periodResidueAmounts1 = "" + periodResidueAmountValues[1];
                            }
                            sb.Append(periodResidueAmounts1).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.bz).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.sfzhm).Append(ResourceStrings.StringLookup.Get(4850));//身份证号码

                            // bFlag is the lookup-438 string for a new-style JDCFP record and the
                            // lookup-486 string otherwise.
                            string bFlag = ResourceStrings.StringLookup.Get(438);
                            if (!fp.isNewJdcfp)
                            {
                                bFlag = ResourceStrings.StringLookup.Get(486);
                            }
                            sb.Append(bFlag).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.zyspmc).Append(ResourceStrings.StringLookup.Get(4850));

                            // Defaults used when the split below does not give exactly two parts:
                            // both zyspmc values empty, skr1 the lookup-480 string, skr2 empty.
                            String zyspmc1 = String.Empty;
                            String zyspmc2 = String.Empty;
                            String skr1 = ResourceStrings.StringLookup.Get(480);
                            String skr2 = String.Empty;
                            // zyspsm is split on the lookup-6286 string used as a
                            // regular-expression pattern. Only a result of exactly two parts
                            // replaces the defaults; one part, or three or more, leaves them as
                            // they are.
                            String[] ZYBCJ = Regex.Split(fp.zyspsm, ResourceStrings.StringLookup.Get(6286));
                            if (ZYBCJ.Length == 2)
                            {
                                zyspmc1 = ZYBCJ[0];
                                zyspmc2 = ZYBCJ[1];
                            }
                            // The same split is applied to fp.skr; its two parts become skr1 and
                            // skr2.
                            String[] fhrLabels = Regex.Split(fp.skr, ResourceStrings.StringLookup.Get(6286));
                            if (fhrLabels.Length == 2)
                            {
                                skr1 = fhrLabels[0];
                                skr2 = fhrLabels[1];
                            }

                            // The four split values go out interleaved, as zyspmc1, skr1, zyspmc2,
                            // skr2. That brings this layout to the 40 fields checked at the end.
                            sb.Append(zyspmc1).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(skr1).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(zyspmc2).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(skr2).Append(ResourceStrings.StringLookup.Get(4850));
                            #endregion
                        }
                        else if (fp.fplx == InvoiceType2.ESC)
                        {
                            #region 二手车
                            // The ESC layout writes 50 fields, the count required by the final
                            // check.
                            sb.Append(ResourceStrings.StringLookup.Get(8284)).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.fpdm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.fphm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.jqbh).Append(ResourceStrings.StringLookup.Get(4850));

                            // This date is written as FormatDateTime returns it; the lookup-5748
                            // string is not removed here as it is in the other three layouts.
                            string kprqStrEsc = ToolUtil.FormatDateTime(nowTime);

                            sb.Append(kprqStrEsc).Append(ResourceStrings.StringLookup.Get(4850));

                            // A fixed lookup-486 field is written in this position instead of a
                            // record value.
                            sb.Append(ResourceStrings.StringLookup.Get(486)).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_qylx).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.xfsh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.gfmc).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_gfdm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_gfdz).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_gfdh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_xfmc).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_xfdm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_xfdz).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_xfdh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_cpzh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_djzh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_cllx).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_cjh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_cpxh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_cgsmc).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.je).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_jymc).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_jydz).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_jysh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_jyyhzh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_jydh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_scmc).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_scsh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_scdz).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_scyhzh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_scdh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_bz).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_kpr).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.zgswjgdm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.zgswjgmc).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.bmbbbh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_flbm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_zxbm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_xsyh).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_yhsm).Append(ResourceStrings.StringLookup.Get(4850));

                            sb.Append(fp.esc_lslbs).Append(ResourceStrings.StringLookup.Get(4850));

                            // Red records write the original code and formatted number as two
                            // fields; other records write two empty fields, so the field count
                            // stays at 50 either way.
                            if (fp.isRed)
                            {
                                sb.Append(fp.blueFpdm).Append(ResourceStrings.StringLookup.Get(4850));
                                // A red record with a null or non-numeric blueFphm throws in
                                // int.Parse and ends in the lookup-15640 result.
                                sb.Append(string.Format(ResourceStrings.StringLookup.Get(21132), int.Parse(fp.blueFphm))).Append(ResourceStrings.StringLookup.Get(4850));
                            }
                            else
                            {
                                sb.Append(ResourceStrings.StringLookup.Get(4850));
                                sb.Append(ResourceStrings.StringLookup.Get(4850));
                            }
                            // The product and driver versions are separate fields here, followed
                            // by three empty fields that complete the layout.
                            sb.Append(ProductName.innerVersion).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(taxCard.StateInfo.DriverVersion).Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(ResourceStrings.StringLookup.Get(4850));
                            sb.Append(ResourceStrings.StringLookup.Get(4850));
                            #endregion
                        }

                    }
                    else
                    {
                        // The first field of this layout is the type's own string from
                        // Invoice.FPLX2Str, not a fixed lookup string.
                        sb.Append(Invoice.FPLX2Str(fp.fplx)).Append(ResourceStrings.StringLookup.Get(4850));
                        String flag = String.Empty;
                        flag = ResourceStrings.StringLookup.Get(21148);
                        // isCCP starts as the lookup-480 string, which means "no category flag".
                        // Only the three XXFP category groups below change it.
                        string isCCP = ResourceStrings.StringLookup.Get(480);

                        if ((InvoiceType2.XXFP == fp.fplx) && (InvoiceCategory.XT_YCL == fp.zyfpLx))
                        {
                            isCCP = ResourceStrings.StringLookup.Get(486);
                        }
                        else if ((InvoiceType2.XXFP == fp.fplx) && (InvoiceCategory.XT_CCP == fp.zyfpLx))
                        {
                            isCCP = ResourceStrings.StringLookup.Get(438);
                        }
                        else if (InvoiceType2.XXFP == fp.fplx && (InvoiceCategory.SNY == fp.zyfpLx || InvoiceCategory.SNY_DDZG == fp.zyfpLx || InvoiceCategory.RLY == fp.zyfpLx || InvoiceCategory.RLY_DDZG == fp.zyfpLx))
                        {
                            isCCP = ResourceStrings.StringLookup.Get(4578);
                        }
                        // Once a category set isCCP, it must hold an integer string, because
                        // Convert.ToInt32 parses it and the flag gets the lookup-21156 string plus
                        // that value plus one. A value that does not parse throws, and the method
                        // returns the lookup-15640 result.
                        if (isCCP != ResourceStrings.StringLookup.Get(480))
                        {
                            flag = ResourceStrings.StringLookup.Get(21156) + (Convert.ToInt32(isCCP) + 1).ToString();
                        }
                        // The assignments below replace flag outright, so the later ones win: a
                        // NCP, CPY, XT_JSJHJ or XT_CPJGF category discards any flag built above.
                        if (fp.zyfpLx == InvoiceCategory.NCP_XS)
                        {
                            flag = ResourceStrings.StringLookup.Get(6450);
                        }
                        else if (fp.zyfpLx == InvoiceCategory.NCP_SG)
                        {
                            flag = ResourceStrings.StringLookup.Get(6458);
                        }

                        // For CPY, the lookup-6474 flag is used only when the card's CPYBZ equals
                        // the lookup-438 string and the record is a red XXFP. Every other CPY
                        // record gets the lookup-6466 flag.
                        if (fp.zyfpLx == InvoiceCategory.CPY)
                        {
                            if (taxCard.SQInfo.CPYBZ == ResourceStrings.StringLookup.Get(438) && fp.fplx == InvoiceType2.XXFP && fp.isRed)
                            {
                                flag = ResourceStrings.StringLookup.Get(6474);
                            }
                            else
                            {
                                flag = ResourceStrings.StringLookup.Get(6466);
                            }

                        }
                        if (fp.fplx == InvoiceType2.XXFP && fp.zyfpLx == InvoiceCategory.XT_JSJHJ)
                        {
                            flag = ResourceStrings.StringLookup.Get(6422);
                        }
                        else if (fp.fplx == InvoiceType2.XXFP && fp.zyfpLx == InvoiceCategory.XT_CPJGF)
                        {
                            flag = ResourceStrings.StringLookup.Get(6436);
                        }
                        // Extended mode appends bmbbbh after the lookup-4898 joiner to whichever
                        // flag was chosen. This happens before the suffixes below are added.
                        if (isExtendedMode)
                        {
                            flag = flag + ResourceStrings.StringLookup.Get(4898) + fp.bmbbbh;
                        }
                        // Suffixes are appended, not assigned. An XXFP or PTFP record gets
                        // lookup-5180 unless its category is HYSY or JZ_50_15, and JZ_50_15 gets
                        // lookup-5186 instead. A CEZS record of XXFP, PTFP or DZFP also gets
                        // lookup-5226.
                        if (((InvoiceType2.XXFP == fp.fplx) || (InvoiceType2.PTFP == fp.fplx)) && fp.zyfpLx != InvoiceCategory.HYSY && fp.zyfpLx != InvoiceCategory.JZ_50_15)
                        {
                            flag += ResourceStrings.StringLookup.Get(5180);
                        }
                        if (((InvoiceType2.XXFP == fp.fplx) || (InvoiceType2.PTFP == fp.fplx)) && (InvoiceCategory.JZ_50_15 == fp.zyfpLx))
                            flag += ResourceStrings.StringLookup.Get(5186);
                        if (((InvoiceType2.XXFP == fp.fplx) || (InvoiceType2.PTFP == fp.fplx) || (InvoiceType2.DZFP == fp.fplx)) && (InvoiceCategory.CEZS == fp.zyfpLx))
                            flag += ResourceStrings.StringLookup.Get(5226);
                        // yddk and dkbdbs each add their own suffix when they equal the lookup-486
                        // string, so a record can carry both.
                        if (fp.yddk == ResourceStrings.StringLookup.Get(486))
                        {
                            flag += ResourceStrings.StringLookup.Get(5700);
                        }
                        if (fp.dkbdbs == ResourceStrings.StringLookup.Get(486))
                        {
                            flag += ResourceStrings.StringLookup.Get(5708);
                        }

                        // The flag is attached directly to fpdm without a separator, so the code
                        // and all of its flags make up one field.
                        sb.Append(fp.fpdm).Append(flag).Append(ResourceStrings.StringLookup.Get(4850));
                        string addtionFlag = "";
                        // Only Hainan cards append per-rate totals to the invoice number field.
                        // For every other card, addtionFlag stays empty.
                        if (taxCard.ECardType_0 == ECardType.Hainan)
                        {
                            Dictionary<string, string> dicTaxRateJe = new Dictionary<string, string>();
                            Dictionary<string, string> dicTaxRateSe = new Dictionary<string, string>();
                            List<Dictionary<InvoiceItemField, string>> dicDetailsOrQdxx = new List<Dictionary<InvoiceItemField, string>>();
                            // The totals come from Qdxx when it is present and from Mxxx
                            // otherwise, never from both lists.
                            if (fp.Qdxx == null)
                            {
                                dicDetailsOrQdxx.AddRange(fp.Mxxx);
                            }
                            else
                            {
                                dicDetailsOrQdxx.AddRange(fp.Qdxx);
                            }
                            foreach (Dictionary<InvoiceItemField, string> item in dicDetailsOrQdxx)
                            {
                                // Each row's FPHXZ must parse as a LineNature name or number; an
                                // unknown value throws and ends in the lookup-15640 result. Rows
                                // of nature XHQDZK are left out of the totals.
                                LineNature fphxz = (LineNature)Enum.Parse(typeof(LineNature), item[InvoiceItemField.FPHXZ]);
                                if (fphxz != LineNature.XHQDZK)
                                {
                                    string taxRate = item[InvoiceItemField.SLV];
                                    if (!string.IsNullOrEmpty(taxRate))
                                    {
                                        // Rates are normalized through FormatTaxRate before
                                        // grouping, so spellings that format the same way share
                                        // one bucket. An empty rate is not formatted and forms its
                                        // own bucket under the empty key.
                                        taxRate = FieldFormatter.Text2.FormatTaxRate(taxRate, AppConfiguration.ConfigConstants.DefaultPrintCopies);
                                    }
                                    // JE and SE are summed per rate with DecimalAdd. For two rows
                                    // at the same rate with JE "100" and "50", the bucket ends up
                                    // holding the DecimalAdd of the two.
                                    if (dicTaxRateJe.ContainsKey(taxRate))
                                    {
                                        dicTaxRateJe[taxRate] = FieldFormatter.Text2.DecimalAdd(dicTaxRateJe[taxRate], item[InvoiceItemField.JE]);
                                        dicTaxRateSe[taxRate] = FieldFormatter.Text2.DecimalAdd(dicTaxRateSe[taxRate], item[InvoiceItemField.SE]);
                                    }
                                    else
                                    {
                                        dicTaxRateJe.Add(taxRate, item[InvoiceItemField.JE]);
                                        dicTaxRateSe.Add(taxRate, item[InvoiceItemField.SE]);
                                    }
                                }
                            }
                            // Each rate contributes rate, JE total and SE total joined by
                            // lookup-8970 and ended by lookup-7000. The whole list is prefixed
                            // with lookup-21156 only when at least one rate was collected.
                            foreach (string taxRate in dicTaxRateJe.Keys)
                            {
                                addtionFlag += taxRate + ResourceStrings.StringLookup.Get(8970) + dicTaxRateJe[taxRate] + ResourceStrings.StringLookup.Get(8970) + dicTaxRateSe[taxRate] + ResourceStrings.StringLookup.Get(7000);
                            }
                            if (addtionFlag != "")
                            {
                                addtionFlag = ResourceStrings.StringLookup.Get(21156) + addtionFlag;
                            }
                        }
                        sb.Append(fp.fphm).Append(addtionFlag).Append(ResourceStrings.StringLookup.Get(4850));


                        // As in the JDCFP layout, the date, product version and driver version
                        // share one field.
                        string strKprq = ToolUtil.FormatDateTime(nowTime).Replace(ResourceStrings.StringLookup.Get(5748), "");
                        strKprq += ResourceStrings.StringLookup.Get(5716) + ProductName.innerVersion + ResourceStrings.StringLookup.Get(5716) + taxCard.StateInfo.DriverVersion;
                        sb.Append(strKprq).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.gfmc).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.gfsh).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.gfdzdh).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.gfyhzh).Append(ResourceStrings.StringLookup.Get(4850));

                        // DZFP and JSFP put the record's jqbh in this position; the other two
                        // types put the card's cipher version there, so the field count is the
                        // same for all four.
                        if (fp.fplx == InvoiceType2.DZFP || fp.fplx == InvoiceType2.JSFP)
                        {
                            sb.Append(fp.jqbh).Append(ResourceStrings.StringLookup.Get(4850));
                        }
                        else
                        {
                            sb.Append(taxCard.CipherVersion).Append(ResourceStrings.StringLookup.Get(4850));
                        }

                        sb.Append(fp.zyspmc).Append(ResourceStrings.StringLookup.Get(4850));
                        //周期剩余金额
                        string periodResidueAmounts = string.Empty;
                        if (isAutoSelect)
                        {
                            periodResidueAmounts = ResourceStrings.StringLookup.Get(486);
                        }
                        else
                        {
                            List<int> periodResidueAmountValues = null;
                            // The record's own type value is the type argument for the
                            // period-count query in this layout.
                            string retVal = taxCard.GetPeriodCount((int)fp.fplx, out periodResidueAmountValues, fp.kpjh);
                            if (ToolUtil.GetReturnErrCode(retVal) != 0)
                            {
                                logger.Error(ResourceStrings.StringLookup.Get(20950) + retVal);
                                return retVal;
                            }
                            if (periodResidueAmountValues == null)
                            {
                                logger.Error(ResourceStrings.StringLookup.Get(20998));
                                return ResourceStrings.StringLookup.Get(21056);
                            }
                            if (periodResidueAmountValues.Count < 2)
                            {
                                logger.Error(ResourceStrings.StringLookup.Get(21068) + periodResidueAmountValues.Count);
                                return ResourceStrings.StringLookup.Get(21056);
                            }
                            // As in the HYFP branch, fp.bsq is updated before validation finishes.
                            fp.bsq = periodResidueAmountValues[1];
                            periodResidueAmounts = "" + periodResidueAmountValues[1];
                        }
                        // Only red XXFP records carry the original code and number here. If either
                        // value is empty, nothing is appended for them.
                        if (fp.fplx == InvoiceType2.XXFP && fp.isRed)
                        {
                            if (!string.IsNullOrEmpty(fp.blueFpdm) && !string.IsNullOrEmpty(fp.blueFphm))
                            {
                                periodResidueAmounts += ResourceStrings.StringLookup.Get(5716) + fp.blueFpdm + ResourceStrings.StringLookup.Get(5716) + string.Format(ResourceStrings.StringLookup.Get(21132), int.Parse(fp.blueFphm));
                            }
                        }
                        else if (fp.fplx == InvoiceType2.JSFP)
                        {
                            // The JSFP field always ends with a print-copy value. dyfs comes from
                            // the template map when fp.dy_mb is a key in it and is 0 otherwise,
                            // and it is incremented before formatting, so a template value of 2 is
                            // written as 3.
                            int dyfs = 0;
                            var jsTemplates = ToolUtil.GetJsPrintTemplate();

                            if (jsTemplates.Count > 0 && jsTemplates.ContainsKey(fp.dy_mb))
                                dyfs = jsTemplates[fp.dy_mb];
                            //标识打印份数
                            string strDyfs = ((++dyfs).ToString(ResourceStrings.StringLookup.Get(21162)));
                            // For red JSFP records, the original code and number are inserted
                            // before the copy value, but only when both are set.
                            if (fp.isRed && !string.IsNullOrEmpty(fp.blueFpdm) && !string.IsNullOrEmpty(fp.blueFphm))
                            {
                                //红字发票，在打印份数前面增加原票代码原票号码
                                periodResidueAmounts += ResourceStrings.StringLookup.Get(5716) + fp.blueFpdm + ResourceStrings.StringLookup.Get(5716) + string.Format(ResourceStrings.StringLookup.Get(21132), int.Parse(fp.blueFphm));
                            }
                            periodResidueAmounts += (ResourceStrings.StringLookup.Get(5716) + strDyfs);
                        }

                        sb.Append(periodResidueAmounts).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.xfmc).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.xfsh).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.xfdzdh).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.xfyhzh).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.kpr).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.fhr).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.skr).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.bz).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.je).Append(ResourceStrings.StringLookup.Get(4850));

                        sb.Append(fp.se).Append(ResourceStrings.StringLookup.Get(4850));

                        // This field tells the reader whether a Qdxx block follows: lookup-5026
                        // means no list, lookup-5032 means a list is present.
                        sb.Append(fp.Qdxx == null ? ResourceStrings.StringLookup.Get(5026) : ResourceStrings.StringLookup.Get(5032)).Append(ResourceStrings.StringLookup.Get(4850));
                        // The byte budget is 64000, or 4194304 on cards reporting
                        // IsLargeInvDetail.
                        int iwind = 64000;
                        if (taxCard.IsLargeInvDetail)
                        {
                            iwind = 4194304;
                        }
                        //获取缓冲可打印发票明细行数
                        int printLineCount = (iwind - ToolUtil.GetByteCount(sb.ToString())) / 376;
                        // An empty or null detail list is only logged at debug level here; it does
                        // not stop the method.
                        if (fp.Mxxx == null || fp.Mxxx.Count <= 0)
                        {
                            logger.Debug(ResourceStrings.StringLookup.Get(21170));
                        }

                        // numIndex starts at 1 and ends one past the number of rows written, which
                        // the Qdxx block relies on to work out the capacity left.
                        int numIndex = 1;
                        foreach (Dictionary<InvoiceItemField, string> item in fp.Mxxx)
                        {
                            if (numIndex > printLineCount)
                            {
                                break;
                            }

                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.SPMC], 100, true, true));
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.GGXH], 40, true, true));
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.JLDW], 22, true, true));
                            sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.SL], 21, true, -1, true));
                            sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.DJ], 21, true, -1, true));
                            sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.JE], 18, true, -1, true));
                            sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.SLV], 6, true, -1, true));
                            sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.SE], 18, true, -1, true));
                            sb.Append(FieldFormatter.Text2.PadText(numIndex.ToString(), 8, true, true));
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.FPHXZ], 3, true, true));
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.HSJBZ], 3, true, true));
                            //税收分类编码
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.FLBM], 30, true, true));
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.SPBH], 30, true, true));
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.XSYH], 3, true, true));
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.YHSM], 50, true, true));
                            sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.LSLVBS], 3, true, true));
                            numIndex++;
                        }

                        // A Qdxx list adds one more lookup-4850 field, which is why the final
                        // check expects 23 matches instead of 22.
                        if (fp.Qdxx != null)
                        {
                            sb.Append(ResourceStrings.StringLookup.Get(4850));
                            // Remaining capacity is the cap minus the Mxxx rows written. With a
                            // cap of 166 and three rows written, numIndex is 4 and 166 - 4 + 1 =
                            // 163 rows remain.
                            printLineCount = printLineCount - numIndex + 1;
                            // Unlike Mxxx rows, Qdxx rows are never truncated silently: a list
                            // longer than the remaining capacity fails the whole build with the
                            // lookup-21250 result.
                            if (fp.Qdxx.Count > printLineCount)
                            {
                                logger.Error(ResourceStrings.StringLookup.Get(21208) + fp.Qdxx.Count + ResourceStrings.StringLookup.Get(4892) + printLineCount.ToString());
                                return ResourceStrings.StringLookup.Get(21250);
                            }

                            // Qdxx rows use the same 376-byte layout as Mxxx rows, with their own
                            // index starting again at 1.
                            int qdIndex = 1;
                            foreach (Dictionary<InvoiceItemField, string> item in fp.Qdxx)
                            {
                                if (qdIndex > printLineCount)
                                {
                                    break;
                                }

                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.SPMC], 100, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.GGXH], 40, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.JLDW], 22, true, true));
                                sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.SL], 21, true, -1, true));
                                sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.DJ], 21, true, -1, true));
                                sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.JE], 18, true, -1, true));
                                sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.SLV], 6, true, -1, true));
                                sb.Append(FieldFormatter.Text2.PadNumber(item[InvoiceItemField.SE], 18, true, -1, true));
                                sb.Append(FieldFormatter.Text2.PadText(qdIndex.ToString(), 8, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.FPHXZ], 3, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.HSJBZ], 3, true, true));
                                //税收分类编码
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.FLBM], 30, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.SPBH], 30, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.XSYH], 3, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.YHSM], 50, true, true));
                                sb.Append(FieldFormatter.Text2.PadText(item[InvoiceItemField.LSLVBS], 3, true, true));
                                qdIndex++;
                            }
                        }
                    }
                    String contents = sb.ToString();
                    // The lookup-4850 string is used as a regular-expression pattern, and every
                    // match in the whole text is counted, including any that happen to occur
                    // inside field values or detail rows.
                    MatchCollection mc = Regex.Matches(contents, ResourceStrings.StringLookup.Get(4850));
                    // Expected counts are 22 for the VAT family without Qdxx and 23 with it, 29
                    // for HYFP, 40 for JDCFP and 50 for ESC. Any other count returns the
                    // lookup-21308 result and leaves s empty.
                    if ((fp.fplx == InvoiceType2.XXFP || fp.fplx == InvoiceType2.PTFP || fp.fplx == InvoiceType2.DZFP || fp.fplx == InvoiceType2.JSFP) && (fp.Qdxx == null && mc.Count != 22 || fp.Qdxx != null && mc.Count != 23))
                    {
                        logger.Error(ResourceStrings.StringLookup.Get(21262) + mc.Count + ResourceStrings.StringLookup.Get(4892) + 24);
                        ret = ResourceStrings.StringLookup.Get(21308);
                    }
                    else if (fp.fplx == InvoiceType2.HYFP && mc.Count != 29)
                    {
                        logger.Error(ResourceStrings.StringLookup.Get(21262) + mc.Count + ResourceStrings.StringLookup.Get(4892) + 30);
                        ret = ResourceStrings.StringLookup.Get(21308);
                    }
                    else if (fp.fplx == InvoiceType2.JDCFP && mc.Count != 40)
                    {
                        logger.Error(ResourceStrings.StringLookup.Get(21262) + mc.Count + ResourceStrings.StringLookup.Get(4892) + 40);
                        ret = ResourceStrings.StringLookup.Get(21308);
                    }
                    else if (fp.fplx == InvoiceType2.ESC && mc.Count != 50)
                    {
                        logger.Error(ResourceStrings.StringLookup.Get(21262) + mc.Count + ResourceStrings.StringLookup.Get(4892) + 50);
                        ret = ResourceStrings.StringLookup.Get(21308);
                    }
                    else
                    {
                        // Only this branch publishes the content; s is set from the builder, and
                        // the result is the lookup-2406 string.
                        s = sb.ToString();
                        ret = ResourceStrings.StringLookup.Get(2406);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception in the build, such as a failed int.Parse, Enum.Parse or
                // Convert.ToInt32, or a missing dictionary key in a detail row, is logged with its
                // message and becomes the lookup-15640 result. s stays empty.
                logger.Error(ResourceStrings.StringLookup.Get(21368) + ex.Message);
                ret = ResourceStrings.StringLookup.Get(15640);
            }

            return ret;
        }
    }
}
