/*
 * Builds and reads GBK-encoded ebRoot/Declar XML messages exchanged with a tax-control server, for
 * the tax card and for a separate BSP device. FormXMLByModel_ZS and ConfirmToServerXMLBSP fill a
 * request from card and certificate data. WriteTaxcard and WriteTaxcardBSP check a reply for
 * RETURNCODE "0000", Base64-decode its RES_CSSDATA payload, hand it to the card, and record the
 * outcome in WsbgInfo flags. XmlFromServer_ZS copies a RESSJSDATA2 block into static fields. The
 * methods share static class state: WriteTaxcard stores zssjs, zsfwqsj, ClientID and ClientSecret,
 * which FormXMLByModel_ZS reads when it fetches and re-signs the certificate.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Alritec.Framework.MainForm.Wsbg;
using Alritec.Framework.MainForm.UpDown;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;
using log4net;
using TaxChange;
using System.Windows.Forms;

namespace Alritec.FrameWork.MainForm.Wsbg
{
    public partial class WsbgClientAndServer
    {
        /// <summary>
        /// 大周期倒数第一张报告上传
        /// </summary>
        /// <param name="bgxxmodel">大周期报告</param>
        /// <param name="FpList">大周期当月数量发票</param>
        /// <returns>返回报告</returns>
        public static System.Xml.XmlDocument FormXMLByModel_ZS(BGXXModel bgxxmodel, List<FpModel> FpList)
        {
            // The document is returned even when building stops partway, because the catch below
            // only logs, so a caller may receive a partly filled Declar.
            XmlDocument doc = new XmlDocument();
            DzdzxxClassDal dzdzdal = new DzdzxxClassDal();

            try
            {
                #region 报告组合
                #region 创建xml头
                // The declaration is appended before the root element because XmlDocument only
                // accepts a declaration as the first node.
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "GBK", ""));

                XmlNode root = doc.CreateNode(XmlNodeType.Element, "ebRoot", "");
                doc.AppendChild(root);

                XmlNode Declar = doc.CreateNode(XmlNodeType.Element, "Declar", "");
                root.AppendChild(Declar);

                XmlElement SBLXDM = doc.CreateElement("SBLXDM");
                SBLXDM.InnerText = "4003";
                Declar.AppendChild(SBLXDM);

                XmlElement TBLXDM = doc.CreateElement("TBLXDM");
                // The same zsdownload_IS flag later picks type 2 or 1 for ReSignCertData, so
                // TBLXDM "02" always pairs with type 2 and "01" with type 1.
                TBLXDM.InnerText = zsdownload_IS ? "02" : "01";              
                Declar.AppendChild(TBLXDM);

                XmlElement NSRSBH = doc.CreateElement("NSRSBH");
                NSRSBH.InnerText = taxCard.TaxCode;
                Declar.AppendChild(NSRSBH);

                XmlElement BBBM = doc.CreateElement("BBBM");
                BBBM.InnerText = taxCard.CompressCode;
                Declar.AppendChild(BBBM);

                XmlElement FXBZ = doc.CreateElement("FXBZ");
                FXBZ.InnerText = taxCard.SQInfo.FXBZ;
                Declar.AppendChild(FXBZ);

                XmlElement DHYBZ = doc.CreateElement("DHYBZ");
                DHYBZ.InnerText = taxCard.SQInfo.DHYBZ;
                Declar.AppendChild(DHYBZ);

                XmlElement nsrjybm = doc.CreateElement("NSRJYBM");    //两户比较码
                nsrjybm.InnerText = taxCard.GetHashTaxCode();        //168位主、次分机比较码
                Declar.AppendChild(nsrjybm);

                XmlElement machineno = doc.CreateElement("JQBH");
                machineno.InnerText = taxCard.Machine.ToString();
                Declar.AppendChild(machineno);

                XmlElement hzhm = doc.CreateElement("HZHM");
                hzhm.InnerText = taxCard.GetInvControlNum();
                Declar.AppendChild(hzhm);
                #endregion

                #region 金税盘解密出UserID字段中包含的机构编码——省局机构编码
                // The certificate is read with the current ClientID and ClientSecret, which
                // WriteTaxcard replaces whenever a reply carries non-empty CUS_ID or CUS_KEY.
                string path = GetUserPinFromName();
                Logger.Debug("根证书 路径" + path);
                TCCertInfo cert = TaxCgUtils.GetCertDetail(path, ClientID, ClientSecret );

                string UserID = cert.UserID;
                Logger.Debug("根证书内内容" + UserID);

                // A null or empty UserID is logged and ReadZS is set to false.
                if ((UserID == null) || ("" == UserID))
                {

                    Logger.Debug(message: "获取金税盘解密字段失败");
                    ReadZS = false;
                }

                // The text after the first '-' is parsed, e.g. UserID "abc-650" gives index 3 and
                // src 650; with no '-', IndexOf returns -1 and Substring(0) parses the whole
                // string.
                int index = UserID.IndexOf("-");
                Logger.Debug("第一个 - 位置" + index);

                // A non-numeric tail makes int.Parse throw; the outer catch logs it, and the
                // returned document then lacks SGKJIDS, SGDATA and ENVELOPE.
                int src = int.Parse(UserID.Substring(index + 1));
                Logger.Debug("Debug151 === " + src);

                // The first range includes both ends and the second excludes 50000, so 650 gives
                // "1", 50000 gives "0", 50001 gives "1" and 1200 gives "0".
                if (((src >= 500) && (src <= 999)) || ((src > 50000) && (src <= 99999)))                   
                {
                    src_ZS = "1";
                }
                else
                {
                    src_ZS = "0";
                }

                Logger.Debug("Debug202 === " + src_ZS);
                
                string sgDataForZS = "", envelopForZS = "";
                int type = 1;
                if (zsdownload_IS)
                {
                    type = 2;
                }
                // SGKJIDS holds one SGKJID carrying src_ZS, the same value passed to
                // ReSignCertData, so the element and the signed data agree.
                XmlElement sgkjids = doc.CreateElement("SGKJIDS");
                XmlElement sgkjid = doc.CreateElement("SGKJID");
                sgkjid.InnerText = src_ZS;
                sgkjids.AppendChild(sgkjid);
                Declar.AppendChild(sgkjids);

                // Signs with the server values zsfwqsj and zssjs kept from an earlier reply and
                // returns the signed data and envelope through out parameters, which become SGDATA
                // and ENVELOPE below.
                TaxChange.TaxCgUtils.ReSignCertData(path,type,cert, zsfwqsj, zssjs,src_ZS, out sgDataForZS, out envelopForZS);
                Logger.Debug("Debug209 === " + type + ";" + cert.ClientID + ";" +
                    cert.DeviceID + ";" + cert.EndDate + ";" + cert.FullSymmAlgID + ";" +
                    cert.Nsrsbh + ";" + cert.PK + ";" + cert.SN + ";" + cert.StartDate + ";" +
                    cert.SwCode + ";" + cert.SwName + ";" + cert.UserID + ";" + cert.UserName +
                    "根证书 路径" +
                    path + ";" +
                    zsfwqsj + ";" +
                    zssjs + ";" +
                    sgDataForZS + ";" +
                    envelopForZS );
                XmlElement sgdata = doc.CreateElement("SGDATA");
                sgdata.InnerText = sgDataForZS;
                Declar.AppendChild(sgdata);

                XmlElement envelope = doc.CreateElement("ENVELOPE");
                envelope.InnerText = envelopForZS;
                Declar.AppendChild(envelope);
                #endregion

                #endregion
            }
            catch (Exception exc)
            {
                // Any failure while building is only logged, so the return value alone does not
                // show whether the request is complete.
                Logger.Debug("生成申报库存数据报文失败，失败编码：" + exc.ToString());
            }


            return doc;
        }

        /// <summary>
        /// 将税控服务器返回数据进行写税控盘
        /// </summary>
        /// <param name="xmlDocument"></param>
        public static void WriteTaxcard(System.Xml.XmlDocument xmlDocument)
        {
            // Once closing is flagged, the reply is ignored and no card or static state changes.
            if (CloseFlagUtil.isClose)
            {
                return;
            }

            if (xmlDocument == null)
            {
                Logger.Debug(message: "检查税控服务器返回报文为空！");
                return;
            }

            // The XmlNodeList indexer yields null when no element has this name, which the null
            // check below relies on.
            XmlNode RETURNCODE = xmlDocument.GetElementsByTagName("RETURNCODE")[0];
            XmlNode RETURNMSG = xmlDocument.GetElementsByTagName("RETURNMSG")[0];
            string RES_SJSDATA = string.Empty;

            // Only the exact text "0000" lets processing continue; anything else, or a missing
            // RETURNCODE, ends the call without touching the card.
            if ((RETURNCODE == null) || (RETURNCODE.InnerText != "0000"))
            {
                Logger.Debug(message: "税控服务器返回报文直接返回为失败！");
                return;
            }
            // Only the direct children of the first RESSJSDATA element are scanned.
            XmlNodeList nodelist = xmlDocument.GetElementsByTagName("RESSJSDATA")[0].ChildNodes;
            if ((nodelist == null) || (nodelist.Count < 1))
            {
                Logger.Debug(message: "RESSJS节点下没有任何数据！");
                return;
            }
            // Cleared before scanning, so a reply without ZS_XZHY leaves XZHYPZ empty instead of
            // keeping an earlier value.
            XZHYPZ = "";
            foreach (XmlNode node in nodelist)
            {
                // Tag names match case-insensitively and a repeated tag overwrites the earlier
                // one; empty text is skipped for every tag except ZS_XZHY, so existing static
                // values survive an empty field.
                if (string.Equals(node.Name, "RES_CSSDATA", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                {
                    RES_SJSDATA = node.InnerText;
                }
                else if (string.Equals(node.Name, "ZS_XZHY", StringComparison.CurrentCultureIgnoreCase))
                {
                    XZHYPZ = node.InnerText;
                }
                else if (string.Equals(node.Name, "ZS_SJS", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                {
                    // zssjs and zsfwqsj are later passed to ReSignCertData by FormXMLByModel_ZS.
                    zssjs = node.InnerText;
                }
                else if (string.Equals(node.Name, "ZS_FWQSJ", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                {
                    zsfwqsj = node.InnerText;
                }
                else if (string.Equals(node.Name, "CUS_ID", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                {
                    // ClientID and ClientSecret are later passed to GetCertDetail by
                    // FormXMLByModel_ZS.
                    ClientID = node.InnerText;
                }
                else if (string.Equals(node.Name, "CUS_KEY", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                {
                    ClientSecret = node.InnerText;
                }
            }

            // With no RES_CSSDATA content the card is not written and WsbgSucessFlag keeps its
            // previous value.
            if ("" != RES_SJSDATA)
            {
                try
                {
                    // A non-zero RetCode before the write skips the update and marks failure with
                    // that code in the log.
                    if (taxCard.RetCode == 0)
                    {
                        // Invalid Base64 throws FormatException, which the catch below turns into
                        // WsbgSucessFlag = false.
                        byte[] data = System.Convert.FromBase64String(RES_SJSDATA);

                        // Success is judged from RetCode read after this call, not from a return
                        // value.
                        taxCard.UpdateRemoteResetTaxCard(data, data.Length);//更新服务器返回数据   
                        if (taxCard.RetCode == 0)
                        {
                            WsbgInfo.WsbgSucessFlag = true;
                            Logger.Debug(message: "更新服务器返回数据成功！");
                        }
                        else
                        {
                            WsbgInfo.WsbgSucessFlag = false;
                        }
                    }
                    else
                    {
                        WsbgInfo.WsbgSucessFlag = false;
                        Logger.Debug(message: "更新服务器返回数据失败！" + taxCard.RetCode);
                    }
                }
                catch (Exception exc)
                {
                    Logger.Debug(message: "更新服务器返回数据失败！" + exc.ToString());
                    WsbgInfo.WsbgSucessFlag = false;
                    
                }
            }

        }
        /// <summary>
        /// 解析开具发票限额返回报文
        /// </summary>
        /// <param name="xmlDocument"></param>
        public static void XmlFromServer_ZS(System.Xml.XmlDocument xmlDocument)
        {

            // Once closing is flagged, the reply is ignored and no static field changes.
            if (CloseFlagUtil.isClose)
            {
                return;
            }

            Logger.Debug("解析报文");

            if (xmlDocument == null)
            {
                Logger.Debug(message: "检查税控服务器返回报文为空！");
                return;
            }

            XmlNode RETURNCODE = xmlDocument.GetElementsByTagName("RETURNCODE")[0];
            XmlNode RETURNMSG = xmlDocument.GetElementsByTagName("RETURNMSG")[0];

            // GetElementsByTagName does not return null, so the Count check decides whether a
            // RESSJSDATA2 block exists.
            if ((xmlDocument.GetElementsByTagName("RESSJSDATA2") != null) && (xmlDocument.GetElementsByTagName("RESSJSDATA2").Count > 0))
            {
                XmlNodeList nodelist = xmlDocument.GetElementsByTagName("RESSJSDATA2")[0].ChildNodes;

                foreach (XmlNode node in nodelist)
                {
                    // RETURNCODE, RETURNMSG, ENVELOPE and KMSCERT are stored even when empty,
                    // while CERT1, CERT2 and CSSCERT are stored only when non-empty and otherwise
                    // keep their previous values.
                    if (string.Equals(node.Name, "RETURNCODE", StringComparison.CurrentCultureIgnoreCase))
                    {
                        CODE_ZS = node.InnerText;
                    }
                    else if (string.Equals(node.Name, "RETURNMSG", StringComparison.CurrentCultureIgnoreCase))
                    {
                        MESSAGE_ZS = node.InnerText;
                    }
                    else if (string.Equals(node.Name, "CERT1", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                    {
                        CERT1_ZS = node.InnerText;
                    }
                    else if (string.Equals(node.Name, "CERT2", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                    {
                        CERT2_ZS = node.InnerText;
                    }
                    else if (string.Equals(node.Name, "ENVELOPE", StringComparison.CurrentCultureIgnoreCase))
                    {
                        ENVELOPE_ZS = node.InnerText;
                    }
                    else if (string.Equals(node.Name, "KMSCERT", StringComparison.CurrentCultureIgnoreCase))
                    {
                        KMSCERT_ZS = node.InnerText;
                    }
                    else if (string.Equals(node.Name, "CSSCERT", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                    {
                        CSSCERT_ZS = node.InnerText;
                    }
                }
            }
        }

        /// <summary>
        /// 报税盘
        /// </summary>
        /// <returns></returns>
        public static System.Xml.XmlDocument ConfirmToServerXMLBSP()
        {
            XmlDocument doc = new XmlDocument();
            // A local TaxCard from the factory is used here and hides the class-level taxCard that
            // the other methods in this class use.
            TaxCard taxCard = TaxCardFactory.CreateTaxCard();

            try
            {
                Logger.Debug("报税盘申请清卡报文状态" + taxCard.RetCode);

                #region 创建xml头
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "GBK", ""));

                XmlNode root = doc.CreateNode(XmlNodeType.Element, "ebRoot", "");
                doc.AppendChild(root);

                XmlNode Declar = doc.CreateNode(XmlNodeType.Element, "Declar", "");
                root.AppendChild(Declar);

                XmlElement SBLXDM = doc.CreateElement("SBLXDM");
                SBLXDM.InnerText = "04";
                Declar.AppendChild(SBLXDM);

                XmlElement nsrmc = doc.CreateElement("NSRSBH");
                // NSRSBH here takes OldTaxCode, whereas FormXMLByModel_ZS uses TaxCode.
                nsrmc.InnerText = taxCard.OldTaxCode;
                Declar.AppendChild(nsrmc);

                XmlElement machineno = doc.CreateElement("JQBH");
                machineno.InnerText = taxCard.Machine.ToString();
                Declar.AppendChild(machineno);

                XmlElement DQYBZ = doc.CreateElement("DQYBZ");
                DQYBZ.InnerText = NormalizeInvControlNum();
                Declar.AppendChild(DQYBZ);

                XmlElement BSPBH = doc.CreateElement("BSPBH");
                BSPBH.InnerText = getBSPbh();
                Declar.AppendChild(BSPBH);

                XmlElement DQBM = doc.CreateElement("DQBM");
                DQBM.InnerText = taxCard.RegionCode;
                Declar.AppendChild(DQBM);
                #endregion

                XmlElement ZSHM = doc.CreateElement("HZHM");
                string hzhmstrtmp2 = "";
                // The comma-separated control number is used only when it splits into exactly
                // three parts, and then the third is taken, e.g. "a,b,c" gives "c"; any other
                // count or a non-zero RetCode leaves HZHM empty but still appended.
                if (taxCard.RetCode == 0)
                {
                    string[] hzhmstr = taxCard.GetInvControlBSNum().Split(new char[] { ',' });

                    if (hzhmstr.Length == 3)
                    {
                        Logger.Debug("sfljh()，自助还原户号：" + hzhmstr[1] + "，自助注销户号：" + hzhmstr[0] + "，户号：" + hzhmstr[2]);
                        hzhmstrtmp2 = hzhmstr[2];
                    }
                }
                ZSHM.InnerText = hzhmstrtmp2;
                Declar.AppendChild(ZSHM);

                XmlElement FXBZ = doc.CreateElement("FXBZ");
                FXBZ.InnerText = taxCard.SQInfo.FXBZ;
                Declar.AppendChild(FXBZ);

                XmlElement QKSJ = doc.CreateElement("QKSJ");
                // A failure here is handled differently from the outer catch: it records
                // bsp_message, clears WsbgSucessBSPFlag and bspSJS, and returns null instead of a
                // document.
                try
                {
                    byte[] qkXmlTmp = taxCard.ApplyRemoteResetBSP();

                    // Should ApplyRemoteResetBSP return null, ToBase64String throws
                    // ArgumentNullException, which falls into the catch below.
                    QKSJ.InnerText = System.Convert.ToBase64String(qkXmlTmp);
                    Declar.AppendChild(QKSJ);
                }
                catch
                {
                    Logger.Debug("申请解锁失败：" + taxCard.RetCode + "错误代码:" + taxCard.ErrCode);
                    bsp_message = "申请解锁失败：" + taxCard.RetCode;
                    WsbgInfo.WsbgSucessBSPFlag = false;
                    bspSJS = false;
                    return null;
                }

            }
            catch (Exception)
            {
                // bsp_message is set only when RetCode is non-zero; otherwise the exception is
                // dropped and the partly built document is returned.
                if (taxCard.RetCode != 0)
                {
                    Logger.Debug("读盘出错，请重新操作：" + taxCard.RetCode);
                    bsp_message = "读盘出错，请重新操作：" + taxCard.RetCode;
                }
            }

            return doc;
        }
        /// <summary>
        /// 将税控服务器返回数据进行写税控盘
        /// </summary>
        /// <param name="xmlDocument"></param>
        public static void WriteTaxcardBSP(System.Xml.XmlDocument xmlDocument)
        {
            // Once closing is flagged, the reply is ignored and the card is not written.
            if (CloseFlagUtil.isClose)
            {
                return;
            }

            if (xmlDocument == null)
            {
                Logger.Debug(message: "检查税控服务器返回报文为空！");
                return;
            }

            XmlNode RETURNCODE = xmlDocument.GetElementsByTagName("RETURNCODE")[0];
            XmlNode RETURNMSG = xmlDocument.GetElementsByTagName("RETURNMSG")[0];
            string RES_SJSDATA = string.Empty;

            // Only the exact text "0000" lets processing continue; anything else, or a missing
            // RETURNCODE, ends the call with WsbgSucessBSPFlag unchanged.
            if ((RETURNCODE == null) || (RETURNCODE.InnerText != "0000"))
            {
                Logger.Debug(message: "税控服务器返回报文直接返回为失败！");
                return;
            }
            XmlNodeList nodelist = xmlDocument.GetElementsByTagName("RESSJSDATA")[0].ChildNodes;
            if ((nodelist == null) || (nodelist.Count < 1))
            {
                Logger.Debug(message: "RESSJS节点下没有任何数据！");
                return;
            }
            // XZHYPZ is cleared here and, unlike in WriteTaxcard, never refilled, so it is empty
            // after this call.
            XZHYPZ = "";
            foreach (XmlNode node in nodelist)
            {
                // Only RES_CSSDATA is read from the reply; a repeated non-empty one overwrites the
                // earlier value.
                if (string.Equals(node.Name, "RES_CSSDATA", StringComparison.CurrentCultureIgnoreCase) && (!string.IsNullOrEmpty(node.InnerText)))
                {
                    RES_SJSDATA = node.InnerText;
                }
            }

            // With no RES_CSSDATA content the BSP is not written and WsbgSucessBSPFlag keeps its
            // previous value.
            if ("" != RES_SJSDATA)
            {
                try
                {
                    // Unlike WriteTaxcard, RetCode is not checked before writing; invalid Base64
                    // throws and the catch marks failure.
                    byte[] data = System.Convert.FromBase64String(RES_SJSDATA);
                    // The outcome is taken from RetCode after this call: 0 sets WsbgSucessBSPFlag
                    // to true, any other value to false.
                    taxCard.UpdateRemoteResetBSP(data, data.Length);//更新服务器返回数据   
                    if (taxCard.RetCode == 0)
                    {
                        WsbgInfo.WsbgSucessBSPFlag = true;
                    }
                    else
                    {
                        WsbgInfo.WsbgSucessBSPFlag = false;
                    }

                }
                catch (Exception exc)
                {
                    Logger.Debug(message: exc.ToString());
                    WsbgInfo.WsbgSucessBSPFlag = false;
                }
            }

        }

    }
}
