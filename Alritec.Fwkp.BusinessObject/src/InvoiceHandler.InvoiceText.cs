/*
 * Builds the line-separated text for one invoice record. It returns a status string and hands the
 * text back through outStr only when every check passes. Three layouts are produced: a shared one
 * for ZYFP, PTFP, DZFP and JSFP, one for HYFP and one for JDCFP. Each layout writes a fixed
 * sequence of header lines ended by LineFeedIndicator.Linefeed, and the first two then add
 * fixed-width detail rows. The method reads instance state shared with the rest of the partial
 * class: taxCard for device data and the tax period, nowTime for the issue date, and logger.
 * Except when slhp is set, it also writes the queried period back into fpxx.bsq.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;



using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;

using System.Windows.Forms;


namespace Alritec.Fwkp.BusinessObject
{
    public partial class InvoiceHandler
    {
        /// <summary>
        /// 调用发票接口逻辑
        /// </summary>
        /// <param name="fpxx">待开发票信息</param>
        /// <param name="outStr">输出内容</param>
        /// <param name="slhp">是否是随零混票开具</param>
        /// <returns>执行结果</returns>
        private string BuildInvoiceText(InvoiceRecord fpxx, out string outStr, bool slhp = false)
        {
            // Every failure path, including the early returns and the catch block, leaves outStr
            // empty. Only the success branch near the end assigns it.
            outStr = string.Empty;
            string returnResult;
            // Holds raw SLV rate strings for the final rate and date check. It is filled only by
            // the SKYP_BOHC batch branch and by the JDCFP branch, so in every other case that
            // check loops over nothing.
            List<string> listRate = new List<string>();
            try
            {
                if (null == fpxx)
                {
                    // A null record gets a message string back, not an exception.
                    returnResult = "请传入导出的发票数据";
                }
                else if (fpxx.Mxxx == null && fpxx.fplx != InvoiceType2.JDCFP)
                {
                    // JDCFP is exempt because its layout writes no detail rows. The other branches
                    // enumerate Mxxx directly, so this guard keeps their foreach loops from
                    // reaching a null list.
                    returnResult = "符合条件的发票Mxxx信息为空，无法导出数据形成开票文件，请核实！";
                }
                else
                {
                    // All branches append to this one builder. The separator count check at the
                    // end depends on each branch writing exactly its fixed number of
                    // LineFeedIndicator.Linefeed separators.
                    System.Text.StringBuilder output = new System.Text.StringBuilder();
                    // Shared layout: type, code, number, date, buyer, cipher or jqbh, zyspmc,
                    // period, seller and totals lines, then detail rows.
                    if (fpxx.fplx == InvoiceType2.ZYFP || fpxx.fplx == InvoiceType2.PTFP || fpxx.fplx == InvoiceType2.DZFP || fpxx.fplx == InvoiceType2.JSFP)
                    {
                        output.Append(Invoice.FPLX2Str(fpxx.fplx)).Append(LineFeedIndicator.Linefeed);

                        //【自用普通发票 普国送】 20190618
                        string strZYFP = string.Empty;
                        //打印草票文字
                        strZYFP = ResourceStrings.StringLookup.GetString(21148);
                        // Starts at the resource default. Only the three ZYFP category groups
                        // below change it, and the print text is replaced only when the value
                        // differs from that default.
                        string statisticalYhBz = ResourceStrings.StringLookup.GetString(480);
                        if (fpxx.fplx == InvoiceType2.ZYFP && fpxx.zyfpLx == InvoiceCategory.XT_YCL)
                        {
                            statisticalYhBz = "1";
                        }
                        else if (fpxx.fplx == InvoiceType2.ZYFP && fpxx.zyfpLx == InvoiceCategory.XT_CCP)
                        {
                            statisticalYhBz = "0";
                        }
                        else if (fpxx.fplx == InvoiceType2.ZYFP && (fpxx.zyfpLx == InvoiceCategory.SNY || fpxx.zyfpLx == InvoiceCategory.SNY_DDZG || fpxx.zyfpLx == InvoiceCategory.RLY || fpxx.zyfpLx == InvoiceCategory.RLY_DDZG))
                        {
                            statisticalYhBz = ResourceStrings.StringLookup.GetString(4578);
                        }
                        if (statisticalYhBz != ResourceStrings.StringLookup.GetString(480))
                        {
                            // The stored digit is shifted by one before it is appended: "1"
                            // produces a suffix of 2 and "0" produces 1. The value must parse as
                            // an integer, or Convert.ToInt32 throws and the catch block handles
                            // it.
                            strZYFP = ResourceStrings.StringLookup.GetString(21156) + (Convert.ToInt32(statisticalYhBz) + 1).ToString();
                        }
                        // These category checks run after the statistical branch and replace
                        // strZYFP outright instead of appending to it.
                        if (fpxx.zyfpLx == InvoiceCategory.NCP_XS)
                        {
                            strZYFP = ResourceStrings.StringLookup.GetString(6450);
                        }
                        else if (fpxx.zyfpLx == InvoiceCategory.NCP_SG)
                        {
                            strZYFP = ResourceStrings.StringLookup.GetString(6458);
                        }
                        if (fpxx.zyfpLx == InvoiceCategory.CPY)
                        {
                            ///2019版且为退票才有草票的说法
                            if ((taxCard.SQInfo.CPYBZ == "0") && (fpxx.fplx == InvoiceType2.ZYFP) && fpxx.isRed == true)
                            {
                                strZYFP = "草票";
                            }
                            else
                            {
                                strZYFP = ResourceStrings.StringLookup.GetString(6466);//打印灰票
                            }
                        }
                        // Also replaces any text chosen above. Everything from here on appends
                        // instead.
                        if (fpxx.fplx == InvoiceType2.ZYFP && fpxx.zyfpLx == InvoiceCategory.XT_JSJHJ)
                        {
                            strZYFP = ResourceStrings.StringLookup.GetString(6422);//打印系统计算合计字样
                        }
                        else if (fpxx.fplx == InvoiceType2.ZYFP && fpxx.zyfpLx == InvoiceCategory.XT_CPJGF)
                        {
                            strZYFP = ResourceStrings.StringLookup.GetString(6436);
                        }
                        // ZYFP and PTFP get the HYSY watermark for every category except HYSY and
                        // JZ_50_15. JZ_50_15 gets the JZ watermark instead, so at most one of
                        // these two suffixes is added.
                        if ((fpxx.fplx == InvoiceType2.ZYFP || fpxx.fplx == InvoiceType2.PTFP) && fpxx.zyfpLx != InvoiceCategory.HYSY && fpxx.zyfpLx != InvoiceCategory.JZ_50_15)
                        {
                            strZYFP = strZYFP + LayoutString.WATERMARK_TYPE_HYSY;
                        }
                        if ((fpxx.fplx == InvoiceType2.ZYFP || fpxx.fplx == InvoiceType2.PTFP) && (fpxx.zyfpLx == InvoiceCategory.JZ_50_15))
                        {
                            strZYFP = strZYFP + LayoutString.WATERMARK_TYPE_JZ;
                        }
                        // CEZS also applies to DZFP, so this suffix can follow the HYSY one on
                        // ZYFP or PTFP.
                        if ((fpxx.fplx == InvoiceType2.ZYFP || fpxx.fplx == InvoiceType2.PTFP || fpxx.fplx == InvoiceType2.DZFP) && (fpxx.zyfpLx == InvoiceCategory.CEZS))
                        {
                            strZYFP = strZYFP + LayoutString.WATERMARK_TYPE_CEZS;
                        }
                        // yddk and dkbdbs are independent "1" flags, so both markers can be
                        // appended in this order.
                        if (fpxx.yddk == "1")
                        {
                            strZYFP = strZYFP + LayoutString.BUILD_MOVTING_INVOINCE_PRINT_STATISCAL_CODE_SERIALNO;
                        }
                        if (fpxx.dkbdbs == "1")
                        {
                            strZYFP = strZYFP + LayoutString.BUILD_INVOINCE_PRINT_STATISCAL_CODE_SERIALNO;
                        }
                        // The code and the assembled text share one line, with no separator
                        // between them.
                        output.Append(fpxx.fpdm + strZYFP).Append(LineFeedIndicator.Linefeed);
                        //【批量代开硬盘开票专用发票种类号】 20180124
                        string mutilINVKind = "";
                        // Only SKYP_BOHC cards add a per-rate summary to the number line. For all
                        // other cards mutilINVKind stays empty.
                        if (taxCard.ECardType_0 == Alritec.FTaxBase.ECardType.SKYP_BOHC)
                        {
                            Dictionary<string, string> batchKPFpjeAndSeRalation = new Dictionary<string, string>();
                            Dictionary<string, string> batchKPFpjeAndHsbzRalation = new Dictionary<string, string>();
                            List<Dictionary<InvoiceItemField, string>> spxxs = new List<Dictionary<InvoiceItemField, string>>();
                            // List rows are summarized when present; otherwise the ordinary detail
                            // rows are.
                            if (fpxx.Qdxx == null)
                            {
                                spxxs.AddRange(fpxx.Mxxx);
                            }
                            else
                            {
                                spxxs.AddRange(fpxx.Qdxx);
                            }
                            foreach (Dictionary<InvoiceItemField, string> curSpxx in spxxs)
                            {
                                // Enum.Parse throws on a value that LineNature does not define,
                                // which ends in the catch block. XHQDZK rows are kept out of both
                                // the sums and listRate.
                                LineNature curhxzEnum = (LineNature)Enum.Parse(typeof(LineNature), curSpxx[InvoiceItemField.FPHXZ]);
                                if (curhxzEnum != LineNature.XHQDZK)//如果是折扣行就过滤掉
                                {
                                    string curRate = curSpxx[InvoiceItemField.SLV];
                                    // The raw rate goes into listRate before Get_Rate normalizes
                                    // it, so the later check sees the original text.
                                    listRate.Add(curRate);
                                    // An empty rate skips normalization and is grouped under the
                                    // empty key. A null SLV would make ContainsKey throw and end
                                    // in the catch block.
                                    if (!string.IsNullOrEmpty(curRate))
                                    {
                                        curRate = FieldFormatter.Text2.Get_Rate(curRate, AppConfiguration.ConfigConstants.DefaultPrintCopies);
                                    }
                                    // The two dictionaries always share the same keys. One holds
                                    // the JE total and the other the SE total per normalized rate,
                                    // each accumulated through Add_curAmount. For example, two
                                    // rows at rate A and one at rate B yield two keys, with A's
                                    // amounts combined.
                                    if (batchKPFpjeAndSeRalation.ContainsKey(curRate))
                                    {
                                        batchKPFpjeAndSeRalation[curRate] = FieldFormatter.Text2.Add_curAmount(batchKPFpjeAndSeRalation[curRate], curSpxx[InvoiceItemField.JE]);
                                        batchKPFpjeAndHsbzRalation[curRate] = FieldFormatter.Text2.Add_curAmount(batchKPFpjeAndHsbzRalation[curRate], curSpxx[InvoiceItemField.SE]);
                                    }
                                    else
                                    {
                                        batchKPFpjeAndSeRalation.Add(curRate, curSpxx[InvoiceItemField.JE]);
                                        batchKPFpjeAndHsbzRalation.Add(curRate, curSpxx[InvoiceItemField.SE]);
                                    }
                                }
                            }
                            foreach (string curKey in batchKPFpjeAndSeRalation.Keys)
                            {
                                // Each entry is rate, separator, JE total, separator, SE total,
                                // then ";|". Two distinct rates therefore give two such entries
                                // one after another.
                                mutilINVKind = mutilINVKind + curKey + ResourceStrings.StringLookup.GetString(8970) + batchKPFpjeAndSeRalation[curKey] + ResourceStrings.StringLookup.GetString(8970) + batchKPFpjeAndHsbzRalation[curKey] + ";|";
                            }
                            // The prefix is added only when some non-discount row exists. If every
                            // row is a discount row, the number line carries no summary.
                            if (mutilINVKind != "")
                            {
                                mutilINVKind = ResourceStrings.StringLookup.GetString(21156) + mutilINVKind;
                            }
                        }
                        output.Append(fpxx.fphm + mutilINVKind).Append(LineFeedIndicator.Linefeed);
                        //开票日期标准化输出格式 20140619
                        string strDateTime = Alritec.Framework.Plugin.Core.Util.ToolUtil.FormatDateTime(nowTime).Replace("/", "");
                        // Slashes are removed from the formatted date. Version strings follow,
                        // joined by the 5716 separator used for sub-fields throughout this method.
                        output.Append(strDateTime + ResourceStrings.StringLookup.GetString(5716) + ProductName.innerVersion + ResourceStrings.StringLookup.GetString(5716) + taxCard.StateInfo.DriverVersion).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.gfmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.gfsh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.gfdzdh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.gfyhzh).Append(LineFeedIndicator.Linefeed);
                        // DZFP and JSFP write jqbh in place of CipherVersion, so the line count is
                        // the same either way.
                        if (fpxx.fplx != InvoiceType2.DZFP && fpxx.fplx != InvoiceType2.JSFP)
                        {
                            output.Append(taxCard.CipherVersion).Append(LineFeedIndicator.Linefeed);
                        }
                        else
                        {
                            output.Append(fpxx.jqbh).Append(LineFeedIndicator.Linefeed);
                        }
                        output.Append(fpxx.zyspmc).Append(LineFeedIndicator.Linefeed);
                        string curBSQ = string.Empty;
                        // For slhp the period is fixed at "1" and the UKey query is skipped, so
                        // fpxx.bsq keeps its existing value.
                        if (slhp)
                        {
                            curBSQ = "1";
                        }
                        else
                        {
                            List<int> infoTmp = null;
                            // The device is asked with the invoice type as an integer and kpjh. A
                            // non-zero error code returns the device message itself as the result.
                            string returnMsg = taxCard.GetPeriodCount((int)fpxx.fplx, out infoTmp, fpxx.kpjh);
                            if (Alritec.Framework.Plugin.Core.Util.ToolUtil.GetReturnErrCode(returnMsg) != 0)
                            {
                                logger.Error("调用UKey接口获取剩余发票张数失败：" + returnMsg);
                                return returnMsg;
                            }
                            else if (infoTmp == null)
                            {
                                logger.Error("读取整数卷剩余发票张数报带出来的数据为null");
                                return "获取当前报税期失败，请插入UKey，检查报税期是否正确";
                            }
                            else if (infoTmp.Count < 2)
                            {
                                logger.Error("读取整数卷剩余发票张数报带出来的数据不存在" + infoTmp.Count);
                                return "获取当前报税期失败，请插入UKey，检查报税期是否正确";
                            }
                            // Written back into the caller's record as well as into the output.
                            fpxx.bsq = infoTmp[1];
                            curBSQ = infoTmp[1].ToString();
                        }
                        if (fpxx.fplx == InvoiceType2.ZYFP && fpxx.isRed == true)
                        {
                            // Red ZYFP adds the blue code and the formatted blue number as
                            // sub-fields. int.Parse on a non-numeric blueFphm throws and ends in
                            // the catch block.
                            if (!string.IsNullOrEmpty(fpxx.blueFpdm) && !string.IsNullOrEmpty(fpxx.blueFphm))
                            {
                                curBSQ = (curBSQ + ResourceStrings.StringLookup.GetString(5716) + fpxx.blueFpdm + ResourceStrings.StringLookup.GetString(5716) + string.Format(DEF.INFO_MANY_RED_INVOICENO_LAYOUTSTRING, int.Parse(fpxx.blueFphm)));
                            }
                        }

                        if (fpxx.fplx == InvoiceType2.JSFP)
                        {
                            int _ChengShiMuBan = 0;

                            //取出现有的参数
                            Dictionary<string, int> PrintParameter = Alritec.Framework.Plugin.Core.Util.ToolUtil.GetJsPrintTemplate();
                            // The template index is looked up by dy_mb and defaults to 0 when no
                            // template entry matches.
                            if (PrintParameter.Count > 0 && PrintParameter.ContainsKey(fpxx.dy_mb))
                            {
                                _ChengShiMuBan = PrintParameter[fpxx.dy_mb];
                            }
                            // The index is shifted by one and padded to four digits: 0 becomes
                            // "0001" and 4 becomes "0005".
                            string formatPrintIndex = (_ChengShiMuBan + 1).ToString("0000");

                            // For red JSFP the blue reference is placed before the template index,
                            // so the index is always the last sub-field of the period line.
                            if (fpxx.isRed == true && string.IsNullOrEmpty(fpxx.blueFpdm) == false && string.IsNullOrEmpty(fpxx.blueFphm) == false)
                            {
                                //红票
                                curBSQ = (curBSQ + ResourceStrings.StringLookup.GetString(5716) + fpxx.blueFpdm + ResourceStrings.StringLookup.GetString(5716) + string.Format(DEF.INFO_MANY_RED_INVOICENO_LAYOUTSTRING, int.Parse(fpxx.blueFphm)));
                            }
                            curBSQ = (curBSQ + ResourceStrings.StringLookup.GetString(5716) + formatPrintIndex);
                        }
                        output.Append(curBSQ).Append(LineFeedIndicator.Linefeed);

                        output.Append(fpxx.xfmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfsh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfdzdh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfyhzh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.kpr).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fhr).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.skr).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.bz).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.je).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.se).Append(LineFeedIndicator.Linefeed);
                        // The list marker is chosen by the same Qdxx test that later adds one
                        // separator and raises the expected count from 22 to 23.
                        output.Append((fpxx.Qdxx == null) ? LINEWORD.NOLISTENTRY : LINEWORD.LISTENTRY).Append(LineFeedIndicator.Linefeed);
                        // The row capacity is (byte budget − header bytes) / 252, and 252 is the
                        // sum of the row widths below: 92+40+22+21+21+18+6+18+8+3+3. For example,
                        // a 1,000-byte header leaves 63,000 / 252 = 250 rows.
                        int dNum = 64000;//每次打印大小
                        if (taxCard.IsLargeInvDetail == true)
                        {
                            // With the large-detail flag the budget becomes 4194304 bytes (4 ×
                            // 1024 × 1024).
                            dNum = 4194304;
                        }
                        // 获取打印明细的数量
                        int dataCount = (dNum - Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(output.ToString()))
                            / 252;

                        if (fpxx.Mxxx == null || fpxx.Mxxx.Count <= 0)
                        {
                            // An empty Mxxx is only logged. Building continues and writes no rows.
                            logger.Debug("符合条件的发票Mxxx信息为空");
                        }
                        // curOne is both the printed row number and the counter. Rows past
                        // dataCount are skipped silently while the loop keeps running.
                        int curOne = 1;
                        foreach (Dictionary<InvoiceItemField, string> detailMXXX in fpxx.Mxxx)
                        {
                            if (curOne <= dataCount)
                            {
                                // Rows have no separators; the fixed widths delimit the fields.
                                // Any width change must keep the total equal to the 252 divisor
                                // above.
                                output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.SPMC], 92, true, true));             //输出数据的A-I  0-40占位92  
                                output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.GGXH], 40, true, true));//输出数据的40  规格型号       
                                output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.JLDW], 22, true, true));//输出数据的41  计量单位
                                output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.SL], 21, true, -1, true));//输出数据的42  数量        
                                output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.DJ], 21, true, -1, true));//输出数据的43  单价
                                output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.JE], 18, true, -1, true));//输出数据的44  金额
                                output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.SLV], 6, true, -1, true));//输出数据的45  税率
                                output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.SE], 18, true, -1, true));//输出数据的46  税额
                                // The row number comes from curOne, so it counts written rows, not
                                // positions in the record.
                                output.Append(FieldFormatter.Text2.QZ(curOne.ToString(), 8, true, true));//输出数据的47  发票行号

                                // 输出数据的48 发票行性质
                                output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.FPHXZ], 3, true, true));

                                // 输出数据的49
                                output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.HSJBZ], 3, true, true));
                                curOne++;
                            }
                        }

                        if (fpxx.Qdxx != null)
                        {
                            // One extra separator splits the ordinary rows from the list rows. It
                            // is the 23rd separator in the count check.
                            output.Append(LineFeedIndicator.Linefeed);

                            // This leaves only the unused capacity for list rows. For example,
                            // with capacity 250 and 3 ordinary rows, curOne is 4 and 250 − 4 + 1 =
                            // 247 remain.
                            dataCount = dataCount - curOne + 1;

                            // Unlike Mxxx rows, too many list rows fail the whole build instead of
                            // being cut off.
                            if (fpxx.Qdxx.Count > dataCount)
                            {
                                logger.Error("符合条件的发票【Mxxx == null ?   fpxx.Qdxx.Count = " + fpxx.Qdxx.Count + ResourceStrings.StringLookup.GetString(4892)
                                + dataCount);
                                return ResourceStrings.StringLookup.GetString(21250);
                            }

                            // List row numbering restarts at 1.
                            curOne = 1;
                            foreach (Dictionary<InvoiceItemField, string> detailMXXX in fpxx.Qdxx)
                            {
                                if (curOne <= dataCount)
                                {
                                    output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.SPMC], 92, true, true));             //输出数据的A-I  0-40占位92  
                                    output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.GGXH], 40, true, true));//输出数据的40  规格型号       
                                    output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.JLDW], 22, true, true));//输出数据的41  计量单位
                                    output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.SL], 21, true, -1, true));//输出数据的42  数量        
                                    output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.DJ], 21, true, -1, true));//输出数据的43  单价
                                    output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.JE], 18, true, -1, true));//输出数据的44  金额
                                    output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.SLV], 6, true, -1, true));//输出数据的45  税率
                                    output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.SE], 18, true, -1, true));//输出数据的46  税额
                                    output.Append(FieldFormatter.Text2.QZ(curOne.ToString(), 8, true, true));//输出数据的47  发票行号

                                    // 输出数据的48 发票行性质
                                    output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.FPHXZ], 3, true, true));

                                    // 输出数据的49
                                    output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.HSJBZ], 3, true, true));
                                    curOne++;
                                }
                            }
                        }
                    }
                    else if (fpxx.fplx == InvoiceType2.HYFP)
                    {
                        // The HYFP layout writes 29 header lines in this fixed order, and the
                        // separator check expects exactly that count.
                        output.Append(ResourceStrings.StringLookup.GetString(8266)).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.spfnsrsbh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.cyrnsrsbh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.zgswjgdm).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.zgswjgmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fpdm).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fphm).Append(LineFeedIndicator.Linefeed);

                        string returnMsg = string.Empty;
                        // The control number line is the text delivered through GetInvControlNum's
                        // out parameter.
                        taxCard.GetInvControlNum(out returnMsg, fpxx.kpjh);
                        output.Append(returnMsg).Append(LineFeedIndicator.Linefeed);

                        //开票日期标准化输出格式 20140619
                        string strDateTime = Alritec.Framework.Plugin.Core.Util.ToolUtil.FormatDateTime(nowTime).Replace("/", "");
                        output.Append(strDateTime).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.cyrmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.spfmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.shrmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.shrnsrsbh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fhrmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fhrnsrsbh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.qyd).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.je).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.sLv).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.se).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.czch).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.ccdw).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.skr).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fhr).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.kpr).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.bz).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.yshwxx).Append(LineFeedIndicator.Linefeed);
                        output.Append(taxCard.CipherVersion).Append(LineFeedIndicator.Linefeed);
                        string strRes = string.Empty;
                        // The period query mirrors the shared layout but passes a fixed argument
                        // of 11 instead of the invoice type.
                        if (slhp)
                        {
                            strRes = "1";
                        }
                        else
                        {
                            List<int> infoTmp = null;
                            string strPeriod = taxCard.GetPeriodCount(11, out infoTmp, fpxx.kpjh);
                            if (Alritec.Framework.Plugin.Core.Util.ToolUtil.GetReturnErrCode(strPeriod) != 0)
                            {
                                logger.Error("调用UKey接口获取剩余发票张数失败：" + strPeriod);
                                return strPeriod;
                            }
                            else if (infoTmp == null)
                            {
                                logger.Error("读取整数卷剩余发票张数报带出来的数据为null");
                                return "获取当前报税期失败，请插入UKey，检查报税期是否正确";
                            }
                            else if (infoTmp.Count < 2)
                            {
                                logger.Error("读取整数卷剩余发票张数报带出来的数据不存在" + infoTmp.Count);
                                return "获取当前报税期失败，请插入UKey，检查报税期是否正确";
                            }
                            // Written back into the caller's record, as in the shared layout.
                            fpxx.bsq = infoTmp[1];
                            strRes = infoTmp[1].ToString();
                        }
                        // This branch does not look at isRed; any record with both blue fields
                        // gets the reference. Without them, two empty sub-fields keep later
                        // sub-fields in place, giving period, separator, separator.
                        if (!string.IsNullOrEmpty(fpxx.blueFpdm) && !string.IsNullOrEmpty(fpxx.blueFphm))
                        {
                            strRes = strRes + ResourceStrings.StringLookup.GetString(5716) + fpxx.blueFpdm + ResourceStrings.StringLookup.GetString(5716) + string.Format(DEF.INFO_MANY_RED_INVOICENO_LAYOUTSTRING, int.Parse(fpxx.blueFphm));
                        }
                        else
                        {
                            strRes = strRes + ResourceStrings.StringLookup.GetString(5716) + string.Empty + ResourceStrings.StringLookup.GetString(5716) + string.Empty;
                        }
                        // SE values become one more sub-field, joined by the 6192 separator. Items
                        // with taxes a, b and c give a, sep, b, sep, c.
                        if (fpxx.Mxxx != null && fpxx.Mxxx.Count > 0)
                        {
                            strRes += ResourceStrings.StringLookup.GetString(5716);
                            string taxList = string.Empty;
                            int index = 1;
                            foreach (Dictionary<InvoiceItemField, string> detailMXXX in fpxx.Mxxx)
                            {
                                taxList += detailMXXX[InvoiceItemField.SE];
                                // Comparing index with Count leaves no separator after the last
                                // value.
                                if (index != fpxx.Mxxx.Count)
                                {
                                    taxList += ResourceStrings.StringLookup.GetString(6192);
                                }
                                index++;
                            }
                            strRes += taxList;
                        }
                        output.Append(strRes).Append(LineFeedIndicator.Linefeed);
                        // In this layout zyspmc comes after the period line; in the shared layout
                        // it comes before.
                        output.Append(fpxx.zyspmc).Append(LineFeedIndicator.Linefeed);

                        // 获取打印明细的数量
                        int dataCount = (64000 - Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(output.ToString())) / 150;
                        // Capacity here is (64000 − header bytes) / 150, and 150 is 112 + 8 + 30.
                        // A 2,000-byte header gives 62,000 / 150 = 413 rows. The large-detail flag
                        // replaces this with a flat 10000 rows, not a larger byte budget.
                        if (taxCard.IsLargeInvDetail == true)
                        {
                            dataCount = 10000;
                        }
                        int curOne = 1;
                        foreach (Dictionary<InvoiceItemField, string> detailMXXX in fpxx.Mxxx)
                        {
                            if (curOne <= dataCount)
                            {
                                // Each row is name, row number and amount at fixed widths. Rows
                                // beyond dataCount are skipped without error.
                                output.Append(FieldFormatter.Text2.QZ(detailMXXX[InvoiceItemField.SPMC], 112, true, true));
                                output.Append(FieldFormatter.Text2.QZ(curOne.ToString(), 8, true, true));
                                output.Append(FieldFormatter.Text2.QZLeft(detailMXXX[InvoiceItemField.JE], 30, true, -1, true));
                                curOne++;
                            }
                        }
                    }
                    else if (fpxx.fplx == InvoiceType2.JDCFP)
                    {
                        // The JDCFP layout has 35 header lines and no detail rows, which is why
                        // Mxxx may be null for this type.
                        output.Append(ResourceStrings.StringLookup.GetString(8272)).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.gfsh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfsh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.clsbdh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.zgswjgdm).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.zgswjgmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fpdm).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fphm).Append(LineFeedIndicator.Linefeed);

                        string returnMsg = string.Empty;
                        taxCard.GetInvControlNum(out returnMsg, fpxx.kpjh);
                        output.Append(returnMsg).Append(LineFeedIndicator.Linefeed);

                        //开票日期标准化输出格式 20140619
                        string strDateTime = Alritec.Framework.Plugin.Core.Util.ToolUtil.FormatDateTime(nowTime).Replace("/", "");
                        // The date and version line uses the same format as the shared layout.
                        output.Append(strDateTime + ResourceStrings.StringLookup.GetString(5716) + ProductName.innerVersion + ResourceStrings.StringLookup.GetString(5716) + taxCard.StateInfo.DriverVersion).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.gfmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.cllx).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.cpxh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.cd).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.hgzh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.jkzmsh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.sjdh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.fdjhm).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfdz).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfdh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfyh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xfzh).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.je).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.sLv).Append(LineFeedIndicator.Linefeed);
                        // The invoice-level rate is collected so the final rate and date check
                        // also covers this type.
                        listRate.Add(fpxx.sLv);
                        output.Append(fpxx.se).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.dw).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.xcrs).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.kpr).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.sccjmc).Append(LineFeedIndicator.Linefeed);
                        output.Append(taxCard.CipherVersion).Append(LineFeedIndicator.Linefeed);
                        string strRes = string.Empty;
                        if (slhp)
                        {
                            strRes = "1";
                        }
                        else
                        {
                            List<int> infoTmp = null;
                            // Uses a fixed argument of 12. infoTmp[1] is read once the error code
                            // is zero; a null or one-entry list raises an exception that ends in
                            // the catch block.
                            string strPeriod = taxCard.GetPeriodCount(12, out infoTmp, fpxx.kpjh);
                            if (Alritec.Framework.Plugin.Core.Util.ToolUtil.GetReturnErrCode(strPeriod) != 0)
                            {
                                logger.Error("调用UKey接口获取剩余发票张数失败：" + strPeriod);
                                return strPeriod;
                            }
                            fpxx.bsq = infoTmp[1];
                            strRes = infoTmp[1].ToString();
                        }
                        output.Append(strRes).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.bz).Append(LineFeedIndicator.Linefeed);
                        output.Append(fpxx.sfzhm).Append(LineFeedIndicator.Linefeed);
                        // "0" marks a record flagged isNewJdcfp and "1" marks any other. This is
                        // the 35th line.
                        string strRnpervFlag = "0";
                        if (!fpxx.isNewJdcfp)
                            strRnpervFlag = "1";
                        output.Append(strRnpervFlag).Append(LineFeedIndicator.Linefeed);
                    }

                    string returnResult2 = output.ToString();

                    // Regex.Matches treats Linefeed as a pattern. The count covers the whole text,
                    // detail rows included, so any field value containing the separator changes
                    // the count and fails the check.
                    MatchCollection matchs = Regex.Matches(returnResult2, LineFeedIndicator.Linefeed);

                    #region 【根据发票类型判断匹配个数】
                    // The shared layout writes 22 separators: type, code, number, date, four buyer
                    // lines, cipher or jqbh, zyspmc, period, four seller lines, kpr, fhr, skr, bz,
                    // je, se and the list marker. The separator before list rows makes 23.
                    if ((fpxx.fplx == InvoiceType2.ZYFP || fpxx.fplx == InvoiceType2.PTFP || fpxx.fplx == InvoiceType2.DZFP || fpxx.fplx == InvoiceType2.JSFP)
                        && ((fpxx.Qdxx != null && matchs.Count != 23) || (fpxx.Qdxx == null && matchs.Count != 22)))
                    {
                        logger.Error(ResourceStrings.StringLookup.GetString(21262) + matchs.Count + ResourceStrings.StringLookup.GetString(4892) + 24);
                        returnResult = DEF.INFO_REQUIRED_INVOINCE_DATAERROR;
                    }
                    else if (fpxx.fplx == InvoiceType2.HYFP && matchs.Count != 29)
                    {
                        logger.Error(ResourceStrings.StringLookup.GetString(21262) + matchs.Count + ResourceStrings.StringLookup.GetString(4892) + 30);
                        returnResult = DEF.INFO_REQUIRED_INVOINCE_DATAERROR;
                    }
                    else if (fpxx.fplx == InvoiceType2.JDCFP && matchs.Count != 35)
                    {
                        logger.Error(ResourceStrings.StringLookup.GetString(21262) + matchs.Count + ResourceStrings.StringLookup.GetString(4892) + 35);
                        returnResult = DEF.INFO_REQUIRED_INVOINCE_DATAERROR;
                    }
                    else
                    #endregion
                    {
                        #region 增加对税率的检查报错
                        // Runs only once the separator counts match.
                        foreach (var curRate in listRate)
                        {
                            // The raw rate string is compared with the literal marker, and nowTime
                            // is compared with the fixed cutoff built below.
                            if (curRate == "9等")
                            {
                                DateTime pdDate = new DateTime(2019, 4, 1, 0, 0, 0);
                                // Before the cutoff, the configuration instruction text is
                                // returned as the result and outStr stays empty.
                                if (nowTime < pdDate)
                                {
                                    logger.Error("开票日期" + Alritec.Framework.Plugin.Core.Util.ToolUtil.FormatDateTime(nowTime));
                                    returnResult = "开启《税控菜单》->《配置管理》->《企业信息配置》（Alt+R+B）->《玩转发票》->《商品和服务分类简称编码》后，复选框《是否使用简易编码》改为选中状态，然后保存配置后在点击打印";
                                    return returnResult;
                                }
                                else
                                {
                                    // On or after the cutoff the scan stops, because any further
                                    // matching rate would lead to the same outcome.
                                    break;
                                }
                            }
                        }
                        #endregion
                        // The only place outStr is set. A type outside the three layouts writes
                        // nothing, matches no count check and ends here with success and empty
                        // text.
                        outStr = output.ToString();
                        returnResult = DEF.SUCCESS;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception lands here, such as a missing item field key, a failed int.Parse
                // or Enum.Parse, or a null list. Each is logged with its message and mapped to the
                // single INFO_MANY_INVOICE_ITEM code.
                logger.Error("【日志IHIC135】发票明细最高只能开具8行, 请减少发票明细行" + ex.Message);
                returnResult = DEF.INFO_MANY_INVOICE_ITEM;
            }
            return returnResult;
        }
    }
}
