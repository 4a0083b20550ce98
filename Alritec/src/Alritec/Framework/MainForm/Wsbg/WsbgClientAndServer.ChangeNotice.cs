/*
 * Parses a change-notice XML document from the server into a BGXXModel: each changed taxpayer
 * field gets a label, a raw value, a display text and its previous value. It also fills a list of
 * FpModel entries and several static fields shared with the rest of the partial class.
 * AnalyzeFromServer_BGXX walks the children of the first BGXXZB element once. Each recognised tag
 * copies its text into the model and maps numeric codes to fixed Chinese display labels. Along the
 * way it counts how many new-value fields were present in bgxx_number and decides the zsbg flag.
 * Callers read bgxx_number, zsbg, XGMZP_FLAG, narsbh_new, ReadZS and the hysqxxList collections
 * after this call returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Alritec.FrameWork.MainForm.Wsbg
{
    public partial class WsbgClientAndServer
    {
        /// <summary>
        /// Reads only the first KHXX element and the first BGXXZB element. Tag names are compared
        /// case-insensitively under the current culture. A child whose text is empty is skipped by
        /// every branch, because each branch also requires non-empty InnerText. Only new-value
        /// tags, not the _OLD ones, add to bgxx_number. list_0 is rebuilt only when a non-empty
        /// FPZL_LBXXJCS child is found; otherwise it keeps whatever the caller passed in. The
        /// method throws NullReferenceException if the document has no BGXXZB element, because the
        /// XmlNodeList indexer returns null for a missing index.
        /// </summary>
        public static void AnalyzeFromServer_BGXX (System.Xml.XmlDocument xmlDocument_0, ref Alritec.Framework.MainForm.Wsbg.BGXXModel bgxxmodel_0, ref System.Collections.Generic.List<FpModel> list_0)
        {
            // Resets the shared counter and flag at the start of each call, so their values after
            // the call reflect only this document.
            bgxx_number = 0;
            zsbg = false;
            // A missing KHXX element leaves XGMZP_FLAG unchanged from any earlier call, rather
            // than clearing it.
            System.Xml.XmlNodeList khxxNodes = xmlDocument_0.GetElementsByTagName("KHXX");
            if (khxxNodes.Count > 0)
            {
                XGMZP_FLAG = khxxNodes[0].InnerText;
            }
            // Indexing [0] returns null when BGXXZB is absent, and reading ChildNodes on it then
            // throws.
            System.Xml.XmlNodeList childNodes = xmlDocument_0.GetElementsByTagName("BGXXZB")[0].ChildNodes;
            System.Collections.IEnumerator enumerator = childNodes.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    System.Xml.XmlNode xmlNode = (System.Xml.XmlNode)enumerator.Current;
                    // Each child matches at most one branch of this else-if chain, so a tag name
                    // that matches none is ignored. Because zsbg is set by several branches, its
                    // final value depends on the order of the children: the last of NSRSBH, NSRMC,
                    // SSSWJGDM or SSSWJGMC to appear wins.
                    if (string.Equals(xmlNode.Name, "NSRSBH", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // The label comes from the static BGXX_NAME holder, while the value and
                        // display text are both the raw node text.
                        bgxxmodel_0.Nsrsbh_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.nsrsbh_name;
                        bgxxmodel_0.TaxpayerId = xmlNode.InnerText;
                        // Also kept in the static narsbh_new, so code outside this method can see
                        // the new taxpayer identifier without the model.
                        narsbh_new = xmlNode.InnerText;
                        bgxxmodel_0.Nsrsbh_show = xmlNode.InnerText;
                        // A present NSRSBH always sets zsbg to true, but a later SSSWJGDM or
                        // SSSWJGMC child can turn it back to false.
                        bgxx_number++;
                        zsbg = true;
                    }
                    else if (string.Equals(xmlNode.Name, "NSRSBH_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // Previous-value tags fill only the _old and _show_old fields and never
                        // add to bgxx_number.
                        bgxxmodel_0.Nsrsbh_old = xmlNode.InnerText;
                        bgxxmodel_0.Nsrsbh_show_old = xmlNode.InnerText;
                    }
                    else if (string.Equals(xmlNode.Name, "NSRMC", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Nsrmc_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.nsrmc_name;
                        bgxxmodel_0.TaxpayerName = xmlNode.InnerText;
                        bgxxmodel_0.Nsrmc_show = xmlNode.InnerText;
                        bgxx_number++;
                        zsbg = true;
                    }
                    else if (string.Equals(xmlNode.Name, "NSRMC_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Nsrmc_old = xmlNode.InnerText;
                        bgxxmodel_0.Nsrmc_show_old = xmlNode.InnerText;
                    }
                    else if (string.Equals(xmlNode.Name, "SSSWJGDM", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // Defaults to "2". If the certificate has no UserID, the value stays "2"
                        // and zsbg ends false for this field.
                        string serverCert = "2";
                        // The value from GetUserPinFromName is passed to GetCertDetail together
                        // with the class's ClientID and ClientSecret. Only the UserID of the
                        // returned detail is used.
                        var nertCert = GetUserPinFromName();
                        Logger.Debug("xml节点取出的服务器根证书路径nertCert:" + nertCert);
                        // Reading .UserID throws NullReferenceException if GetCertDetail returns
                        // null.
                        var UserID = TaxChange.TaxCgUtils.GetCertDetail(nertCert, ClientID, ClientSecret).UserID;
                        Logger.Debug("xml节点取出的证书详情：UserID：" + UserID);
                        if (UserID != null && "" != UserID)
                        {
                            // IndexOf returns -1 when there is no underscore, so Substring(0) then
                            // parses the whole UserID. For example, "AB_600" gives index 2 and the
                            // suffix "600", while "700" with no underscore parses as 700.
                            var worldLocate = UserID.IndexOf("_");
                            Logger.Debug("取出：UserID里面包含:_的下标：" + worldLocate);
                            // int.Parse throws FormatException when the text after the first
                            // underscore is not a plain integer, for example "AB_12x". It throws
                            // OverflowException when the number does not fit in an int. Either
                            // exception leaves this method.
                            var worldNumber = int.Parse(UserID.Substring(worldLocate + 1));
                            Logger.Debug("取出：UserID里面包含:_的下标后的字符串：：" + worldNumber);

                            // && binds tighter than ||, so the test is (500..999 inclusive) or
                            // (50001..99999 inclusive). Worked values: 600 gives "2", 50000 gives
                            // "1" because the lower bound is strict, 50001 gives "2", and 1234
                            // gives "1".
                            if (worldNumber >= 500 && worldNumber <= 999 || worldNumber > 50000 && worldNumber <= 99999)
                                serverCert = "2";
                            else
                                serverCert = "1";
                            Logger.Debug("匹配证书后的证书名为：serverCert" + serverCert);
                        }
                        else
                        {
                            Logger.Debug("xml节点取出的证书详情为空不用匹配正式测试证书");
                            // ReadZS is only ever set to false here, never back to true, so once
                            // cleared it stays false for the rest of this call.
                            ReadZS = false;
                        }
                        bgxxmodel_0.Ssswjgdm_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.ssswjgdm_name;
                        bgxxmodel_0.TaxAuthorityCode = xmlNode.InnerText;
                        bgxxmodel_0.Ssswjgdm_show = xmlNode.InnerText;
                        // The counter is increased whatever the certificate check decided, so
                        // bgxx_number counts the field even when zsbg ends false.
                        bgxx_number++;
                        // Only the "1" outcome makes this field set zsbg to true. The "2" outcome,
                        // including the default when UserID is empty, sets it to false and
                        // overrides any earlier true from NSRSBH or NSRMC.
                        if (serverCert == "1")
                            zsbg = true;
                        else
                            zsbg = false;
                    }
                    else if (string.Equals(xmlNode.Name, "SSSWJGDM_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Ssswjgdm_old = xmlNode.InnerText;
                        bgxxmodel_0.Ssswjgdm_show_old = xmlNode.InnerText;
                    }
                    else if (string.Equals(xmlNode.Name, "SSSWJGMC", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // Repeats the certificate lookup and range test of the SSSWJGDM branch. A
                        // document carrying both tags therefore calls GetCertDetail twice, and the
                        // tag that comes later sets the final zsbg.
                        string serverCert = "2";
                        var nertCert = GetUserPinFromName();
                        Logger.Debug("xml节点取出的服务器根证书路径nertCert:" + nertCert);
                        var UserID = TaxChange.TaxCgUtils.GetCertDetail(nertCert, ClientID, ClientSecret).UserID;
                        Logger.Debug("xml节点取出的证书详情：UserID：" + UserID);
                        if (UserID != null && "" != UserID)
                        {
                            var worldLocate = UserID.IndexOf("_");
                            Logger.Debug("取出：UserID里面包含:_的下标：" + worldLocate);
                            var worldNumber = int.Parse(UserID.Substring(worldLocate + 1));
                            Logger.Debug("取出：UserID里面包含:_的下标后的字符串：：" + worldNumber);

                            if (worldNumber >= 500 && worldNumber <= 999 || worldNumber > 50000 && worldNumber <= 99999)
                                serverCert = "2";
                            else
                                serverCert = "1";
                            Logger.Debug("匹配证书后的证书名为：serverCert" + serverCert);
                        }
                        else
                        {
                            Logger.Debug("xml节点取出的证书详情为空不用匹配正式测试证书");
                            ReadZS = false;
                        }
                        bgxxmodel_0.Swjgmc_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.swjgmc_name;
                        bgxxmodel_0.TaxAuthorityName = xmlNode.InnerText;
                        bgxxmodel_0.Swjgmc_show = xmlNode.InnerText;
                        bgxx_number++;
                        // Same rule as for SSSWJGDM: "1" gives true and "2" gives false, and the
                        // value overwrites whatever an earlier child set.
                        if (serverCert == "1")
                            zsbg = true;
                        else
                            zsbg = false;
                    }
                    else if (string.Equals(xmlNode.Name, "SSSWJGMC_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Swjgmc_old = xmlNode.InnerText;
                        bgxxmodel_0.Swjgmc_show_old = xmlNode.InnerText;
                    }
                    else if (string.Equals(xmlNode.Name, "NSRXZ", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Nsrxz_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.nsrxz_name;
                        bgxxmodel_0.TaxpayerType = xmlNode.InnerText;
                        // The if statements are independent, not else-if, but the codes are
                        // mutually exclusive. Codes other than "1", "2" and "3" leave Nsrxz_show
                        // unassigned, so it keeps whatever value the model already held.
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Nsrxz_show = "国有企业";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Nsrxz_show = "集体企业";
                        }
                        if ("3".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Nsrxz_show = "股份合作企业";
                        }
                        // Counted even when the code has no display mapping. For example, "9"
                        // still increments bgxx_number.
                        bgxx_number++;
                    }
                    else if (string.Equals(xmlNode.Name, "NSRXZ_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // The previous taxpayer type is stored in PreviousTaxpayerType, not in a
                        // field with an _old suffix like most other tags.
                        bgxxmodel_0.PreviousTaxpayerType = xmlNode.InnerText;
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Nsrxz_show_old = "国有企业";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Nsrxz_show_old = "集体企业";
                        }
                        if ("3".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Nsrxz_show_old = "股份合作企业";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "TDQY", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Tdqy_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.tdqy_name;
                        bgxxmodel_0.Region = xmlNode.InnerText;
                        bgxx_number++;
                        // Only "0" (否, no) and "1" (是, yes) get display text; any other code
                        // leaves Tdqy_show as it was.
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tdqy_show = "否";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tdqy_show = "是";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "TDQY_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Tdqy_old = xmlNode.InnerText;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tdqy_show_old = "否";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tdqy_show_old = "是";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "SYNCPFPQYBS", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Syncpfpqybs_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.syncpfpqybs_name;
                        bgxxmodel_0.PilotEnterpriseFlag = xmlNode.InnerText;
                        bgxx_number++;
                        // Four codes, "0" to "3", map to four labels. An unmapped code still
                        // counts toward bgxx_number above, but sets no display text.
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Syncpfpqybs_show = "普通票";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Syncpfpqybs_show = "收购票";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Syncpfpqybs_show = "销货清单票";
                        }
                        if ("3".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Syncpfpqybs_show = "农产品收购凭证";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "SYNCPFPQYBS_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.PreviousPilotEnterpriseFlag = xmlNode.InnerText;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Syncpfpqybs_show_old = "普通票";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Syncpfpqybs_show_old = "收购票";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Syncpfpqybs_show_old = "销货清单票";
                        }
                        if ("3".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Syncpfpqybs_show_old = "农产品收购凭证";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "TLYSQYBS", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Tlysqybs_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.tlysqybs_name;
                        bgxxmodel_0.SourceEnterpriseFlag = xmlNode.InnerText;
                        bgxx_number++;
                        // "0", "1" and "2" map to labels; any other code leaves Tlysqybs_show
                        // untouched.
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tlysqybs_show = "不是";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tlysqybs_show = "是";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tlysqybs_show = "是用于代开";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "TLYSQYBS_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Tlysqybs_old = xmlNode.InnerText;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tlysqybs_show_old = "不是";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tlysqybs_show_old = "是";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Tlysqybs_show_old = "是用于代开";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "DZFPBS", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Dzfpbs_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.dzfpbs_name;
                        bgxxmodel_0.ElectronicInvoiceFlag = xmlNode.InnerText;
                        bgxx_number++;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Dzfpbs_show = "否";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Dzfpbs_show = "是";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "DZFPBS_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Dzfpbs_old = xmlNode.InnerText;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Dzfpbs_show_old = "否";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Dzfpbs_show_old = "是";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "SPBMTSQY", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Spbmtsqy_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.spbmtsqy_name;
                        bgxxmodel_0.GoodsCodeScope = xmlNode.InnerText;
                        bgxx_number++;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Spbmtsqy_show = "否";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Spbmtsqy_show = "是";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "SPBMTSQY_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Spbmtsqy_old = xmlNode.InnerText;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Spbmtsqy_show_old = "否";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Spbmtsqy_show_old = "是";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "QYLX", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Qylx_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.qylx_name;
                        bgxxmodel_0.EnterpriseType = xmlNode.InnerText;
                        bgxx_number++;
                        // Code "0" maps explicitly to an empty display string, which differs from
                        // an unmapped code: an unmapped code leaves Qylx_show at its prior value.
                        if ("0" == xmlNode.InnerText)
                        {
                            bgxxmodel_0.Qylx_show = "";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Qylx_show = "卷烟、雪茄烟生产企业";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Qylx_show = "白酒生产企业";
                        }
                        if ("3".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Qylx_show = "成品油生产企和加油站企业";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "QYLX_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.Qylx_old = xmlNode.InnerText;
                        if ("0" == xmlNode.InnerText)
                        {
                            bgxxmodel_0.Qylx_show_old = "";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Qylx_show_old = "卷烟、雪茄烟生产企业";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Qylx_show_old = "白酒生产企业";
                        }
                        if ("3".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Qylx_show_old = "成品油生产企和加油站企业";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "XGMZKZPBZ", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // The raw code is stored in TaxScaleFlagReason, and only "0" and "1"
                        // produce display text.
                        bgxxmodel_0.TaxScaleFlagFieldName = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.TaxScaleFlagField;
                        bgxxmodel_0.TaxScaleFlagReason = xmlNode.InnerText;
                        bgxx_number++;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.TaxScaleFlagDisplay = "否";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.TaxScaleFlagDisplay = "是";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "XGMZKZPBZ_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.PreviousTaxScaleFlag = xmlNode.InnerText;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.PreviousTaxScaleFlagDisplay = "否";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.PreviousTaxScaleFlagDisplay = "是";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "HYSQDM", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // The list elements are looked up from the whole document, not from under
                        // this HYSQDM node, and only the first HYSQDM_LBXXJCS is used. If it is
                        // missing, reading ChildNodes on null throws.
                        XmlNodeList xmlNodeList = xmlDocument_0.GetElementsByTagName("HYSQDM_LBXXJCS")[0].ChildNodes;
                        // The whole list adds one to bgxx_number in total, not one per entry, and
                        // only when the container has at least one child node.
                        if (xmlNodeList.Count > 0)
                        {
                            bgxx_number++;
                        }
                        System.Collections.IEnumerator enumerator2 = xmlNodeList.GetEnumerator();
                        {
                            while (enumerator2.MoveNext())
                            {
                                System.Xml.XmlNode xmlNode2 = (System.Xml.XmlNode)enumerator2.Current;
                                if (string.Equals(xmlNode2.Name, "HYSQDM_ZXXX", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText))
                                {
                                    // hysqdm and hysqmc are static fields. After the loop they
                                    // hold the code and name of the last valid entry.
                                    hysqdm = "";
                                    hysqmc = "";
                                    Alritec.Framework.MainForm.Wsbg.HYSQModel hysqModel = new Alritec.Framework.MainForm.Wsbg.HYSQModel();
                                    hysqModel.Hysqdm_name = Alritec.Framework.MainForm.Wsbg.BGXX_NAME.hysqdm_name;
                                    // The text is split at the first hyphen only. Worked example:
                                    // "A01-Foo-Bar" gives num 3 and length 11, so the code is
                                    // Substring(0, 3) = "A01" and the name is Substring(4, 7) =
                                    // "Foo-Bar".
                                    int num = xmlNode2.InnerText.IndexOf("-");
                                    int length = xmlNode2.InnerText.Length;
                                    // With no hyphen, IndexOf returns -1 and Substring(0, -1)
                                    // throws ArgumentOutOfRangeException, which leaves the method.
                                    hysqdm = xmlNode2.InnerText.Substring(0, num);
                                    hysqmc = xmlNode2.InnerText.Substring(num + 1, length - num - 1);
                                    hysqModel.HysqCode = hysqdm;
                                    hysqModel.HysqName = hysqmc;
                                    // The same HYSQModel instance is appended to both lists, so a
                                    // change made through one list is seen through the other. This
                                    // method only appends to them and never clears them, unlike
                                    // list_0.
                                    hysqxxList.Add(hysqModel);
                                    hysqxxList_Temp.Add(hysqModel);
                                }
                            }
                        }
                        // The previous-value list is read only inside the HYSQDM branch, so it is
                        // skipped when the new HYSQDM tag is absent or empty. The
                        // HYSQDM_OLD_LBXXJCS element must exist, or reading ChildNodes on the null
                        // result throws.
                        XmlNodeList childNodes2 = xmlDocument_0.GetElementsByTagName("HYSQDM_OLD_LBXXJCS")[0].ChildNodes;
                        System.Collections.IEnumerator enumerator3 = childNodes2.GetEnumerator();
                        {
                            while (enumerator3.MoveNext())
                            {
                                System.Xml.XmlNode xmlNode3 = (System.Xml.XmlNode)enumerator3.Current;
                                // Uses the same first-hyphen split and the same exception on a
                                // missing hyphen as the new-value loop above.
                                if (string.Equals(xmlNode3.Name, "HYSQDM_ZXXX", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode3.InnerText))
                                {
                                    hysqdm_old = "";
                                    hysqmc_old = "";
                                    Alritec.Framework.MainForm.Wsbg.HYSQModel HYSQModel = new Alritec.Framework.MainForm.Wsbg.HYSQModel();
                                    int num2 = xmlNode3.InnerText.IndexOf("-");
                                    int length2 = xmlNode3.InnerText.Length;
                                    hysqdm_old = xmlNode3.InnerText.Substring(0, num2);
                                    hysqmc_old = xmlNode3.InnerText.Substring(num2 + 1, length2 - num2 - 1);
                                    HYSQModel.Hysqdm_old = hysqdm_old;
                                    HYSQModel.Hysqmc_old = hysqmc_old;
                                    // Old entries set only Hysqdm_old and Hysqmc_old, and leave
                                    // Hysqdm_name unset. No bgxx_number increment is made for
                                    // them.
                                    hysqxxList_old.Add(HYSQModel);
                                }
                            }
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "CPYQYBZ_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // The _OLD tag for this flag is checked before its new-value tag, but
                        // order does not matter because each child matches exactly one tag name.
                        bgxxmodel_0.PreviousRefinedOilEnterpriseFlag = xmlNode.InnerText;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Cpyqybz_show_old = "不适用";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Cpyqybz_show_old = "二手车";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.Cpyqybz_show_old = "旧机动车";
                        }
                    }
                    else if (string.Equals(xmlNode.Name, "CPYQYBZ", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // The codes "0", "1" and "2" map to labels, and bgxx_number is increased
                        // afterwards whether or not the code matched.
                        bgxxmodel_0.RefinedOilEnterpriseFlag = xmlNode.InnerText;
                        if ("0".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.RefinedOilEnterpriseFlagDisplay = "不适用";
                        }
                        if ("1".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.RefinedOilEnterpriseFlagDisplay = "二手车";
                        }
                        if ("2".Equals(xmlNode.InnerText))
                        {
                            bgxxmodel_0.RefinedOilEnterpriseFlagDisplay = "旧机动车";
                        }
                        bgxx_number++;
                    }
                    else if (string.Equals(xmlNode.Name, "CPYQSSJ_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // The start time is copied as raw text into both the value and display
                        // fields, without any date parsing or format check.
                        bgxxmodel_0.PreviousRefinedOilStartTime = xmlNode.InnerText;
                        bgxxmodel_0.Cpyqssj_show_old = xmlNode.InnerText;
                    }
                    else if (string.Equals(xmlNode.Name, "CPYQSSJ", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.RefinedOilStartTime = xmlNode.InnerText;
                        bgxxmodel_0.RefinedOilStartTimeDisplay = xmlNode.InnerText;
                        bgxx_number++;
                    }
                    else if (string.Equals(xmlNode.Name, "CPYJZSJ_OLD", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.PreviousRefinedOilEndTime = xmlNode.InnerText;
                        bgxxmodel_0.PreviousRefinedOilEndTimeDisplay = xmlNode.InnerText;
                    }
                    else if (string.Equals(xmlNode.Name, "CPYJZSJ", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        bgxxmodel_0.RefinedOilEndTime = xmlNode.InnerText;
                        bgxxmodel_0.RefinedOilEndTimeDisplay = xmlNode.InnerText;
                        bgxx_number++;
                    }
                    else if (string.Equals(xmlNode.Name, "FPZL_LBXXJCS", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        // Re-reads the first FPZL_LBXXJCS element in the document by tag name,
                        // instead of using the current node. With a single such element the two
                        // are the same node.
                        XmlNodeList childNodes3 = xmlDocument_0.GetElementsByTagName("FPZL_LBXXJCS")[0].ChildNodes;
                        // The caller's list is emptied only once this branch is reached, so a
                        // document without invoice type data leaves list_0 unchanged.
                        list_0.Clear();
                        // The loop count is the number of direct children of the container,
                        // including any whitespace or comment nodes. Each pass i reads the i-th
                        // FPZL_ZXXX element in the whole document, so the children and FPZL_ZXXX
                        // elements are assumed to line up one to one.
                        for (int i = 0; i < childNodes3.Count; i++)
                        {
                            FpModel fpModel = new FpModel();
                            // If the container has more children than the document has FPZL_ZXXX
                            // elements, the indexer returns null here and reading ChildNodes
                            // throws NullReferenceException.
                            XmlNodeList childNodes4 = xmlDocument_0.GetElementsByTagName("FPZL_ZXXX")[i].ChildNodes;
                            System.Collections.IEnumerator enumerator4 = childNodes4.GetEnumerator();
                            {
                                while (enumerator4.MoveNext())
                                {
                                    System.Xml.XmlNode xmlNode4 = (System.Xml.XmlNode)enumerator4.Current;
                                    // Fields absent from an entry, or present but empty, stay at
                                    // whatever default FpModel's constructor gives them. An
                                    // unknown tag name inside an entry is ignored.
                                    if (string.Equals(xmlNode4.Name, "FPZL_DM", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode4.InnerText))
                                    {
                                        fpModel.InvoiceTypeCode = xmlNode4.InnerText;
                                    }
                                    else if (string.Equals(xmlNode4.Name, "DZZGKPXE", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode4.InnerText))
                                    {
                                        fpModel.ElectronicCode = xmlNode4.InnerText;
                                    }
                                    else if (string.Equals(xmlNode4.Name, "LXKPSX", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode4.InnerText))
                                    {
                                        fpModel.BillingSerial = xmlNode4.InnerText;
                                    }
                                    else if (string.Equals(xmlNode4.Name, "LXKPLJXE", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode4.InnerText))
                                    {
                                        fpModel.BillingSequence = xmlNode4.InnerText;
                                    }
                                    else if (string.Equals(xmlNode4.Name, "YLJKPXE_JDC", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode4.InnerText))
                                    {
                                        fpModel.VehicleBillingCode = xmlNode4.InnerText;
                                    }
                                    else if (string.Equals(xmlNode4.Name, "YLJTPXE_JDC", System.StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode4.InnerText))
                                    {
                                        fpModel.VehicleBillingTag = xmlNode4.InnerText;
                                    }
                                }
                            }
                            // One FpModel is added per loop pass, so list_0 ends with exactly
                            // childNodes3.Count entries, even if some of them matched no tags.
                            list_0.Add(fpModel);
                        }
                    }
                }
            }
        }
    }
}
