/*
 * Reads a server XML reply about changed enterprise parameters and copies its values into shared
 * static fields on FormMain and this class, into the caller's BGXXModel, into the class-level
 * industry-application lists, and into the caller's invoice list. It first takes a few
 * document-wide values such as version numbers and a flag, then walks the direct children of the
 * first BD element, handling each child through one long else-if chain keyed on element name. Each
 * "new value" branch stores a label, the raw value and sometimes a display text, and adds one to
 * the static counter bgxx_nmuber_qycstb. The matching "old value" branch stores only the previous
 * value and its display text, without counting. The counter is reset at the start, so after the
 * call it holds the number of changed items found in this document.
 */
using Alritec.Framework.MainForm;
using Alritec.FrameWork.MainForm.Wsbg;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Alritec.FrameWork.MainForm.Wsbg
{
    public partial class WsbgClientAndServer
    {
        #region open_BGXX

        /// <summary>
        /// 解析返回的变更信息内容
        /// </summary>
        public static void AnalyzeFromServer_BGXX_QYCSTB(XmlDocument xmlDocument,ref Alritec.Framework.MainForm.Wsbg.BGXXModel bgxxModel,ref List<FpModel> fpmodelList)
        {
            //计数清零
            bgxx_nmuber_qycstb = 0;
            //版本号
            XmlNodeList nodeList_BBH = xmlDocument.GetElementsByTagName("BBH");
            // BBH is copied whenever the element exists, even if its text is empty, so an empty
            // BBH overwrites any earlier FormMain.SSFLBF_BBH with an empty string.
            if (nodeList_BBH.Count > 0)
            {
                FormMain.SSFLBF_BBH = nodeList_BBH[0].InnerText;
            }

            XmlNodeList nodeList_QYSJ = xmlDocument.GetElementsByTagName("QYSJ");//企业数据
            // Unlike BBH, an empty QYSJ is skipped, so FormMain.SSFLBF_QYSJ keeps its earlier
            // value when the reply carries the tag with no text.
            if (nodeList_QYSJ.Count > 0 && !string.IsNullOrEmpty(nodeList_QYSJ[0].InnerText))
            {
                FormMain.SSFLBF_QYSJ = nodeList_QYSJ[0].InnerText;
            }
            // Handled the same way as BBH: present but empty text still overwrites
            // FormMain.KPRJ_BBH.
            XmlNodeList nodeList_QYSJ_KPRJ_BBH = xmlDocument.GetElementsByTagName("KPRJ_BBH");//开票软件
            if (nodeList_QYSJ_KPRJ_BBH.Count > 0)
            {
                FormMain.KPRJ_BBH = nodeList_QYSJ_KPRJ_BBH[0].InnerText;
            }

            XmlNodeList nodeList_QYSJ_KPRJ_QYSJ = xmlDocument.GetElementsByTagName("KPRJ_QYSJ");//开票软件
            // Handled the same way as QYSJ: empty text leaves FormMain.KPRJ_QYSJ unchanged.
            if (nodeList_QYSJ_KPRJ_QYSJ.Count > 0 && !string.IsNullOrEmpty(nodeList_QYSJ_KPRJ_QYSJ[0].InnerText))
            {
                FormMain.KPRJ_QYSJ = nodeList_QYSJ_KPRJ_QYSJ[0].InnerText;
            }


            // GetElementsByTagName searches the whole document, so the first FLAG element anywhere
            // in the reply sets XGMZP_FLAG, whatever its parent is.
            XmlNodeList nodeList_XGMZK_FLAG = xmlDocument.GetElementsByTagName("FLAG");
            if (nodeList_XGMZK_FLAG.Count > 0)
            {
                XGMZP_FLAG = nodeList_XGMZK_FLAG[0].InnerText;
            }
            // The reply must contain a BD element: with none, the [0] index gives null and reading
            // ChildNodes throws. Only BD's direct children are visited, and only those in the
            // first BD.
            XmlNodeList nodeList_QYCSTB_BD = xmlDocument.GetElementsByTagName("BD")[0].ChildNodes;
            foreach (XmlNode node in nodeList_QYCSTB_BD)
            {
            // In this else-if chain each child is handled by the first branch whose name matches,
            // compared with current-culture case-insensitive rules. A child with empty text, or a
            // name that matches no branch, is ignored. If two of the compared constants hold the
            // same text, only the earlier branch can ever run.
            if (string.Equals(node.Name, "SYNCNSRSBH", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
            {
                    // The label comes from the BGXX_NAME constant and the value from the node
                    // text. The counter then records one changed item.
                    bgxxModel.Nsrsbh_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.nsrsbh_name;
                bgxxModel.TaxpayerId = node.InnerText;
                bgxx_nmuber_qycstb++;
            }
                else if (string.Equals(node.Name, OLD_ORG.NSRSBH, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
            {
                    // Old-value branches like this one fill only the *_old field and never touch
                    // the counter, so only new values are counted.
                    bgxxModel.Nsrsbh_old = node.InnerText;
            }
                else if (string.Equals(node.Name, "SYNCNSRMC", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
            {
                    bgxxModel.Nsrmc_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.nsrmc_name;
                bgxxModel.TaxpayerName = node.InnerText;
                bgxx_nmuber_qycstb++;
            }
                else if (string.Equals(node.Name, OLD_ORG.NSRMC, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
            {
                    bgxxModel.Nsrmc_old = node.InnerText;
            }
                else if (string.Equals(node.Name, "SYNCSSSWJGDM", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    bgxxModel.Ssswjgdm_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.ssswjgdm_name;
                    bgxxModel.TaxAuthorityCode = node.InnerText;
                    bgxx_nmuber_qycstb++;
            }
                else if (string.Equals(node.Name, OLD_ORG.SSSWJGDM, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
            {
                    bgxxModel.Ssswjgdm_old = node.InnerText;
            }
                else if (string.Equals(node.Name, "SYNCSWJGMC", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
            {
                    bgxxModel.Swjgmc_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.swjgmc_name;
                bgxxModel.TaxAuthorityName = node.InnerText;
                bgxx_nmuber_qycstb++;
            }
                else if (string.Equals(node.Name, OLD_ORG.SWJGMC, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
            {
                    bgxxModel.Swjgmc_old = node.InnerText;
            }
                else if (string.Equals(node.Name, NSR.NSRXZ, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Besides the label and raw value, the code is turned into display text below.
                    // The counter is bumped after the mapping.
                    bgxxModel.Nsrxz_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.nsrxz_name;
                    bgxxModel.TaxpayerType = node.InnerText;

                    // Only "01", "02" and "03" have a display text. Any other code leaves
                    // Nsrxz_show as the model already had it, which may be null or a value from an
                    // earlier call if the same model is reused.
                    if ("01".Equals(node.InnerText))
                    {
                        bgxxModel.Nsrxz_show = "请选则";
                    }
                    if ("02".Equals(node.InnerText))
                    {
                        bgxxModel.Nsrxz_show = "国有企业";
                    }
                    if ("03".Equals(node.InnerText))
                    {
                        bgxxModel.Nsrxz_show = "集体企业";
                    }
                    bgxx_nmuber_qycstb++;
            }
                else if (string.Equals(node.Name, OLD_ORG.NSRXZ, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Same code-to-text mapping as the new value, written to Nsrxz_show_old. The
                    // previous code is stored in PreviousTaxpayerType.
                    bgxxModel.PreviousTaxpayerType = node.InnerText;
                    if ("01".Equals(node.InnerText))
                    {
                        bgxxModel.Nsrxz_show_old = "请选则";
                    }
                    if ("02".Equals(node.InnerText))
                    {
                        bgxxModel.Nsrxz_show_old = "国有企业";
                    }
                    if ("03".Equals(node.InnerText))
                    {
                        bgxxModel.Nsrxz_show_old = "集体企业";
                    }

                }
                else if (string.Equals(node.Name, NSR.TDQY, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Here the counter is bumped before the display mapping. Only "Y" and "N" get
                    // a display text, and the comparison is case-sensitive, so "y" leaves
                    // Tdqy_show unset.
                    bgxxModel.Tdqy_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.tdqy_name;
                    bgxxModel.Region = node.InnerText;
                    bgxx_nmuber_qycstb++;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Tdqy_show = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Tdqy_show = "是";
                    }
                }
                else if (string.Equals(node.Name, OLD_ORG.TDQY, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Old TDQY value, mapped with the same Y/N rule into Tdqy_show_old. It is not
                    // counted.
                    bgxxModel.Tdqy_old = node.InnerText;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Tdqy_show_old = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Tdqy_show_old = "是";
                    }

                }
                else if (string.Equals(node.Name, NSR.SFHSPFP, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Four codes are mapped. The digit "0" and the letter "O" both give the same
                    // display text, so either spelling from the server shows identically.
                    bgxxModel.Syncpfpqybs_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.syncpfpqybs_name;
                    bgxxModel.PilotEnterpriseFlag = node.InnerText;
                    bgxx_nmuber_qycstb++;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Syncpfpqybs_show = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Syncpfpqybs_show = "是";
                    }
                    if ("0".Equals(node.InnerText))
                    {
                        bgxxModel.Syncpfpqybs_show = "未知";
                    }
                    if ("O".Equals(node.InnerText))
                    {
                        bgxxModel.Syncpfpqybs_show = "未知";
                    }
                }
                else if (string.Equals(node.Name, OLD_ORG.SFHSPFP, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Mirrors the new-value mapping, including both "0" and "O", into
                    // Syncpfpqybs_show_old.
                    bgxxModel.PreviousPilotEnterpriseFlag = node.InnerText;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Syncpfpqybs_show_old = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Syncpfpqybs_show_old = "是";
                    }
                    if ("0".Equals(node.InnerText))
                    {
                        bgxxModel.Syncpfpqybs_show_old = "未知";
                    }
                    if ("O".Equals(node.InnerText))
                    {
                        bgxxModel.Syncpfpqybs_show_old = "未知";
                    }


                }
                else if (string.Equals(node.Name, NSR.SFHSTLYSQY, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Only "N", "Y" and the digit "0" are mapped here. A letter "O" gets no
                    // display text, unlike the SFHSPFP branch above.
                    bgxxModel.Tlysqybs_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.tlysqybs_name;
                    bgxxModel.SourceEnterpriseFlag = node.InnerText;
                    bgxx_nmuber_qycstb++;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Tlysqybs_show = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Tlysqybs_show = "是";
                    }
                    if ("0".Equals(node.InnerText))
                    {
                        bgxxModel.Tlysqybs_show = "未知";
                    }
                }
                else if (string.Equals(node.Name, OLD_ORG.SFHSTLYSQY, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Old value uses the same three-code mapping as the new one, written to
                    // Tlysqybs_show_old.
                    bgxxModel.Tlysqybs_old = node.InnerText;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Tlysqybs_show_old = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Tlysqybs_show_old = "是";
                    }
                    if ("0".Equals(node.InnerText))
                    {
                        bgxxModel.Tlysqybs_show_old = "未知";
                    }
                }
                else if (string.Equals(node.Name, "SYNCDZFPBS", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Electronic-invoice flag: only "N" and "Y" produce display text. The node
                    // name is a literal string rather than a constant.
                    bgxxModel.Dzfpbs_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.dzfpbs_name;
                    bgxxModel.ElectronicInvoiceFlag = node.InnerText;
                    bgxx_nmuber_qycstb++;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Dzfpbs_show = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Dzfpbs_show = "是";
                    }
                }
                else if (string.Equals(node.Name, OLD_ORG.SYNCDZFPBS, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Previous electronic-invoice flag with the same Y/N mapping.
                    bgxxModel.Dzfpbs_old = node.InnerText;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Dzfpbs_show_old = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Dzfpbs_show_old = "是";
                    }
                }
                else if (string.Equals(node.Name, "SYNCSPBMTSQY", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Counted like the other new values. Only "N" and "Y" are mapped for display.
                    bgxxModel.Spbmtsqy_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.spbmtsqy_name;
                    bgxxModel.GoodsCodeScope = node.InnerText;
                    bgxx_nmuber_qycstb++;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Spbmtsqy_show = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Spbmtsqy_show = "是";
                    }
                }
                else if (string.Equals(node.Name, OLD_ORG.SYNCSPBMTSQY, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Previous value of the same flag, mapped the same way into Spbmtsqy_show_old.
                    bgxxModel.Spbmtsqy_old = node.InnerText;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Spbmtsqy_show_old = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Spbmtsqy_show_old = "是";
                    }
                }
                else if (string.Equals(node.Name, NSR.QYLX, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // "N" maps to an empty string, so the display is blank but not null. "1", the
                    // letter "O" and the letter "I" each have their own text. Other codes leave
                    // Qylx_show unchanged.
                    bgxxModel.Qylx_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.qylx_name;
                    bgxxModel.EnterpriseType = node.InnerText;
                    bgxx_nmuber_qycstb++;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Qylx_show = "";
                    }
                    if ("1".Equals(node.InnerText))
                    {
                        bgxxModel.Qylx_show = "单位定额加专有设备";
                    }
                    if ("O".Equals(node.InnerText))
                    {
                        bgxxModel.Qylx_show = "单位固定安装发票数量";
                    }
                    if ("I".Equals(node.InnerText))
                    {
                        bgxxModel.Qylx_show = "单位非固定发票数量(电表稽核)";
                    }

                }
                else if (string.Equals(node.Name, OLD_ORG.QYLX, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Old enterprise type, using the same four-code mapping into Qylx_show_old.
                    bgxxModel.Qylx_old = node.InnerText;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Qylx_show_old = "";
                    }
                    if ("1".Equals(node.InnerText))
                    {
                        bgxxModel.Qylx_show_old = "单位定额加专有设备";
                    }
                    if ("O".Equals(node.InnerText))
                    {
                        bgxxModel.Qylx_show_old = "单位固定安装发票数量";
                    }
                    if ("I".Equals(node.InnerText))
                    {
                        bgxxModel.Qylx_show_old = "单位非固定发票数量(电表稽核)";
                    }
                }
                else if (string.Equals(node.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.XgmzkzpBz, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // The label field name comes from BGXX_NAME.TaxScaleFlagField, not from the
                    // constant used to match the node. The raw value goes into TaxScaleFlagReason.
                    bgxxModel.TaxScaleFlagFieldName = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.TaxScaleFlagField;
                    bgxxModel.TaxScaleFlagReason = node.InnerText;
                    bgxx_nmuber_qycstb++;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.TaxScaleFlagDisplay = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.TaxScaleFlagDisplay = "是";
                    }

                }
                else if (string.Equals(node.Name, OLD_ORG.XgmzkzpBz, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Previous scale flag, kept with its Y/N display. It is not counted.
                    bgxxModel.PreviousTaxScaleFlag = node.InnerText;
                    if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.PreviousTaxScaleFlagDisplay = "否";
                    }
                    if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.PreviousTaxScaleFlagDisplay = "是";
                    }

                }
                else if (string.Equals(node.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.HysqdmXx, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // The matching BD child only triggers this branch. The items are read from the
                    // first BGXX_NEW element anywhere in the document, which must exist, or the
                    // [0] index gives null and ChildNodes throws.
                    XmlNodeList nodeListHYSQXX = xmlDocument.GetElementsByTagName("BGXX_NEW")[0].ChildNodes;
                    //纳税人行业申请信息,若有变更,修改则会计数器加一
                    if (nodeListHYSQXX.Count > 0)
                    {
                        // The counter goes up once for the whole industry-application group when
                        // BGXX_NEW has any children, not once per entry.
                        bgxx_nmuber_qycstb++;
                    }
                    foreach (XmlNode newHysqdm in nodeListHYSQXX)
                    {
                        if (string.Equals(newHysqdm.Name, "HYSQDM", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(newHysqdm.InnerText))
                        {
                            // hysqdm and hysqmc are class-level static fields. They are cleared
                            // and refilled for each entry, so after the loop they hold the last
                            // entry's parts.
                            hysqdm = "";
                            hysqmc = "";
                            Alritec.Framework.MainForm.Wsbg.HYSQModel bGXXHYSQLJ = new Alritec.Framework.MainForm.Wsbg.HYSQModel();
                            bGXXHYSQLJ.Hysqdm_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.hysqdm_name;
                            // Each entry must have the form code=name. For "A01=Name", indexOf1 is
                            // 3 and length1 is 8, so the code is Substring(0, 3) = "A01" and the
                            // name is Substring(4, 8-3-1 = 4) = "Name". Text without "=" makes
                            // IndexOf return -1 and Substring(0, -1) throws
                            // ArgumentOutOfRangeException.
                            int indexOf1 = newHysqdm.InnerText.IndexOf("=");
                            int length1 = newHysqdm.InnerText.Length;
                            hysqdm = newHysqdm.InnerText.Substring(0, indexOf1);
                            hysqmc = newHysqdm.InnerText.Substring(indexOf1 + 1, length1- indexOf1-1);
                            bGXXHYSQLJ.HysqCode = hysqdm;
                            bGXXHYSQLJ.HysqName = hysqmc;
                            // The same model instance goes into both lists, so changing it through
                            // one list changes it in the other. This method never clears either
                            // list, so entries from earlier calls stay unless another part of the
                            // class clears them.
                            hysqxxList_QYCSTB.Add(bGXXHYSQLJ);
                            hysqxxList_Temp_QYCSTB.Add(bGXXHYSQLJ);
                    }
                }

                    // Old entries come from the first BGXX_OLD element in the document, which must
                    // also exist. This loop runs only inside the industry-application branch.
                    XmlNodeList nodeListHYSQXX_OLD = xmlDocument.GetElementsByTagName("BGXX_OLD")[0].ChildNodes;
                    foreach (XmlNode oldHysqdm in nodeListHYSQXX_OLD)
                    {
                        if (string.Equals(oldHysqdm.Name, "HYSQDM", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(oldHysqdm.InnerText))
                    {
                            hysqdm_old = "";
                            hysqmc_old = "";
                            // Old-entry models get only Hysqdm_old and Hysqmc_old. No Hysqdm_name
                            // label is set, and the same "=" split rule and exception apply as for
                            // new entries.
                            Alritec.Framework.MainForm.Wsbg.HYSQModel bGXXHYSQLJ = new Alritec.Framework.MainForm.Wsbg.HYSQModel();
                            int indexOf1 = oldHysqdm.InnerText.IndexOf("=");
                            int length1 = oldHysqdm.InnerText.Length;
                            hysqdm_old = oldHysqdm.InnerText.Substring(0, indexOf1);
                            hysqmc_old = oldHysqdm.InnerText.Substring(indexOf1 + 1, length1- indexOf1-1);
                            bGXXHYSQLJ.Hysqdm_old = hysqdm_old;
                            bGXXHYSQLJ.Hysqmc_old = hysqmc_old;
                            // Old entries go only into hysqxxList_old_QYCSTB, which also
                            // accumulates across calls from this method's point of view.
                            hysqxxList_old_QYCSTB.Add(bGXXHYSQLJ);
                    }
                        }
                    }
                else if (string.Equals(node.Name, OLD_ORG.CpyqybzXx, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Previous refined-oil enterprise flag. "N", "Y" and the digit "0" are mapped,
                    // and it is not counted.
                    bgxxModel.PreviousRefinedOilEnterpriseFlag = node.InnerText;
                if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.Cpyqybz_show_old = "否";
                }
                if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.Cpyqybz_show_old = "是";
                }
                if ("0".Equals(node.InnerText))
                    {
                        bgxxModel.Cpyqybz_show_old = "未知";
                }
                }
                else if (string.Equals(node.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.CpyqybzXx, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // New refined-oil flag with the same three-code mapping. Here no separate
                    // label field is set, unlike most other new-value branches.
                    bgxxModel.RefinedOilEnterpriseFlag = node.InnerText;
                if ("N".Equals(node.InnerText))
                    {
                        bgxxModel.RefinedOilEnterpriseFlagDisplay = "否";
                }
                if ("Y".Equals(node.InnerText))
                    {
                        bgxxModel.RefinedOilEnterpriseFlagDisplay = "是";
                }
                if ("0".Equals(node.InnerText))
                    {
                        bgxxModel.RefinedOilEnterpriseFlagDisplay = "未知";
                }
                    // The count happens after the display mapping.
                    bgxx_nmuber_qycstb++;
                }
                else if (string.Equals(node.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.CpyqylfSj, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // The start time is stored unchanged both as the value and as its display
                    // text. No date parsing or formatting is done.
                    bgxxModel.RefinedOilStartTime = node.InnerText;
                    bgxxModel.RefinedOilStartTimeDisplay = node.InnerText;
                    bgxx_nmuber_qycstb++;
                }
                else if (string.Equals(node.Name, OLD_ORG.CpyqylfSj, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // The previous start time is copied as-is into both the value and
                    // Cpyqssj_show_old.
                    bgxxModel.PreviousRefinedOilStartTime = node.InnerText;
                    bgxxModel.Cpyqssj_show_old = node.InnerText;

                }
                else if (string.Equals(node.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.CpyqyjzSj, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // The end time is stored raw for value and display and counted as one change.
                    bgxxModel.RefinedOilEndTime = node.InnerText;
                    bgxxModel.RefinedOilEndTimeDisplay = node.InnerText;
                    bgxx_nmuber_qycstb++;
                }
                else if (string.Equals(node.Name, OLD_ORG.CpyqyjzSj, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // The previous end time is copied raw into both fields without counting.
                    bgxxModel.PreviousRefinedOilEndTime = node.InnerText;
                    bgxxModel.PreviousRefinedOilEndTimeDisplay = node.InnerText;
                }
                else if (string.Equals(node.Name, "TZQSLSQBS", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Stored in a class-level static field rather than the model. It does not
                    // change the counter.
                    TZQSLSQBS = node.InnerText;
                }
                else if (string.Equals(node.Name, "KKJTZQSL_JZSJ", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // Also kept in a class-level static field and not counted.
                    KKJTZQSL_JZSJ = node.InnerText;
                }
                else if (string.Equals(node.Name, "FPXX", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                {
                    // The BD child named FPXX only triggers this branch. The rows come from the
                    // first FPXX element in the whole document. fpmodelList is cleared only here,
                    // so if no non-empty FPXX child appears, the caller's list keeps its earlier
                    // contents.
                    XmlNodeList nodeListZDYBD_FPXX = xmlDocument.GetElementsByTagName("FPXX")[0].ChildNodes;
                    fpmodelList.Clear();
                    // The loop runs once per child of FPXX, but each pass reads the j-th FPZL
                    // element in document order. There must be at least as many FPZL elements as
                    // FPXX children, or [j] gives null and ChildNodes throws.
                    for (int j = 0; j < nodeListZDYBD_FPXX.Count; j++)
                    {
                        FpModel FpModel = new FpModel();
                        // Any FPZL elements earlier in the document than those under FPXX would
                        // shift this index, because the search is document-wide.
                        XmlNodeList nodeListZDYBD_FPXX_JMXX_NEW = xmlDocument.GetElementsByTagName("FPZL")[j].ChildNodes;
                        foreach (XmlNode zdyfpzl in nodeListZDYBD_FPXX_JMXX_NEW)
                        {
                            // Each FPZL child is matched against the BGXX_NAME constants. Children
                            // with empty text or an unknown name are skipped, and the matching
                            // FpModel property keeps its default.
                            if (string.Equals(zdyfpzl.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.FpzlDm, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(zdyfpzl.InnerText))
                            {
                                FpModel.InvoiceTypeCode = zdyfpzl.InnerText;
                            }

                            else if (string.Equals(zdyfpzl.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.DzzgkpEd, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(zdyfpzl.InnerText))
                            {
                                // The child matched by BGXX_NAME.DzzgkpEd is stored in
                                // ElectronicCode. The mapping is fixed by the constants, not by
                                // the property names.
                                FpModel.ElectronicCode = zdyfpzl.InnerText;

                            }
                            else if (string.Equals(zdyfpzl.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.LxkpSx, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(zdyfpzl.InnerText))
                            {
                                // The LxkpSx child goes into BillingSerial and the LxkpLjEd child
                                // into BillingSequence.
                                FpModel.BillingSerial = zdyfpzl.InnerText;
                            }
                            else if (string.Equals(zdyfpzl.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.LxkpLjEd, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(zdyfpzl.InnerText))
                            {
                                FpModel.BillingSequence = zdyfpzl.InnerText;
                            }
                            else if (string.Equals(zdyfpzl.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.YljkpXe_Jdc, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(zdyfpzl.InnerText))
                            {
                                // The two vehicle-related children fill VehicleBillingCode and
                                // VehicleBillingTag in the same way.
                                FpModel.VehicleBillingCode = zdyfpzl.InnerText;
                            }
                            else if (string.Equals(zdyfpzl.Name, Alritec.Framework.MainForm.Wsbg.BGXX_NAME.YljtpXe_Jdc, StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(zdyfpzl.InnerText))
                            {
                                FpModel.VehicleBillingTag = zdyfpzl.InnerText;
                            }
                        }
                        // A model is added for every FPXX child, even when none of its fields
                        // matched. fpmodelList.Count therefore always equals the number of FPXX
                        // children.
                        fpmodelList.Add(FpModel);
                    }
                }

            }
        }

        #endregion
    }

}
