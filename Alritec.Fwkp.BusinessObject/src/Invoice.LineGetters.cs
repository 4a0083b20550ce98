/*
 * Reads the invoice's item lines in several ways: it totals tax over goods and discounted-goods
 * lines, totals amount and tax over discount lines, turns one item or all items into field
 * dictionaries or one joined string, assembles a rate text from configured lists by invoice type
 * and charge mode, and builds discount text. Totals are kept as strings and summed with
 * FieldFormatter.Text2.Add, starting from AppConfiguration.ConfigConstants.BaseResourcePath. Many
 * methods report their outcome through the shared Code property and return null on failure, so
 * callers must read Code after a null. GetZke and GetZkLv both depend on GetZkSpJe, which sums the
 * amounts of count lines ending at index and going backward. CheckAmountFlag and SpecialType
 * decide whether tax-inclusive amounts or plain Je values are used.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alritec.Fwkp.BusinessObject
{
    /**
     * 发票对象类
     * @file: BusinessObject/Invoice.cs
     * @namespace: Alritec.Fwkp.BusinessObject
     */

    public partial class Invoice
    {

        #region 公有方法
        /**
        * 计算商品行的合计税额
        * @param: 
        * @return: string 商品行税额合计
       */
        public string GetSpHjSe()
        {
            // Sums Se over every line whose nature is SPXX or SPXX_ZK, skipping lines with an
            // empty Se; with no matching lines the seed value is returned unchanged.
            string result = AppConfiguration.ConfigConstants.BaseResourcePath;
            foreach (InvoiceItem spxx in Items)
            {
                if ((spxx.GetLineNature() == LineNature.SPXX || spxx.GetLineNature() == LineNature.SPXX_ZK) && spxx.Se.Length > 0)
                {
                    result = FieldFormatter.Text2.Add(result, spxx.Se);
                }
            }
            return result;
        }

        /// <summary>
        /// 取得指定索引商品行的打印信息
        /// </summary>
        /// <param name="index">商品行索引</param>
        /// <returns></returns>
        public Dictionary<InvoiceItemField, string> GetSpxx(int index)
        {
            #region 变量
            Dictionary<InvoiceItemField, string> hashtable = null;
            InvoiceItem spxx = null;
            #endregion
            #region 校验参数合法性
            // An index beyond the last item sets Code and returns null; e.g. with 3 items, index 3
            // fails while index 2 proceeds.
            if (index > Items.Count - 1)
            {
                Code = ResourceStrings.StringLookup.GetString(8214);
                return null;
            }
            #endregion

            #region 转换商品列表到打印明细
            hashtable = new Dictionary<InvoiceItemField, string>();
            spxx = Items[index];
            string separator = ResourceStrings.StringLookup.GetString(7318);
            // When the line has a Bmjc, the name becomes separator + Bmjc + separator + Spmc, so
            // the short code is wrapped by the looked-up separator; otherwise Spmc alone is used.
            hashtable.Add(InvoiceItemField.SPMC, spxx.Bmjc != String.Empty ? separator + spxx.Bmjc + separator + spxx.Spmc : spxx.Spmc);
            hashtable.Add(InvoiceItemField.SPBH, spxx.Spbh);
            hashtable.Add(InvoiceItemField.XTHASH, spxx.XTHash);
            hashtable.Add(InvoiceItemField.SPSM, spxx.Spsm);
            hashtable.Add(InvoiceItemField.GGXH, spxx.Ggxh);
            hashtable.Add(InvoiceItemField.JLDW, spxx.JLdw);
            hashtable.Add(InvoiceItemField.SL, spxx.SL);
            // For the HYSY category the price is always tax-inclusive and the amount always the
            // plain Je; for other categories CheckAmountFlag switches amount and price together,
            // either both tax-inclusive or Je with the tax-exclusive price.
            if (SpecialType == InvoiceCategory.HYSY)
            {
                hashtable.Add(InvoiceItemField.DJ, spxx.GetTaxInclusivePrice());
                hashtable.Add(InvoiceItemField.JE, spxx.Je);
            }
            else
            {
                hashtable.Add(InvoiceItemField.JE, CheckAmountFlag ? spxx.GetTaxInclusiveAmount() : spxx.Je);
                hashtable.Add(InvoiceItemField.DJ, CheckAmountFlag ? spxx.GetTaxInclusivePrice() : spxx.GetTaxExclusivePrice());
            }
            hashtable.Add(InvoiceItemField.SLV, spxx.SLv);
            hashtable.Add(InvoiceItemField.SE, spxx.Se);
            // The line nature is formatted with a format string from the resource lookup rather
            // than with its default enum name.
            hashtable.Add(InvoiceItemField.FPHXZ, spxx.GetLineNature().ToString(ResourceStrings.StringLookup.GetString(8964)));
            hashtable.Add(InvoiceItemField.FLBM, spxx.Flbm);
            hashtable.Add(InvoiceItemField.XSYH, spxx.Xsyh);
            hashtable.Add(InvoiceItemField.YHSM, spxx.Yhsm);
            hashtable.Add(InvoiceItemField.LSLVBS, spxx.Lslvbs);
            hashtable.Add(InvoiceItemField.KCE, spxx.Kce);
            hashtable.Add(InvoiceItemField.BMJC, spxx.Bmjc);
            return hashtable;
            #endregion
        }

        /// <summary>
        /// Returns the rows built by BuildSummaryRows with its flag set to true.
        /// </summary>
        public List<Dictionary<InvoiceItemField, string>> GetSpxxs()
        {
            List<Dictionary<InvoiceItemField, string>> dic = BuildSummaryRows(true);
            return dic;
        }
        /// <summary>
        /// Joins each item's ToString output in list order with no separator; an empty Items list
        /// gives an empty string.
        /// </summary>
        public string GetSpxxString()
        {
            StringBuilder sbsplitspxx = new StringBuilder();
            foreach (InvoiceItem spxx in Items)
            {
                sbsplitspxx.Append(spxx.ToString());
            }
            return sbsplitspxx.ToString();
        }

        /**
        * 计算折扣行的总金额
        * @param: 
        * @return: string
       */
        public string GetSpZkJe()
        {
            // Sums only ZKXX lines with a non-empty Je; under CheckAmountFlag, outside HYSY, the
            // tax-inclusive amount is added instead of Je, the same choice GetZkSpJe makes per
            // line.
            string str = AppConfiguration.ConfigConstants.BaseResourcePath;
            foreach (InvoiceItem spx in Items)
            {
                if (spx.GetLineNature() == LineNature.ZKXX && spx.Je.Length > 0)
                {
                    str = CheckAmountFlag && (SpecialType != InvoiceCategory.HYSY) ? FieldFormatter.Text2.Add(str, spx.GetTaxInclusiveAmount()) : FieldFormatter.Text2.Add(str, spx.Je);
                }
            }
            return str;
        }

        /// <summary>
        /// 返回发票的折扣行金额(不区分含税标志)
        /// </summary>
        /// <returns></returns>
        public string GetSpZkJeNotHs()
        {
            // Same filter as GetSpZkJe, but always adds Je, ignoring CheckAmountFlag and
            // SpecialType.
            string str = AppConfiguration.ConfigConstants.BaseResourcePath;
            foreach (InvoiceItem spx in Items)
            {
                if (spx.GetLineNature() == LineNature.ZKXX && spx.Je.Length > 0)
                {
                    str = FieldFormatter.Text2.Add(str, spx.Je);
                }
            }
            return str;
        }

        /**
        * 计算折扣行的合计税额
        * @param: 
        * @return: string
       */
        public string GetSpZkSe()
        {
            // Totals Se over ZKXX lines with a non-empty Se, the discount-line counterpart of
            // GetSpHjSe.
            string str = AppConfiguration.ConfigConstants.BaseResourcePath;
            foreach (InvoiceItem spx in Items)
            {
                if (spx.GetLineNature() == LineNature.ZKXX && spx.Se.Length > 0)
                {
                    str = FieldFormatter.Text2.Add(str, spx.Se);
                }
            }
            return str;
        }

        /**
        * 返回税率信息
        * @param: 
        * @return: string
       */
        public string GetSqSLv()
        {
            // strRowID feeds the first part of the result and strRowTax its tail; both start
            // empty, so a type matching no case (such as ZZSFP) gets only what the later steps
            // add.
            List<string> strRowID = new List<string>();
            List<string> strRowTax = new List<string>();
            InvoiceType2 fplxZdy = this.invoiceType;

            // Relies on the enum order: types at or below JDCFP go through the switch, and the
            // rest are checked only for JSFP and DZFP.
            if (fplxZdy <= InvoiceType2.JDCFP)
            {
                switch (fplxZdy)
                {
                    // Only ZYFP and PTFP set strRowTax; for every other type it stays empty, so
                    // the tail part built later is empty too.
                    case InvoiceType2.ZYFP:
                        strRowID = AppConfiguration.ConfigConstants.PendingItems;
                        strRowTax = AppConfiguration.ConfigConstants.SkippedItems;
                        break;
                    case InvoiceType2.ZZSFP:
                        break;
                    case InvoiceType2.PTFP:
                        strRowID = AppConfiguration.ConfigConstants.ErrorMessages;
                        strRowTax = AppConfiguration.ConfigConstants.FailedItems;
                        break;
                    default:
                        // The inner switch covers HYFP and JDCFP, which set only strRowID; any
                        // other type reaching it keeps both lists empty.
                        switch (fplxZdy)
                        {
                            case InvoiceType2.HYFP:
                                strRowID = AppConfiguration.ConfigConstants.ExcludedItems;
                                break;
                            case InvoiceType2.JDCFP:
                                strRowID = AppConfiguration.ConfigConstants.WarningMessages;
                                break;
                        }
                        break;
                }
            }
            else
            {
                if (fplxZdy == InvoiceType2.JSFP)
                {
                    strRowID = AppConfiguration.ConfigConstants.InfoMessages;
                }
                else if (fplxZdy == InvoiceType2.DZFP)
                {
                    strRowID = AppConfiguration.ConfigConstants.ImportedFileNames;
                }
            }

            StringBuilder sb = new StringBuilder();
            // The looked-up separator goes between entries, never before the first; e.g. entries
            // a, b, c give a + sep + b + sep + c.
            for (int i = 0; i < strRowID.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(8970));
                }
                sb.Append(strRowID[i]);
            }

            // For JDCFP, DZFP and JSFP with AppendBlankRate set, one more looked-up entry is
            // appended after the list.
            if (this.AppendBlankRate == true && (this.invoiceType == InvoiceType2.JDCFP || this.invoiceType == InvoiceType2.DZFP || this.invoiceType == InvoiceType2.JSFP))
            {
                sb.Append(ResourceStrings.StringLookup.GetString(8976));
            }
            // A joining string is added only when both lists are non-empty, which the switch
            // allows only for ZYFP or PTFP.
            if (strRowID.Count > 0 && strRowTax.Count > 0)
            {
                sb.Append(ResourceStrings.StringLookup.GetString(7000));
            }
            string str = sb.ToString();
            // Depending on ChargeMode, looked-up substrings are removed from the first part only;
            // the tail is appended afterwards, so these removals never touch it.
            if (this.ChargeMode == ResourceStrings.StringLookup.GetString(486))
            {
                str = str.Replace(ResourceStrings.StringLookup.GetString(2462), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(6686), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(2474), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(9030), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(9042), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(9054), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(9066), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(2486), "");
            }
            else if (this.ChargeMode == ResourceStrings.StringLookup.GetString(438))
            {
                str = str.Replace(ResourceStrings.StringLookup.GetString(6730), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(2498), "");
                str = str.Replace(ResourceStrings.StringLookup.GetString(2510), "");
            }

            sb = new StringBuilder();
            for (int i = 0; i < strRowTax.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(8970));
                }
                sb.Append(strRowTax[i]);
            }
            // The tail built from strRowTax is appended through the StringBuilder's ToString.
            str = str + sb;

            // For this charge mode one more substring is removed, this time from the whole string
            // including the tail.
            if (this.ChargeMode == ResourceStrings.StringLookup.GetString(438))
            {
                str = str.Replace(ResourceStrings.StringLookup.GetString(9076), "");
            }
            return str;
        }
        #endregion

        #region 折扣方法
        /// <summary>
        /// 根据商品名称解析折扣信息
        /// </summary>
        /// <param name="text">折扣描述字符串</param>
        /// <returns>长度为2的数组，解析失败时返回null</returns>
        public string[] GetZkBySpmc(string text)
        {
            // Finds an opening marker, a closing marker and a prefix marker in text; the value is
            // the text between the opening and closing markers. Any exception, such as a null text
            // or marker positions that make Substring throw, is caught and returns null.
            try
            {
                int openIndex = text.IndexOf(ResourceStrings.StringLookup.GetString(9090));
                int closeIndex = text.IndexOf(ResourceStrings.StringLookup.GetString(9096));
                int openIndex2 = text.IndexOf(ResourceStrings.StringLookup.GetString(9090));
                int prefixIndex = text.IndexOf(ResourceStrings.StringLookup.GetString(9102));
                string value = text.Substring(openIndex + 1, closeIndex - openIndex2 - 1);
                // When the prefix marker sits at position 0, the label is the text from position 4
                // up to the opening marker, e.g. an opening marker at 9 gives the 5 characters at
                // positions 4 to 8; otherwise a fixed looked-up label is used.
                string label = ((prefixIndex == 0) ? text.Substring(4, openIndex - 4) : ResourceStrings.StringLookup.GetString(486));
                return new string[]
			{
				value,
				label
			};
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据商品名称及商品在list中索引获取折扣信息
        /// </summary>
        /// <param name="text">折扣描述字符串</param>
        /// <param name="index">在列表中的索引</param>
        /// <returns>长度为2的数组，解析失败时返回null</returns>
        public string[] GetZkBySpmc(string text, int index)
        {
            try
            {
                // With an empty discountText, text is parsed exactly as in the one-argument
                // overload; otherwise the SLv of the line at index is returned with the fixed
                // label, and an out-of-range index is caught and yields null.
                if (string.IsNullOrEmpty(discountText))
                {
                    int openIndex = text.IndexOf(ResourceStrings.StringLookup.GetString(9090));
                    int closeIndex = text.IndexOf(ResourceStrings.StringLookup.GetString(9096));
                    int openIndex2 = text.IndexOf(ResourceStrings.StringLookup.GetString(9090));
                    int prefixIndex = text.IndexOf(ResourceStrings.StringLookup.GetString(9102));
                    string value = text.Substring(openIndex + 1, closeIndex - openIndex2 - 1);
                    string label = ((prefixIndex == 0) ? text.Substring(4, openIndex - 4) : ResourceStrings.StringLookup.GetString(486));
                    return new string[]
				{
					value,
					label
				};
                }
                return new string[]
			{
				Items[index].SLv,
				ResourceStrings.StringLookup.GetString(486)
			};
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 根据商品名称和折扣金额组成折扣字符串
        /// </summary>
        /// <param name="index">List的索引</param>
        /// <param name="count">折扣行数</param>
        /// <param name="text">折扣描述字符串</param>
        /// <returns>组成后的折扣字符串</returns>
        public string GetZke(int index, int count, string text)
        {
            // The text is first cut to a configured length, then refused with Code set if it
            // contains a looked-up substring.
            text = FieldFormatter.Text2.Left(text, AppConfiguration.ConfigConstants.PrintMarginMm);
            if (FieldFormatter.Text2.ContainsText(text, ResourceStrings.StringLookup.GetString(9114), false))
            {
                Code = ResourceStrings.StringLookup.GetString(9132);
                return null;
            }
            // A null from GetZkSpJe is passed on with the Code it set; on success Code is set and
            // the truncated text is joined with the summed amount and trimmed.
            var zkByShP = GetZkSpJe(index, count);
            if (zkByShP != null)
            {
                Code = ResourceStrings.StringLookup.GetString(2406);
                return FieldFormatter.Text2.TrimText(FieldFormatter.Text2.JoinAmount(FieldFormatter.Text2.Left(text, AppConfiguration.ConfigConstants.PrintMarginMm), zkByShP, AppConfiguration.ConfigConstants.RoundingMode));
            }
            return null;
        }

        /// <summary>
        /// 根据商品名称和折扣金额组成折扣税率字符串
        /// </summary>
        /// <param name="index">List的索引</param>
        /// <param name="count">折扣行数</param>
        /// <param name="text">折扣描述字符串</param>
        /// <returns>组成后的折扣税率字符串</returns>
        public string GetZkLv(int index, int count, string text)
        {
            // If the summed amount cannot be built, null is returned and GetZkSpJe's Code is kept;
            // the text is then refused when it already contains that amount string.
            var zkByShp = GetZkSpJe(index, count);
            if (zkByShp == null)
            {
                return null;
            }
            text = FieldFormatter.Text2.TrimText(FieldFormatter.Text2.Left(text, AppConfiguration.ConfigConstants.RoundingMode));
            if (FieldFormatter.Text2.ContainsText(text, zkByShp, false))
            {
                Code = ResourceStrings.StringLookup.GetString(7466);
                return null;
            }
            Code = ResourceStrings.StringLookup.GetString(2406);
            // Otherwise the truncated text and the amount are combined by JoinRate after Code is
            // set.
            return FieldFormatter.Text2.JoinRate(FieldFormatter.Text2.Left(text, AppConfiguration.ConfigConstants.RoundingMode), zkByShp, AppConfiguration.ConfigConstants.PrintMarginMm);
        }

        /// <summary>
        /// 从设定的折扣行数计算获得指定折扣行的折扣金额
        /// </summary>
        /// <param name="index">List的索引</param>
        /// <param name="count">折扣行数</param>
        /// <returns></returns>
        public string GetZkSpJe(int index, int count)
        {
            // Discount sums are refused outright while AppendBlankRate is set.
            if (AppendBlankRate)
            {
                Code = ResourceStrings.StringLookup.GetString(7370);
                return null;
            }
            if (count < 1 || count > index + 1 || Items.Count == 0)
            {
                Code = ResourceStrings.StringLookup.GetString(7382);
                return null;
            }
            var str = AppConfiguration.ConfigConstants.BaseResourcePath;
            for (var j = 0; j < count; j++)
            {
                var ind = index - j;
                if (ind >= 0 && ind < Items.Count)
                {
                    // Any in-range line with an empty Je aborts the whole sum with its own Code.
                    if (String.IsNullOrEmpty(Items[ind].Je))
                    {
                        Code = ResourceStrings.StringLookup.GetString(9144);
                        return null;
                    }
                    if (CheckAmountFlag && SpecialType != InvoiceCategory.HYSY)
                    {
                        str = FieldFormatter.Text2.Add(Items[ind].GetTaxInclusiveAmount(), str);
                    }
                    else
                    {
                        str = FieldFormatter.Text2.Add(Items[ind].Je, str);
                    }
                }
            }
            // A total still equal to the seed value, for example when every visited index was past
            // the end of Items, is treated as failure: Code is set and null returned.
            if (FieldFormatter.Text2.AreEqual(str, AppConfiguration.ConfigConstants.BaseResourcePath))
            {
                Code = ResourceStrings.StringLookup.GetString(7382);
                return null;
            }
            return str;
        }
        #endregion
    }
}
