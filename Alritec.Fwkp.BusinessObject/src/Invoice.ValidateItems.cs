/*
 * Checks an invoice's item lines and related remark text, and separately reads an operation type
 * out of a request byte token. ValidateItems runs a fixed sequence of checks chosen by
 * invoiceType, SpecialType and its flag argument. Most failing checks store a result code in Code,
 * often with a 1-based row number in Params, and return false, while every successful return sets
 * Code to "2406". BuildItemCodes supplies the prefix text that ValidateItems looks for in remark
 * on difference-taxation (CEZS) invoices. The oil-query section calls the public service
 * "InvoiceQueryIsOil" once per line and may rewrite SpecialType, so the field can change as a side
 * effect of validation before ValidateInvoice runs last. ParseOpType stands alone and returns
 * OpType.ER on any failure.
 */
using System;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Service;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// 发票
    /// </summary>
    public partial class Invoice
    {
        #region 根据发票类型检查本发票是否合法
        /******************************************************************************
         * 输出:错误信息,并保存在Code
         * 功能说明:检查本发票是否合法(根据发票类型)
         * *****************************************************************************/
        /// <summary>
        /// 检查发票
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="iLineShift"></param>
        /// <param name="bDigital"></param>
        /// <returns></returns>
        private bool ValidateItems(int flag, int iLineShift = 1, bool bDigital = false)
        {
            // With flag 0 an empty item list is accepted at once. The later Items[0] read in the
            // row-limit section relies on this early return.
            if (flag == 0 && Items.Count == 0)
            {
                Code = "2406";
                return true;
            }

            if (invoiceType == InvoiceType2.HYFP)
            {
                //检测商品名称与公式转换后的商品名称是否相同
                int i;
                // The loop stops at the first item whose Spmc is altered by Format with
                // TaxCodeDigits. If no name changes, i ends equal to Items.Count.
                for (i = 0; i < Items.Count; i++)
                {
                    InvoiceItem sPXX = Items[i];
                    if (!
                        string.Equals(
                        FieldFormatter.Text2.Format(sPXX.Spmc, AppConfiguration.ConfigConstants.TaxCodeDigits, false, true),
                        sPXX.Spmc))
                        break;
                }
                // Rejection needs both a changed name and at least PostalCodeLength + flag items,
                // so with fewer items a changed name is let through. Params carries the 1-based
                // row: i = 2 gives "3".
                if (Items.Count >= AppConfiguration.ConfigConstants.PostalCodeLength + flag && i < Items.Count)
                {
                    Params = new String[] { Convert.ToString(i + 1) };
                    Code = "10034";
                    return false;
                }
            }
            // content is a working copy used only to test whether remark still fits once prefixes
            // are added. remark itself is not modified here.
            string content = remark;

            #region 如果是差额征税,检查发票行上是否有代码
            //如果是差额征税
            if (SpecialType == InvoiceCategory.CEZS)
            {
                // iMaxFlag counts the goods lines (SPXX or SPXX_ZK) seen so far. The limit is
                // flag, plus one when bDigital is set. With flag 1 and bDigital false, the second
                // goods line triggers 10058. Because the checks run line by line, a missing Kce on
                // an earlier line is reported first.
                int iMaxFlag = 0;
                for (int index = 0; index < Items.Count; index++)
                {
                    //如果发票行上代码为空
                    if (String.IsNullOrEmpty(Items[index].Kce))
                    {
                        Params = new String[] { Convert.ToString(index + 1) };
                        Code = "10046";
                        return false;
                    }
                    if (Items[index].GetLineNature() == LineNature.SPXX || Items[index].GetLineNature() == LineNature.SPXX_ZK)
                        iMaxFlag++;
                    if (iMaxFlag > (bDigital ? 1 : 0) + flag)
                    {
                        Code = "10058";
                        return false;
                    }
                }

                //取得差额征收标志
                string CEZS_Flag = BuildItemCodes();
                // The prefix from BuildItemCodes is added only when remark does not already
                // contain it. The combined text must come back unchanged from Format with
                // MaxFileSizeKb, otherwise the result is 10070.
                if (remark.IndexOf(CEZS_Flag) < 0)
                {
                    content = CEZS_Flag + content;

                    if (FieldFormatter.Text2.Format(content, AppConfiguration.ConfigConstants.MaxFileSizeKb, false, false) != content)
                    {
                        Code = "10070";
                        return false;
                    }
                }
            }
            #endregion

            // When dbtsFlag is set, ClientIdentifier is placed in front of whatever content now
            // holds. Under CEZS, both prefixes are therefore tested together.
            if (dbtsFlag && !content.StartsWith(AppConfiguration.ConfigConstants.ClientIdentifier))
            {
                content = AppConfiguration.ConfigConstants.ClientIdentifier + content;           //重新拼接
                if (FieldFormatter.Text2.Format(content, AppConfiguration.ConfigConstants.MaxFileSizeKb, false, false) != content)
                {
                    Code = "10082";
                    return false;
                }
            }

            #region 检查行数是否超过了允许的最大行数
            // Row limits apply only to flag 0. Items.Count + iLineShift - 1 equals Items.Count
            // with the default shift of 1; with shift 3 and 6 items the value is 8, which fails a
            // limit of 8. JSFP, DZFP and HYFP skip their limit for OpType.DJ. ZYFP and PTFP skip
            // it when IsSubmitted, and their limit is 7 with IsQuotaExempt, otherwise 8.
            if (flag == 0)
            {
                //超过了允许的最大行数,剩余行数无法打印的情况
                if (invoiceType == InvoiceType2.JSFP && Items.Count + iLineShift - 1 >= AppConfiguration.ConfigConstants.HeaderFieldCount && operationType != OpType.DJ)
                {
                    this.Params = new String[] { AppConfiguration.ConfigConstants.HeaderFieldCount.ToString() };
                    Code = "10094";
                    return false;
                }
                else if (invoiceType == InvoiceType2.DZFP && Items.Count + iLineShift - 1 >= AppConfiguration.ConfigConstants.MaxConcurrentJobs && operationType != OpType.DJ)
                {
                    this.Params = new String[] { AppConfiguration.ConfigConstants.MaxConcurrentJobs.ToString() };
                    Code = "10106";
                    return false;
                }
                else if (invoiceType == InvoiceType2.HYFP && Items.Count + iLineShift - 1 >= AppConfiguration.ConfigConstants.TaxRateDigits && operationType != OpType.DJ)
                {
                    Code = "10118";
                    return false;
                }
                else if ((invoiceType == InvoiceType2.ZYFP || invoiceType == InvoiceType2.PTFP) && !IsSubmitted && Items.Count + iLineShift - 1 >= (IsQuotaExempt ? 7 : 8))
                {
                    Code = "10130";
                    return false;
                }

                // The first line must not have the nature XJDYZSFPQD.
                if (object.Equals(Items[0].GetLineNature(), LineNature.XJDYZSFPQD))
                {
                    Code = "10142";
                    return false;
                }
            } 
            #endregion

            // Any flag other than 1 ends here with success. The per-line, refund and oil checks
            // below run only for flag 1.
            if (flag != 1)
            {
                Code = "2406";
                return true;
            }

            bool bIsNeedDivide = false;
            // The per-line name, unit and quantity restrictions apply only to ZYFP invoices of the
            // SNY or RLY categories, including their DDZG variants.
            if ((SpecialType == InvoiceCategory.SNY || SpecialType == InvoiceCategory.SNY_DDZG ||
                                SpecialType == InvoiceCategory.RLY || SpecialType == InvoiceCategory.RLY_DDZG)
                && invoiceType == InvoiceType2.ZYFP)
            {
                bIsNeedDivide = true;
            }

            for (int i = 0; i < Items.Count; ++i)
            {
                InvoiceItem sPXX1 = Items[i];
                // The item's own Check decides the code. Params gets the row number first, then
                // the item's ErrorParams, so row index 1 with ErrorParams {"x","y"} yields
                // {"2","x","y"}.
                if (!sPXX1.Check(CheckAmountFlag))
                {
                    Code = sPXX1.GetErrorCode();
                    Params = new string[(sPXX1.ErrorParams.Length + 1)];
                    Params[0] = Convert.ToString(i + 1);
                    Array.ConstrainedCopy(sPXX1.ErrorParams, 0, Params, 1, sPXX1.ErrorParams.Length);
                    return false;
                }

                if (bIsNeedDivide)
                {
                    string spmc = sPXX1.Spmc;
                    // A name containing the label of any other category in InvoiceTypeLabels is
                    // rejected. The label of the current SpecialType is allowed.
                    foreach (InvoiceCategory zyfp_lx in AppConfiguration.ConfigConstants.InvoiceTypeLabels.Keys)
                    {
                        if (zyfp_lx != SpecialType && spmc.IndexOf(AppConfiguration.ConfigConstants.InvoiceTypeLabels[zyfp_lx]) >= 0)
                        {
                            this.Params = new String[] { Convert.ToString(i + 1) };
                            Code = "10154";
                            return false;
                        }
                    }

                    // Goods lines must have JLdw equal to BlankText, and an SL that is non-empty
                    // and differs from BaseResourcePath. Discount and other line natures are
                    // exempt from both rules.
                    if (!string.Equals(sPXX1.JLdw, AppConfiguration.ConfigConstants.BlankText))
                    {
                        if (sPXX1.GetLineNature() == LineNature.SPXX || sPXX1.GetLineNature() == LineNature.SPXX_ZK)
                        {
                            this.Params = new String[] { Convert.ToString(i + 1) };
                            Code = "10166";
                            return false;
                        }
                    }

                    if (sPXX1.SL.Length == 0 || FieldFormatter.Text2.AreEqual(sPXX1.SL, AppConfiguration.ConfigConstants.BaseResourcePath))
                    {
                        if (sPXX1.GetLineNature() == LineNature.SPXX || sPXX1.GetLineNature() == LineNature.SPXX_ZK)
                        {
                            this.Params = new String[] { Convert.ToString(i + 1) };
                            Code = "10178";
                            return false;
                        }
                    }
                }
            }

            #region 退单检查(金额及长度)
            //退单检查
            if (invoiceType == InvoiceType2.ZYFP || invoiceType == InvoiceType2.PTFP)
            {
                // This block runs only when neither AppendBlankRate nor IsSubmitted is set. The
                // first line whose Spmc contains InvoiceTypeSpecialLabel is rejected: with 10190
                // for OpType.DJ unless the invoice is a quota-exempt ZYFP, and with 10202
                // otherwise. After this block, unsubmitted invoices are also capped at 8 lines, or
                // 7 when IsQuotaExempt.
                if (!AppendBlankRate && !IsSubmitted)
                {
                    int m;
                    for (m = 0; m < Items.Count; m++)
                    {
                        if (Items[m].Spmc.IndexOf(AppConfiguration.ConfigConstants.InvoiceTypeSpecialLabel) >= 0)
                            break;
                    }

                    if (m < Items.Count)
                    {
                        if (operationType == OpType.DJ && !(IsQuotaExempt && invoiceType == InvoiceType2.ZYFP))
                        {
                            this.Params = new String[] { Convert.ToString(m + 1) };
                            Code = "10190";
                            return false;
                        }
                        else
                        {
                            this.Params = new String[] { Convert.ToString(m + 1) };
                            Code = "10202";
                            return false;
                        }
                    }
                }
                //退单检查
                if (Items.Count > (IsQuotaExempt ? 7 : 8) && !IsSubmitted)
                {
                    Code = "10214";
                    return false;
                }
            }
            #endregion

            #region   通用定额发票预警
            // For CPY, discount lines (ZKXX) are skipped. Without AppendBlankRate, both JLdw and
            // SL must be non-blank. With it, they must be both blank or both filled.
            if (SpecialType == InvoiceCategory.CPY)
            {
                for (int j = 0; j < Items.Count; j++)
                {
                    if (Items[j].GetLineNature() == LineNature.ZKXX)
                        continue;
                    else
                    {
                        InvoiceItem spc = Items[j];
                        // On a JSFP invoice with AppendBlankRate, an empty SL or Dj clears the
                        // item's JLdw in Items before the pairing check. For example, SL "2" with
                        // an empty Dj leaves JLdw blank and SL filled, so 10226 follows.
                        if (AppendBlankRate && invoiceType == InvoiceType2.JSFP && (spc.SL == string.Empty || spc.Dj == string.Empty))
                        {
                            spc.JLdw = "";
                        }

                        if (!AppendBlankRate && (spc.JLdw.Trim() == string.Empty || spc.SL.Trim() == string.Empty))
                        {
                            Code = "10226";
                            return false;
                        }

                        if (AppendBlankRate && spc.JLdw.Trim() != string.Empty && spc.SL.Trim() == string.Empty)
                        {
                            Code = "10226";
                            return false;
                        }
                        if (AppendBlankRate && spc.JLdw.Trim() == string.Empty && spc.SL.Trim() != string.Empty)
                        {
                            Code = "10226";
                            return false;
                        }
                    }
                }
            }
            #endregion
            #region 油品预警
            else if (!SkipSetup && !softwareCardMode)
            {
                // This branch runs only when SpecialType is not CPY, as the else of that check.
                // Any line whose Flbm the tax card reports as an oil code fails with 10238.
                Alritec.FTaxBase.TaxCard fPCX3 = TaxCardFactory.CreateTaxCard();
                for (int i = 0; i < Items.Count; i++)
                {
                    if (fPCX3.CheckIsOilCode(Items[i].Flbm))
                    {
                        Code = "10238";
                        return false;
                    }
                }
            }
            #endregion

            #region 油品查询校验
            // This section needs SkipXtTypeCheck, one of four invoice types, and HardwareCardMode
            // off. Each line's Spmc is sent to the public service, and element 0 of the reply is
            // compared as a string against "true", "false", "FALSE", "-3", "-4" and "-99".
            if (SkipXtTypeCheck && (invoiceType == InvoiceType2.ZYFP || invoiceType == InvoiceType2.PTFP || invoiceType == InvoiceType2.DZFP || invoiceType == InvoiceType2.JSFP) && !(HardwareCardMode))
            {
                bool bHasOil = true;  //初始值true
                string firstIsOil = "true";
                for (int i = 0; i < Items.Count; i++)
                {
                    InvoiceItem p0 = Items[i];
                    Object[] queryResut = ServiceFactory.InvokePubService(
                                                                        "InvoiceQueryIsOil", new object[] { p0.Spmc }
                                                                        );
                    // A null reply fails the whole validation with 10334.
                    if (queryResut == null)
                    {
                        Code = "10334";
                        return false;
                    }
                    // bHasOil is never reassigned, so the first inner group is always true. The
                    // test therefore reduces to three conditions: the reply is "false", "FALSE",
                    // "-3" or "-4"; AppendBlankRate is off; and SLv matches none of the four
                    // message-table entries in the second group.
                    if ((Object.Equals(queryResut[0], "false") ||
                        Object.Equals(queryResut[0], "FALSE") ||
                        Object.Equals(queryResut[0], "-3") ||
                        Object.Equals(queryResut[0], "-4")) &&
                        !((bHasOil || AppendBlankRate ||
                        FieldFormatter.Text2.AreEqual(p0.SLv, StringResources.MessageTable.AJHOYSOkPT(2462)) ||
                        FieldFormatter.Text2.AreEqual(p0.SLv, StringResources.MessageTable.AJHOYSOkPT(6686)) ||
                        FieldFormatter.Text2.AreEqual(p0.SLv, StringResources.MessageTable.AJHOYSOkPT(6730))) &&
                        (!bHasOil || AppendBlankRate ||
                        FieldFormatter.Text2.AreEqual(p0.SLv, StringResources.MessageTable.AJHOYSOkPT(2462)) ||
                        FieldFormatter.Text2.AreEqual(p0.SLv, StringResources.MessageTable.AJHOYSOkPT(6686)) ||
                        FieldFormatter.Text2.AreEqual(p0.SLv, StringResources.MessageTable.AJHOYSOkPT(2474)) ||
                        FieldFormatter.Text2.AreEqual(p0.SLv, StringResources.MessageTable.AJHOYSOkPT(6730)))))
                    {
                        Code = "10322";
                        return false;
                    }

                    if (Object.Equals(queryResut[0], "-99"))
                    {
                        Code = "10346";
                        return false;
                    }

                    // Any reply other than "true" is also rejected for submitted invoices, for
                    // non-ZYFP invoices, and for the HYSY, JZ_50_15 and CEZS categories, checked
                    // in that order.
                    if (!Object.Equals(queryResut[0], "true"))
                    {
                        if (IsSubmitted)
                        {
                            Code = "10358";
                            return false;
                        }

                        if (invoiceType != InvoiceType2.ZYFP)
                        {
                            Code = "10370";
                            return false;
                        }

                        if (SpecialType == InvoiceCategory.HYSY)
                        {
                            Code = "10382";
                            return false;
                        }

                        if (SpecialType == InvoiceCategory.JZ_50_15 || SpecialType == InvoiceCategory.CEZS)
                        {
                            Code = "10394";
                            return false;
                        }
                    }

                    // The first line's reply becomes the reference, and later lines other than
                    // ZKXX must return the same value. A mismatch where either side is "true"
                    // gives 10418; a mismatch between two other values gives 10406. Later ZKXX
                    // lines also skip the remaining checks for that line.
                    if (i == 0)
                    {
                        firstIsOil = (string)queryResut[0];
                    }
                    else
                    {
                        if (p0.GetLineNature() == LineNature.ZKXX)
                            continue;

                        if (firstIsOil != (string)queryResut[0])
                        {
                            if (Object.Equals(firstIsOil, "true") ||
                                Object.Equals((string)queryResut[0], "true"))
                                Code = "10418";
                            else
                                Code = "10406";
                            this.Params = new String[] { Convert.ToString(i + 1) };
                            return false;
                        }
                    }

                    if (Object.Equals((string)queryResut[0], "true"))
                    {
                        // For "true" lines with AppendBlankRate, SL and JLdw must be both empty or
                        // both set. When both are empty, the line is accepted without the checks
                        // below.
                        if (AppendBlankRate && (p0.SL.Length == 0 ^ p0.JLdw.Length == 0))//单位和税率需要同时为空或者有值                        
                        {
                            this.Params = new String[] { Convert.ToString(i + 1) };
                            Code = "10430";
                            return false;
                        }
                        else if (AppendBlankRate && p0.SL.Length <= 0) //单位和税率需要同时为空或者有值                        
                            continue;
                        // Otherwise SL must be non-empty and differ from BaseResourcePath, and
                        // JLdw must equal EmptyValueText or NotAvailableText; any other JLdw gives
                        // 10454.
                        if (p0.SL.Length == 0 || FieldFormatter.Text2.AreEqual(p0.SL, AppConfiguration.ConfigConstants.BaseResourcePath))
                        {
                            this.Params = new String[] { Convert.ToString(i + 1) };
                            Code = "10442";
                            return false;
                        }
                        else
                        {
                            if (string.Equals(p0.JLdw, AppConfiguration.ConfigConstants.EmptyValueText) ||
                                string.Equals(p0.JLdw, AppConfiguration.ConfigConstants.NotAvailableText))
                                continue;

                            this.Params = new String[] { Convert.ToString(i + 1) };
                            Code = "10454";
                            return false;
                        }
                    }
                }

                // The first line's reply can reclassify SpecialType. "true" turns any of the four
                // XT_ categories into ZYFP, while "false", "FALSE", "-3" and "-4" select XT_YCL,
                // XT_CCP, XT_JSJHJ and XT_CPJGF. With no items, firstIsOil keeps its initial
                // "true". The new value is already in place when ValidateInvoice runs.
                if (string.Equals(firstIsOil, "true") &&
                    (SpecialType == InvoiceCategory.XT_YCL || SpecialType == InvoiceCategory.XT_CCP ||
                    SpecialType == InvoiceCategory.XT_JSJHJ || SpecialType == InvoiceCategory.XT_CPJGF))
                    SpecialType = InvoiceCategory.ZYFP;
                else if (string.Equals(firstIsOil, "false"))
                    SpecialType = InvoiceCategory.XT_YCL;
                else if (string.Equals(firstIsOil, "FALSE"))
                    SpecialType = InvoiceCategory.XT_CCP;
                else if (string.Equals(firstIsOil, "-3"))
                    SpecialType = InvoiceCategory.XT_JSJHJ;
                else if (string.Equals(firstIsOil, "-4"))
                    SpecialType = InvoiceCategory.XT_CPJGF;
            }
            #endregion

            #region 发票整体校验
            // The whole-invoice check runs last. On failure Code is not set here, so it keeps
            // whatever value it held before.
            if (ValidateInvoice())
            {
                Code = "2406";
                return true;
            }
            #endregion
            return false;
        }
        #endregion

        #region 检查请求令牌是否正确
        /******************************************************************************
         * 输入:请求令牌
         * 输出:无
         * 功能说明:检查请求令牌是否正确，正确返回对应OpType,错误返回OpType.ER
         * *****************************************************************************/
        private OpType ParseOpType(byte[] inToken)
        {
            // The result stays OpType.ER unless every step below succeeds.
            OpType opType = OpType.ER;
            string result = "";
            try
            {
                SecretKey.Initialize();
                var encoding = System.Text.Encoding.Unicode;

                // The bytes are decoded as UTF-16 little-endian. The first two characters name the
                // operation, and the rest must be a yyyyMMddHHmmss timestamp, parsed with the
                // current culture.
                result = encoding.GetString(inToken);

                DateTime token_Code = DateTime.ParseExact(result.Substring(2, result.Length - 2), "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                DateTime now = DateTime.Now;

                // The token is accepted only if its timestamp is not later than now and not more
                // than five seconds earlier. A token stamped 12:00:05 passes at 12:00:07 but fails
                // at 12:00:11, and any stamp in the future fails.
                if (!(token_Code.CompareTo(now) > 0 || token_Code.CompareTo(now.AddSeconds(-5)) < 0))
                {
                    // Enum.Parse is case-sensitive here. It also accepts a numeric string, which
                    // maps to the enum value with that number.
                    opType = (OpType)Enum.Parse(typeof(OpType), result.Substring(0, 2), false);
                }
            }
            catch (Exception ex)
            {
                // Input shorter than two characters makes Substring throw, and a malformed
                // timestamp or name makes parsing throw. Every such error is logged with the
                // decoded text, and ER is returned.
                Logger.ErrorFormat("非法的打印请求{0},{1}", result, ex.ToString());
            }

            return opType;
        }
        #endregion

        #region 取表头
        /******************************************************************************
         * 输入:无
         * 输出:表头字符串
         * 功能说明:取表头
         * *****************************************************************************/
        private string BuildItemCodes()
        {
            string str;

            // With AppendBlankRate, the result is DefaultUserAgent followed by fixed
            // customer-field text, whatever SpecialType or the items are.
            if (AppendBlankRate)
                str = AppConfiguration.ConfigConstants.DefaultUserAgent + "客户名称 ,地址 ,开户银行及账号;%7%;";
            else
            {
                string headStr = "";
                if (SpecialType == InvoiceCategory.CEZS)
                {
                    // For CEZS, each non-ZKXX line contributes its Kce, rounded with RoundingMode,
                    // plus "产地|". The final "|" is then cut, and the list is wrapped between
                    // DefaultUserAgent plus a message-table entry and the same fixed suffix. For
                    // example, two lines rounding to 10.00 and 5.00 give "10.00产地|5.00产地" inside
                    // the wrapper.
                    for (int i = 0; i < Items.Count; i++)
                        if (Items[i].GetLineNature() != LineNature.ZKXX)
                            headStr = headStr + FieldFormatter.Text2.RoundNumber(Items[i].Kce, AppConfiguration.ConfigConstants.RoundingMode) + "产地|";
                    if (Items.Count > 0)
                        headStr = AppConfiguration.ConfigConstants.DefaultUserAgent + StringResources.MessageTable.AJHOYSOkPT(5640) + headStr.Substring(0, headStr.Length - 1) + "客户名称 ,地址 ,开户银行及账号;%7%;";
                }
                // Categories other than CEZS, when AppendBlankRate is off, get an empty string, as
                // does CEZS with no items.
                str = headStr;
            }
            return str;
        }
        #endregion

        #region 0发票代码检测
        /************************************************************************
         * 输入:税卡
         ************************************************************************/
        private void ReleaseTaxCard(Alritec.FTaxBase.TaxCard parameter1)
        {
            /*方法被取消*/
        }
        #endregion
    }
}
