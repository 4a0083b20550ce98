/*
 * Static helpers on the partial WsbgClientAndServer class read the tax card and handle a
 * certificate report exchange with a server. CheckInvoicePeriodClosed uses the shared taxCard
 * field, while the other methods create their own card through TaxCardFactory. ConfirmZS posts a
 * request built by FormXMLByModel to zsbg.do and copies fields of the reply's MSG element into the
 * static *_ZS fields. SendToServerResultXML_ZS then builds a CA/BSP request: its cb element
 * carries src_ZS, and its certificate details come from the PIN that GetUserPinFromName returns.
 * The static constructor gives all this shared state its starting values before any of these
 * methods run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Alritec.FTaxBase;
using Alritec.Framework.MainForm.Wsbg;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml;
using log4net;
using System.Web;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.Plugin.Core.Https;
using TaxChange;

namespace Alritec.FrameWork.MainForm.Wsbg
{
    public partial class WsbgClientAndServer
    {
        /// <summary>
        /// 检查各票种的锁死日期是否为当前税控时钟的下一个月
        /// </summary>
        public static Boolean CheckInvoicePeriodClosed()
        {   
            bool remark;
            // Every comparison below reads the first four characters as a year and the next two as
            // a month, and also parses the whole string as an integer, so the YearMonth format
            // must give six digits.
            string clock = "";
            //取得最新时钟
            TaxStateInfo taxState = taxCard.GetStateInfo(false);
            DateTime ClockDate = taxCard.GetCardClock();
            // A successful card clock read is used directly; otherwise the cached TaxClock value
            // stands in, so a clock string is always produced.
            if (taxCard.RetCode == (int)tagCardRetCode.CRC_SUCCESS)
            {
                clock = ClockDate.ToString(BT_Str.YearMonth);
            }
            else
            {
                clock = taxCard.TaxClock.ToString(BT_Str.YearMonth);
            }
            Logger.Debug("取得税控卡最新时钟" + clock);
            // Starting at true means a card with neither flag set and none of the checked invoice
            // types passes.
            remark = true;
            // Lock date type 0 is checked first, and a mismatch here returns false at once without
            // looking at the other types.
            if (taxCard.QYLX.ISZYFP || taxCard.QYLX.ISPTFP)
            {
                List<string> CSDate = taxCard.GetCSDate(0);
                // The second entry of the returned list is taken as the lock date, so the list
                // needs at least two items and that item must parse as a date.
                string csDate = DateTime.Parse(CSDate[1]).ToString(BT_Str.YearMonth);
                Logger.Debug("截止日期:" + csDate);
                // Year-boundary case: with clock 202312, adding one gives 202313, which can never
                // equal 202401, so this branch accepts when the lock year is one more than the
                // clock year and the clock month is 12. It compares only those two values.
                if (int.Parse(csDate.Substring(0, 4)) - int.Parse(clock.Substring(0, 4)) == 1 && (int.Parse(clock.Substring(4, 2)) + 1) == 13)
                {
                    remark = true;
                }
                else if (int.Parse(csDate) != int.Parse(clock) + 1)
                {
                    remark = false;
                    return remark;

                }
                else
                {
                    remark = true;
                }
    
            }
                    // Only types 12, 51 and 41 are checked, each with the same year-boundary and
                    // next-month tests. A pass continues to the next type, and the first failure
                    // breaks out with remark false, so the result is false as soon as any checked
                    // type fails.
                    foreach (InvTypeInfo rt in taxState.InvTypeInfo)
                    {
                        if (rt.InvType == 12)
                        {
                            List<string> CSDate = taxCard.GetCSDate(12);

                            string csDate = DateTime.Parse(CSDate[1]).ToString(BT_Str.YearMonth);
                            Logger.Debug("截止日期:" + csDate);
                            if (int.Parse(csDate.Substring(0, 4)) - int.Parse(clock.Substring(0, 4)) == 1 && (int.Parse(clock.Substring(4, 2)) + 1) == 13)
                            {
                                remark = true;
                                continue;
                            }
                            else if (int.Parse(csDate) != int.Parse(clock) + 1)
                            {
                                remark = false;
                                break;

                            }
                            else
                            {
                                remark = true;
                                continue;
                            }
                        }
                        if (rt.InvType == 51)
                        {
                            List<string> CSDate = taxCard.GetCSDate(51);

                            string csDate = DateTime.Parse(CSDate[1]).ToString(BT_Str.YearMonth);
                            Logger.Debug("截止日期:" + csDate);
                            if (int.Parse(csDate.Substring(0, 4)) - int.Parse(clock.Substring(0, 4)) == 1 && (int.Parse(clock.Substring(4, 2)) + 1) == 13)
                            {
                                remark = true;
                                continue;
                            }
                            else if (int.Parse(csDate) != int.Parse(clock) + 1)
                            {
                                remark = false;

                                break;

                            }
                            else
                            {
                                remark = true;
                                continue;
                            }
                        }
                        if (rt.InvType == 41)
                        {
                            List<string> CSDate = taxCard.GetCSDate(41);

                            string csDate = DateTime.Parse(CSDate[1]).ToString(BT_Str.YearMonth);
                            Logger.Debug("截止日期:" + csDate);
                            if (int.Parse(csDate.Substring(0, 4)) - int.Parse(clock.Substring(0, 4)) == 1 && (int.Parse(clock.Substring(4, 2)) + 1) == 13)
                            {
                                remark = true;
                                continue;
                            }
                            else if (int.Parse(csDate) == int.Parse(clock) + 1)
                            {
                                remark = true;
                                continue;

                            }
                            else
                            {
                                remark = false;
                                break;
                            }
                        }
                    }
            return remark;
        }

        /// <summary>
        /// 获取当前会员商品编码
        /// </summary>
        /// <returns></returns>
        public static string getBSPbh()
        {
            string string_BSPbh = string.Empty;
            TaxCard tax = TaxCardFactory.CreateTaxCard();
            if (tax.RetCode == (int)tagCardRetCode.CRC_SUCCESS)
            {
                // The card returns a comma-separated string. Only a result with exactly three
                // parts is used: index 1 is returned and logged as the member number, and index 0
                // is only logged.
                string[] invBSNumArray = tax.GetInvControlBSNum().Split(',');
                if (invBSNumArray.Length == 3)
                {
                    Logger.Debug("会员编号：" + invBSNumArray[1] + "，商品编号：" + invBSNumArray[0]);
                    string_BSPbh = invBSNumArray[1];
                }
            }
            // Empty when the card call failed or the string did not split into three parts.
            return string_BSPbh;
        }

        /// <summary>
        /// 获取发票监控号
        /// </summary>
        /// <returns></returns>
        public static string NormalizeInvControlNum()
        {
            string poTemp = "";
            string po = "";
            TaxCard tax = TaxCardFactory.CreateTaxCard();
            // The value is read before RetCode is checked, so the check reflects this call's
            // result.
            poTemp = tax.GetInvControlNum();
            if (tax.RetCode == (int)tagCardRetCode.CRC_SUCCESS)
            {
                // A 12-character value is kept. Otherwise a leading "90" becomes "00" with the
                // length unchanged, e.g. "90123" gives "00123", and any other value is kept as
                // read. The prefix test needs at least two characters.
                if (poTemp.Length == 12)
                {
                    po = poTemp;
                }
                else if(poTemp.Substring(0,2).Equals("90"))
                {
                    po = "00"+ poTemp.Substring(2, poTemp.Length - 2);
                }
                else
                {
                    po = poTemp;
                }
            }
            // Empty string when the card reported failure.
            return po;
        } 

        /// <summary>
        /// 开始上传服务端数据
        /// </summary>
        public static void ConfirmZS()
        {
            XmlDocument doc = new XmlDocument();
            BGXXModel bgxx = new BGXXModel();
            List<FpModel> fpxxList = new List<FpModel>();
            // An empty report model and empty invoice list are passed, so the request carries only
            // what FormXMLByModel adds for empty input.
            doc = FormXMLByModel(bgxx, fpxxList);
            string remsg = "";
            //发送服务端，获取授权列表
            if (HttpsSender.SendMsg(@"zsbg.do", doc.InnerXml.ToString(), out remsg) == 0)
            {
                Logger.Debug("授权列表返回信息：" + remsg);

                // An empty reply leaves every *_ZS field at its previous value.
                if ("" != remsg)
                {
                    XmlDocument base64doc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities
                    // referenced by the reply.
                    base64doc.XmlResolver = null;

                    base64doc.LoadXml(remsg);
                    Logger.Debug(@"返回XML内容：" + base64doc.InnerXml);
                    if (string.IsNullOrEmpty(base64doc.InnerXml))
                    {
                        Logger.Debug("返回XML内容为空");
                    }
                    else
                    {
                        // The reply must contain an MSG element: the indexer yields null when
                        // there is none, and reading ChildNodes then throws.
                        XmlNodeList nodelist = base64doc.GetElementsByTagName("MSG")[0].ChildNodes;

                        // Names match case-insensitively, and unknown names are ignored. CERT1,
                        // CERT2 and CSSCERT are only overwritten by non-empty text, while CODE,
                        // MESSAGE, ENVELOPE and KMSCERT take whatever text arrives, including
                        // empty.
                        foreach (XmlNode node in nodelist)
                        {

                            if (string.Equals(node.Name, @"CODE", StringComparison.CurrentCultureIgnoreCase))
                            {
                                CODE_ZS = node.InnerText;
                            }
                            else if (string.Equals(node.Name, @"MESSAGE", StringComparison.CurrentCultureIgnoreCase))
                            {
                                MESSAGE_ZS = node.InnerText;
                            }
                            else if (string.Equals(node.Name, @"CERT1", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                            {
                                CERT1_ZS = node.InnerText;
                            }
                            else if (string.Equals(node.Name, @"CERT2", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                            {
                                CERT2_ZS = node.InnerText;
                            }
                            else if (string.Equals(node.Name, @"ENVELOPE", StringComparison.CurrentCultureIgnoreCase))
                            {
                                ENVELOPE_ZS = node.InnerText;
                            }
                            else if (string.Equals(node.Name, @"KMSCERT", StringComparison.CurrentCultureIgnoreCase))
                            {
                                KMSCERT_ZS = node.InnerText;
                            }
                            else if (string.Equals(node.Name, @"CSSCERT", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(node.InnerText))
                            {
                                CSSCERT_ZS = node.InnerText;
                            }
                        }
                    }
                }

            }
            else
            {
                Logger.Debug("上传服务端数据出现错误：" + remsg);
                MessageManager.ShowMsgBox("INP-242405", new string[] { remsg });
                return;
            }
        }


        /// <summary>
        /// 获取随机数
        /// </summary>
        public static string GetUserPinFromName()
        {
            string text = string.Empty;
            // A non-empty userPinAgin wins; otherwise the value is looked up from uName.
            if (!("" != userPinAgin))
            {
                string pin = uName;
                string TMPPIN = "pin=" + System.BitConverter.ToString(ToolUtil.GetBytes(pin)).Replace("-", "");


                Logger.Debug("PIN2222222：" + TMPPIN);

                // The bytes of uName become uppercase hex with the dashes removed, e.g. bytes 0x41
                // 0x42 give "4142", and the lookup key is then "pin=4142".
                string valuetemp = System.BitConverter.ToString(ToolUtil.GetBytes(pin));
                Logger.Debug("PIN11111：" + valuetemp);
                string value = valuetemp.Replace("-", "");

                string propertyResult = PropertyUtil.GetValue("pin=" + value);
                // Only a run of asterisks as long as the value is logged, not the value itself.
                Logger.Debug("ssssspinpinpinpinpinpin：" + new string('*', propertyResult.Length));
                int i = propertyResult.IndexOf("-");
                Logger.Debug("-------------------------：" + i);
                // Keeps the text after the first '-'. When there is no '-', IndexOf gives -1 and
                // Substring(0) returns the whole value.
                text = propertyResult.Substring(i + 1);
            }
            else
            {
                text = userPinAgin;
            }
            Logger.Debug("随机数：" + new string('*', text.Length));
            return text;
        }

        /// <summary>
        /// 形成远程申报的客户端提交服务端的请求
        /// </summary>
        /// <param name="string_0"></param>
        public static XmlDocument SendToServerResultXML_ZS(string string_0)
        {
            XmlDocument XmlDocument_0 = new XmlDocument();
            // This local card shadows the static taxCard field for the rest of the method.
            TaxCard taxCard = TaxCardFactory.CreateTaxCard();
            try
            {
                //XML头
                XmlDocument_0.AppendChild(XmlDocument_0.CreateXmlDeclaration("1.0", "utf8", ""));

                //最外层的
                XmlNode xmlNode = XmlDocument_0.CreateNode(XmlNodeType.Element, @"CA", "");
                XmlDocument_0.AppendChild(xmlNode);

                XmlNode xmlNode2 = XmlDocument_0.CreateNode(XmlNodeType.Element, @"BSP", "");
                xmlNode.AppendChild(xmlNode2);

                // xw_type is fixed to "N", xw_cmd carries the caller's command, and xw_cInfo2
                // takes the raw GetInvControlNum value, not the NormalizeInvControlNum result.
                XmlElement xmlelement_ = XmlDocument_0.CreateElement(@"xw_type");
                xmlelement_.InnerText = "N";
                xmlNode2.AppendChild(xmlelement_);
                XmlElement xmlelement_2 = XmlDocument_0.CreateElement(@"xw_cmd");
                xmlelement_2.InnerText = string_0;
                xmlNode2.AppendChild(xmlelement_2);
                XmlElement xmlelement_4 = XmlDocument_0.CreateElement(@"xw_cInfo1");
                xmlelement_4.InnerText = taxCard.OldTaxCode;
                xmlNode2.AppendChild(xmlelement_4);
                XmlElement xmlelement_5 = XmlDocument_0.CreateElement(@"xw_cInfo2");
                xmlelement_5.InnerText = taxCard.GetInvControlNum();
                xmlNode2.AppendChild(xmlelement_5);
                XmlElement xmlelement_6 = XmlDocument_0.CreateElement(@"xw_cInfo3");
                // These children are created up front and appended below in the same order on both
                // branches; on the failure branch all but msg stay empty.
                XmlElement xmlelement8 = XmlDocument_0.CreateElement(@"msg");
                XmlElement xmlelement9 = XmlDocument_0.CreateElement(@"userName");
                XmlElement xmlelement10 = XmlDocument_0.CreateElement(@"usesr_ID");
                XmlElement xmlelement11 = XmlDocument_0.CreateElement(@"endDate");
                XmlElement xmlelement13 = XmlDocument_0.CreateElement(@"cb");

                // The PIN, together with ClientID and ClientSecret, is used to fetch the
                // certificate details. This happens even when the success flag is false.
                string pinnum = GetUserPinFromName();

                //获取证书详情
                TaxChange.TCCertInfo cetinfo = TaxChange.TaxCgUtils.GetCertDetail(pinnum, ClientID, ClientSecret);

                // The flag lives in WsbgInfo, so its value depends on whatever earlier step set
                // it.
                if (Alritec.Framework.MainForm.Wsbg.WsbgInfo.zsbg_success_flag)
                {
                    xmlelement8.InnerText = "success";
                    xmlelement10.InnerText = cetinfo.UserID;
                    xmlelement11.InnerText = cetinfo.EndDate;
                    xmlelement9.InnerText = cetinfo.UserName;
                    xmlelement13.InnerText = src_ZS;
                    // TAXCODE goes straight under BSP, before xw_cInfo3, and only on this branch.
                    XmlElement xmlelement14 = XmlDocument_0.CreateElement(@"TAXCODE");
                    xmlelement14.InnerText = cetinfo.Nsrsbh;
                    xmlNode2.AppendChild(xmlelement14);


                    string nsrsbh_old = taxCard.TaxCode;
                    // A non-empty narsbh_new overrides the card's TaxCode as the expected taxpayer
                    // number.
                    if ("" != narsbh_new)
                    {
                        nsrsbh_old = narsbh_new;
                    }
                    //证书中的纳税人识别号与开票系统不一致
                    if (nsrsbh_old != cetinfo.Nsrsbh)
                    {
                        // Clearing the shared flag also affects later callers, not just this
                        // document, and the msg element is switched to failed.
                        Alritec.Framework.MainForm.Wsbg.WsbgInfo.zsbg_success_flag = false;
                        xmlelement8.InnerText = "failed";
                        MessageManager.ShowMsgBox("INP-242405", new string[] { "您的移动证书的使用模式与本企业发票纳税人识别号（" + cetinfo.Nsrsbh + "）开票系统不匹配" + "（" + nsrsbh_old });
                    }

                }
                else
                {
                    xmlelement8.InnerText = "failed";
                }

                xmlelement_6.AppendChild(xmlelement8);
                xmlelement_6.AppendChild(xmlelement10);
                xmlelement_6.AppendChild(xmlelement11);
                xmlelement_6.AppendChild(xmlelement9);
                xmlelement_6.AppendChild(xmlelement13);
                xmlNode2.AppendChild(xmlelement_6);

            }
            catch (Exception ex)
            {
                // Any exception is only logged, so the caller receives whatever part of the
                // document had been built by then.
                Logger.Debug("形成远程申报的客户端提交服务端的请求出错：" + ex.Message);
            }
            return XmlDocument_0;
        }

        /// <summary>
        /// Runs once, before the first use of any static member, so the shared taxCard read by
        /// CheckInvoicePeriodClosed already exists then.
        /// </summary>
        static WsbgClientAndServer()
        {
            Logger = LogUtil.GetLogger<WsbgClientAndServer>();
            bgxx_number = 0;
            bgxx_nmuber_qycstb = 0;
            taxCard = TaxCardFactory.CreateTaxCard();
            hysqdm_name = "";
            hysqdm = "";
            hysqmc = "";
            hysqdm_old = "";
            hysqmc_old = "";
            //服务器时间
            fwqsj = "";
            hysqxxList = new List<HYSQModel>();
            hysqxxList_Temp = new List<HYSQModel>();
            hysqxxList_old = new List<HYSQModel>();
            hysqxxList_QYCSTB = new List<HYSQModel>();
            hysqxxList_Temp_QYCSTB = new List<HYSQModel>();
            hysqxxList_old_QYCSTB = new List<HYSQModel>();
            DeFlag = "Success";
            DeFPFlag = false;
            XTSZ_WSBG = false;
            QYCSTB = false;
            XGMZP_FLAG = "N";
            XZHYPZ = "";
            Bspbz = false;
            Zjztwlfp = false;
            FjFinished = false;
            Cpyzjzt = false;
            //文件是否生成结束
            shbg = false;
            //远程申报纳税人识别号
            ynsrsbh = "";
            //证书报告的临时变量
            zsbg = false;
            //证书请求服务端返回的参数
            CODE_ZS = string.Empty;
            // The reply fields start empty, so they stay empty until ConfirmZS gets a reply that
            // carries them.
            MESSAGE_ZS = string.Empty;
            CERT1_ZS = string.Empty;
            CERT2_ZS = string.Empty;
            ENVELOPE_ZS = string.Empty;
            KMSCERT_ZS = string.Empty;
            CSSCERT_ZS = string.Empty;
            src_ZS = "";
            //证书随机数
            zssjs = "";
            //证书服务器时间
            zsfwqsj = "";
            //证书是否自动下载
            zsdownload_IS = false;
            // With both of these empty, GetUserPinFromName builds its lookup key from an empty
            // name until uName is set.
            userPinAgin = "";
            uName = "";
            narsbh_new = "";
            sqxx_old = "";
            XJSPJG_Success = false;
            XBSPJG_Success = false;
            XZSJG_Success = false;
            // Unlike most flags here, ReadZS and bspSJS start true, and DeFlag and zsbg_ss start
            // as "Success".
            ReadZS = true;//读取证书标志
            ClientID = "";
            ClientSecret = "";
            bspSJS = true;
            result_zsbg = "";
            result_zsbgOnly = "";
            bsp_message = "";
            zsbg_ss = "Success";
            TZQSLSQBS = "";
            KKJTZQSL_JZSJ = "";
        }
    }
}
