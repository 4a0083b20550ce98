/*
 * Builds the sales-list invoice rows as dictionaries keyed by InvoiceItemField and holds text
 * helpers used alongside them. For a submitted invoice, BuildInvoiceItems collapses all goods into
 * one total row, and may fold the discount into it or add a separate discount row. Otherwise it,
 * and GetSavedItems for a submitted invoice, delegate to BuildSummaryRows. The discount row's name
 * comes from GetCommonItemName, which reads the ZKXX items in Items. IsEncodingRoundTripValid
 * checks that text survives a GB2312 round trip. FormatLineSuffix pads text into a margin-sized
 * line, with an optional number.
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
        /// 获取和修改销货清单的值
        /// </summary>
        /// <param name="bHsje">是否按含税金额取值</param>
        /// <returns></returns>
        private List<Dictionary<InvoiceItemField, string>> BuildInvoiceItems(bool bHsje)//销货清单用专票
        {
            // Stays null, and null is returned, when bHsje is false and CanSaveSpxx() is false.
            List<Dictionary<InvoiceItemField, string>> details = null;
            if (bHsje || CanSaveSpxx())
            {
                if (IsSubmitted)     //如果是汇总清单的话，只保存一行物资
                {
                    details = new List<Dictionary<InvoiceItemField, string>>();
                    Dictionary<InvoiceItemField, string> detail = new Dictionary<InvoiceItemField, string>();
                    // AppendBlankRate takes the whole-invoice totals (GetHjJe/GetHjSe) and skips
                    // all discount handling below. Otherwise the goods-only totals
                    // (GetSpHjJe/GetSpHjSe) are used, and the discount is merged or appended
                    // afterwards. bHsje picks tax-inclusive or tax-exclusive amounts.
                    if (AppendBlankRate)
                    {
                        detail.Add(InvoiceItemField.SPMC, ConfigConstants.LicenseFileName);
                        detail.Add(InvoiceItemField.FPHXZ, LineNature.XJDYZSFPQD.ToString(ResourceStrings.StringLookup.Get(8964)));
                        detail.Add(InvoiceItemField.JE, (bHsje ? GetHjJe() : GetHjJeNotHs()));
                        detail.Add(InvoiceItemField.SE, GetHjSe());
                    }
                    else
                    {
                        detail.Add(InvoiceItemField.SPMC, ConfigConstants.ConfigFileName);
                        detail.Add(InvoiceItemField.FPHXZ, LineNature.XJXHQD.ToString(ResourceStrings.StringLookup.Get(8964)));
                        detail.Add(InvoiceItemField.JE, (bHsje ? GetSpHjJe() : GetSpHjJeNotHs()));
                        detail.Add(InvoiceItemField.SE, GetSpHjSe());
                    }
                    // The remaining keys are filled with fixed values so the row carries every
                    // field. None of them overlaps the four added in the branch above, so
                    // Dictionary.Add never meets a duplicate key.
                    detail.Add(InvoiceItemField.SPBH, "");
                    detail.Add(InvoiceItemField.SPSM, "");
                    detail.Add(InvoiceItemField.GGXH, "");
                    detail.Add(InvoiceItemField.JLDW, "");
                    detail.Add(InvoiceItemField.SL, "");
                    detail.Add(InvoiceItemField.DJ, "");
                    detail.Add(InvoiceItemField.SLV, taxRateText);
                    // The flag is written as "1" or "0" from CheckAmountFlag, unlike the discount
                    // row, which always writes "0".
                    detail.Add(InvoiceItemField.HSJBZ, (CheckAmountFlag ? "1" : "0"));
                    detail.Add(InvoiceItemField.FLBM, "");
                    detail.Add(InvoiceItemField.XSYH, "0");
                    detail.Add(InvoiceItemField.YHSM, "");
                    detail.Add(InvoiceItemField.BMJC, "");
                    string LSLVBS = "";         //判断首行的优惠税率标识
                    // The Lslvbs marker is carried over only when the tax rate text is non-empty
                    // and ValueEquals the configured value, and only if every item shares it. For
                    // example, items with "1","1" give "1", and items with "1","1","2" give "".
                    // Empty Items leaves "".
                    if (!string.IsNullOrEmpty(taxRateText) && FieldFormatter.Text2.ValueEquals(taxRateText, ConfigConstants.BaseResourcePath))
                    {
                        for (int i = 0; i < Items.Count; i++)
                        {
                            if (i == 0) { 
                                LSLVBS = Items[i].Lslvbs; }
                            else if (!Items[i].Lslvbs.Equals(LSLVBS)) { 
                                LSLVBS = ""; 
                                break; 
                            }
                        }
                    }
                    detail.Add(InvoiceItemField.LSLVBS, LSLVBS);
                    detail.Add(InvoiceItemField.KCE, "");

                    details.Add(detail);
                    // Discount handling applies only to the goods-total variant.
                    if (!AppendBlankRate)
                    {
                        if (!string.IsNullOrEmpty(discountText))
                        {
                            // When discountText is set, the discount amount and tax are added into
                            // the single row's JE and SE with AddAmounts. Each key is removed
                            // before being re-added, because Dictionary.Add throws on an existing
                            // key.
                            string src = details[0][InvoiceItemField.JE];
                            details[0].Remove(InvoiceItemField.JE);
                            details[0].Add(InvoiceItemField.JE, FieldFormatter.Text2.AddAmounts(src, (bHsje ? GetSpZkJe() : GetSpZkJeNotHs())));

                            string src1 = details[0][InvoiceItemField.SE];
                            details[0].Remove(InvoiceItemField.SE);
                            details[0].Add(InvoiceItemField.SE, FieldFormatter.Text2.AddAmounts(src1, GetSpZkSe()));
                        }
                        else
                        {
                            // Without discountText, a separate discount row is appended, but only
                            // when ZKXX items exist, since GetCommonItemName returns "" if there
                            // are none. That row uses the same amount source as the total row,
                            // selected by bHsje.
                            string remarkZK = GetCommonItemName();
                            if (remarkZK.Length > 0)
                            {
                                details.Add(new Dictionary<InvoiceItemField, string>
                                    {
                                        {InvoiceItemField.SPMC, remarkZK},        // 商品名称
                                        {InvoiceItemField.SPBH, ""},   // 商品编号
                                        {InvoiceItemField.SPSM, ""},
                                        {InvoiceItemField.GGXH, ""}, // 规格型号
                                        {InvoiceItemField.JLDW, ""}, // 计量单位
                                        {InvoiceItemField.SL, ""},  // 数量
                                        {InvoiceItemField.DJ, ""}, // 单价
                                        {InvoiceItemField.SLV, taxRateText}, // 税率
                                        {InvoiceItemField.JE, (bHsje ? GetSpZkJe() : GetSpZkJeNotHs())},  // 金额
                                        {InvoiceItemField.SE, GetSpZkSe()},  // 税额
                                        {InvoiceItemField.FPHXZ, LineNature.XHQDZK.ToString(ResourceStrings.StringLookup.Get(8964))},
                                        {InvoiceItemField.HSJBZ, "0"},
                                        {InvoiceItemField.FLBM, ""}, // 分类编码
                                        {InvoiceItemField.XSYH, "0"}, // 优惠政策标识
                                        {InvoiceItemField.YHSM, ""},
                                        {InvoiceItemField.LSLVBS, ""},
                                        {InvoiceItemField.KCE, ""},
                                        {InvoiceItemField.BMJC, ""}
                                    });
                            }
                        }
                    }

                }
                else
                {
                    // For an invoice that is not submitted, the rows come from BuildSummaryRows.
                    details = BuildSummaryRows(bHsje);
                }
            }

            return details;

        }

        /// <summary>
        /// 获取已保存的销货清单的值
        /// </summary>
        private List<Dictionary<InvoiceItemField, string>> GetSavedItems(bool bHsje) //销货清单,红字专票用的
        {
            List<Dictionary<InvoiceItemField, string>> details = null;
            // Unlike BuildInvoiceItems, there is no bHsje bypass here. Rows are returned only when
            // CanSaveSpxx() holds and the invoice is submitted, and null in every other case.
            if (CanSaveSpxx())
            {
                if (IsSubmitted)
                {
                    details = BuildSummaryRows(bHsje);
                }
                else
                {
                    details = null;
                }
            }

            return details;

        }
        /// <summary>
        /// 校验发票明文
        /// </summary>
        /// <param name="dmyw">待编码的明文</param>
        /// <param name="dmww">用于比较的文本</param>
        /// <param name="strFuncName">调用方名称</param>
        private bool IsEncodingRoundTripValid(String dmyw, String dmww, String strFuncName)
        {
            
            // Characters that GB2312 cannot represent are replaced during encoding, so the decoded
            // string differs from the input. The result is compared with dmww, not with dmyw, and
            // a mismatch is logged with the caller's name before returning false.
            Byte[] myBytes = Encoding.GetEncoding("GB2312").GetBytes(dmyw);
            string dmywgb = Encoding.GetEncoding("GB2312").GetString(myBytes);
            if (dmywgb != dmww)
            {
                Logger.Debug(ResourceStrings.StringLookup.Get(9984) + strFuncName);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Pads o to ConfigConstants.PrintMarginMm - 2 with the looked-up filler text. When p is 0,
        /// 1 or negative, no number is written. When p is above 1, p is placed between two
        /// looked-up strings ahead of the padded text, and both forms end with the same looked-up
        /// suffix.
        /// </summary>
        private string FormatLineSuffix(string o, int p)
        {
            string retval;

            if (p<=1)
            {
                retval = ResourceStrings.StringLookup.Get(10016)
                    + FieldFormatter.Text2.PadText(o, ResourceStrings.StringLookup.Get(9998), ConfigConstants.PrintMarginMm - 2)
                    + ResourceStrings.StringLookup.Get(10008);
            }
            else
            {
                retval = new StringBuilder(ResourceStrings.StringLookup.Get(9102))
                    .Append(p)
                    .Append(ResourceStrings.StringLookup.Get(9090))
                    .Append(FieldFormatter.Text2.PadText(o, ResourceStrings.StringLookup.Get(9998), ConfigConstants.PrintMarginMm - 2))
                    .Append(ResourceStrings.StringLookup.Get(10008))
                    .ToString();
                
            }

            return retval;
        }

        private string GetCommonItemName()
        {
            string returnStr = "";
            // Only items whose line nature is ZKXX are examined, and all other items are skipped.
            foreach (InvoiceItem o in Items)
            {
                if (o.GetLineNature() == LineNature.ZKXX)
                {
                    // Keeps the name from its last '*' onward, with the '*' included. For example,
                    // "*A*B" gives "*B".
                    string FormatSPMC = o.Spmc.Substring(o.Spmc.LastIndexOf("*")); //名称格式化

                    if (returnStr.Length == 0)    //首次赋值
                    {
                        returnStr = FormatSPMC;
                        continue;

                    }
                    else if (!returnStr.Equals(FormatSPMC))  //名称不相同则只返回折扣额
                    {
                        string retValue = @"*折扣额*";
                        return retValue;

                    }

                }


            }

            // No discount items means "", which tells BuildInvoiceItems to add no discount row.
            if (returnStr.Length == 0)
            {
                return returnStr;
            }

            // A shared name is appended to the label. For example, "*B" gives "*折扣额**B", with two
            // asterisks because the kept part starts with '*'.
            return new StringBuilder().Append("*折扣额*").Append(returnStr).ToString();
        }
    }
}
