/*
 * Builds GBK-declared request XML documents from the local tax card, and parses a server response
 * into static flags and strings on this partial class. Both request builders read the static
 * taxCard, the shbg flag and the text returned by DzdzxxClassDal.GetSQXX, and copy that text into
 * sqxx_old. The parser requires a code element of "0000", then walks the children of the first
 * response element, sets fields such as Bspbz, ClientID and DeFPFlag, and passes a business child
 * to AnalyzeFromServer_BGXX. taxCard must be assigned before either builder runs. All state is
 * static, so every caller shares and overwrites the same fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Alritec.Framework.MainForm.UpDown;
using Alritec.Framework.MainForm.Wsbg;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.FTaxBase;
using log4net;
namespace Alritec.FrameWork.MainForm.Wsbg
{
    public partial class WsbgClientAndServer
    {
        /// <summary>
        /// Builds a declaration, a business root with one REQUEST child, and then appends the
        /// fields to REQUEST in a fixed order. If any step throws, the exception is only logged,
        /// and the caller gets the document as far as it was built. For example, a null taxCard
        /// fails at nsrsbh, which leaves REQUEST holding only FlowCode. The return value alone does
        /// not show that the document is incomplete.
        /// </summary>
        public static XmlDocument SendToServerFirstXML()
        {
            DzdzxxClassDal dzdzxxClassDal = new DzdzxxClassDal();
            XmlDocument xmlDocument = new XmlDocument();
            new SQXXLIST();
            try
            {
                // The declaration names GBK. XmlDocument.Save to a file or stream encodes with it,
                // while OuterXml is a .NET string that is unaffected by it.
                XmlDeclaration newChild = xmlDocument.CreateXmlDeclaration("1.0", "GBK", "");
                xmlDocument.AppendChild(newChild);
                // The empty namespace argument gives unqualified element names. business becomes
                // the document element, and REQUEST is its only child, holding every field below.
                XmlNode xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, "business", "");
                xmlDocument.AppendChild(xmlNode);
                XmlNode xmlNode2 = xmlDocument.CreateNode(XmlNodeType.Element, "REQUEST", "");
                xmlNode.AppendChild(xmlNode2);
                XmlElement xmlElement = xmlDocument.CreateElement("FlowCode");
                xmlElement.InnerText = "Y";
                xmlNode2.AppendChild(xmlElement);
                XmlElement xmlElement2 = xmlDocument.CreateElement("nsrsbh");
                xmlElement2.InnerText = taxCard.TaxCode;
                xmlNode2.AppendChild(xmlElement2);
                XmlElement xmlElement3 = xmlDocument.CreateElement("CompressCode");
                xmlElement3.InnerText = taxCard.CompressCode;
                xmlNode2.AppendChild(xmlElement3);
                XmlElement xmlElement4 = xmlDocument.CreateElement("FXBZ");
                xmlElement4.InnerText = taxCard.SQInfo.FXBZ;
                xmlNode2.AppendChild(xmlElement4);
                XmlElement xmlElement5 = xmlDocument.CreateElement("DHYBZ");
                xmlElement5.InnerText = taxCard.SQInfo.DHYBZ;
                xmlNode2.AppendChild(xmlElement5);
                // The card clock is read first, and it is used only if taxCard.RetCode is 0 when
                // checked after that call. Otherwise the TaxClock property is sent instead.
                DateTime cardClock = taxCard.GetCardClock();
                string innerText;
                if (taxCard.RetCode == 0)
                {
                    // The format is fourteen digits with a 24-hour hour. A time of 14:05:09 ends
                    // the string with 140509.
                    innerText = cardClock.ToString("yyyyMMddHHmmss");
                }
                else
                {
                    innerText = taxCard.TaxClock.ToString("yyyyMMddHHmmss");
                }
                XmlElement xmlElement6 = xmlDocument.CreateElement("TaxClock");
                xmlElement6.InnerText = innerText;
                xmlNode2.AppendChild(xmlElement6);
                XmlElement xmlElement7 = xmlDocument.CreateElement("Hashnsrsbh");
                xmlElement7.InnerText = taxCard.GetHashTaxCode();
                xmlNode2.AppendChild(xmlElement7);
                XmlElement xmlElement8 = xmlDocument.CreateElement("jqbh");
                xmlElement8.InnerText = taxCard.Machine.ToString();
                xmlNode2.AppendChild(xmlElement8);
                XmlElement xmlElement9 = xmlDocument.CreateElement("clientver");
                xmlElement9.InnerText = taxCard.GetStateInfo(false).DriverVersion;
                xmlNode2.AppendChild(xmlElement9);
                XmlElement xmlElement10 = xmlDocument.CreateElement("fplxdm");
                xmlElement10.InnerText = taxCard.GetInvControlNum();
                xmlNode2.AppendChild(xmlElement10);
                // ysbbh repeats the CompressCode value, so the same text appears under both
                // element names.
                XmlElement xmlElement11 = xmlDocument.CreateElement("ysbbh");
                xmlElement11.InnerText = taxCard.CompressCode;
                xmlNode2.AppendChild(xmlElement11);
                XmlElement xmlElement12 = xmlDocument.CreateElement("skpdm");
                xmlElement12.InnerText = taxCard.RegionCode;
                xmlNode2.AppendChild(xmlElement12);
                XmlElement xmlElement13 = xmlDocument.CreateElement("DLL_VERSION");
                xmlElement13.InnerText = ProductName.innerVersion;
                xmlNode2.AppendChild(xmlElement13);
                XmlElement xmlElement14 = xmlDocument.CreateElement("shbg");
                // The static shbg flag is written as the literal Y or N.
                if (shbg)
                {
                    xmlElement14.InnerText = "Y";
                }
                else
                {
                    xmlElement14.InnerText = "N";
                }
                xmlNode2.AppendChild(xmlElement14);
                XmlElement xmlElement15 = xmlDocument.CreateElement("sqxx");
                // If GetSQXX throws, no sqxx element is appended, and sqxx_old keeps whatever an
                // earlier call stored.
                xmlElement15.InnerText = dzdzxxClassDal.GetSQXX();
                // sqxx_old is set from the element just filled, so it matches exactly the sqxx
                // text placed in this request.
                WsbgClientAndServer.sqxx_old = xmlElement15.InnerText;
                xmlNode2.AppendChild(xmlElement15);
            }
            catch (Exception)
            {
                WsbgClientAndServer.Logger.Debug("生成请求报文过程出现异常");
            }
            return xmlDocument;
        }

        /// <summary>
        /// Produces the same request as SendToServerFirstXML, with one extra BGSJZL element holding
        /// "11" as the second child of REQUEST, right after FlowCode. All other fields, their
        /// order, the clock choice, the shbg mapping, the sqxx_old update and the
        /// log-and-return-partial behaviour on exceptions are the same.
        /// </summary>
        public static XmlDocument SendToServerFirstXMLZS()
        {
            DzdzxxClassDal dzdzxxClassDal = new DzdzxxClassDal();
            XmlDocument xmlDocument = new XmlDocument();
            new SQXXLIST();
            try
            {
                XmlDeclaration newChild = xmlDocument.CreateXmlDeclaration("1.0", "GBK", "");
                xmlDocument.AppendChild(newChild);
                XmlNode xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, "business", "");
                xmlDocument.AppendChild(xmlNode);
                XmlNode xmlNode2 = xmlDocument.CreateNode(XmlNodeType.Element, "REQUEST", "");
                xmlNode.AppendChild(xmlNode2);
                XmlElement xmlElement = xmlDocument.CreateElement("FlowCode");
                xmlElement.InnerText = "Y";
                xmlNode2.AppendChild(xmlElement);
                // BGSJZL sits before nsrsbh, so every later field is shifted by one position
                // compared with the other builder.
                XmlElement xmlElement2 = xmlDocument.CreateElement("BGSJZL");
                xmlElement2.InnerText = "11";
                xmlNode2.AppendChild(xmlElement2);
                XmlElement xmlElement3 = xmlDocument.CreateElement("nsrsbh");
                xmlElement3.InnerText = taxCard.TaxCode;
                xmlNode2.AppendChild(xmlElement3);
                XmlElement xmlElement4 = xmlDocument.CreateElement("CompressCode");
                xmlElement4.InnerText = taxCard.CompressCode;
                xmlNode2.AppendChild(xmlElement4);
                XmlElement xmlElement5 = xmlDocument.CreateElement("FXBZ");
                xmlElement5.InnerText = taxCard.SQInfo.FXBZ;
                xmlNode2.AppendChild(xmlElement5);
                XmlElement xmlElement6 = xmlDocument.CreateElement("DHYBZ");
                xmlElement6.InnerText = taxCard.SQInfo.DHYBZ;
                xmlNode2.AppendChild(xmlElement6);
                // Same rule as the other builder: the card clock is used when RetCode is 0 after
                // GetCardClock, and TaxClock is used otherwise.
                DateTime cardClock = taxCard.GetCardClock();
                string innerText;
                if (taxCard.RetCode == 0)
                {
                    innerText = cardClock.ToString("yyyyMMddHHmmss");
                }
                else
                {
                    innerText = taxCard.TaxClock.ToString("yyyyMMddHHmmss");
                }
                XmlElement xmlElement7 = xmlDocument.CreateElement("TaxClock");
                xmlElement7.InnerText = innerText;
                xmlNode2.AppendChild(xmlElement7);
                XmlElement xmlElement8 = xmlDocument.CreateElement("Hashnsrsbh");
                xmlElement8.InnerText = taxCard.GetHashTaxCode();
                xmlNode2.AppendChild(xmlElement8);
                XmlElement xmlElement9 = xmlDocument.CreateElement("jqbh");
                xmlElement9.InnerText = taxCard.Machine.ToString();
                xmlNode2.AppendChild(xmlElement9);
                XmlElement xmlElement10 = xmlDocument.CreateElement("clientver");
                xmlElement10.InnerText = taxCard.GetStateInfo(false).DriverVersion;
                xmlNode2.AppendChild(xmlElement10);
                XmlElement xmlElement11 = xmlDocument.CreateElement("fplxdm");
                xmlElement11.InnerText = taxCard.GetInvControlNum();
                xmlNode2.AppendChild(xmlElement11);
                XmlElement xmlElement12 = xmlDocument.CreateElement("ysbbh");
                xmlElement12.InnerText = taxCard.CompressCode;
                xmlNode2.AppendChild(xmlElement12);
                XmlElement xmlElement13 = xmlDocument.CreateElement("skpdm");
                xmlElement13.InnerText = taxCard.RegionCode;
                xmlNode2.AppendChild(xmlElement13);
                XmlElement xmlElement14 = xmlDocument.CreateElement("DLL_VERSION");
                xmlElement14.InnerText = ProductName.innerVersion;
                xmlNode2.AppendChild(xmlElement14);
                XmlElement xmlElement15 = xmlDocument.CreateElement("shbg");
                if (shbg)
                {
                    xmlElement15.InnerText = "Y";
                }
                else
                {
                    xmlElement15.InnerText = "N";
                }
                xmlNode2.AppendChild(xmlElement15);
                XmlElement xmlElement16 = xmlDocument.CreateElement("sqxx");
                xmlElement16.InnerText = dzdzxxClassDal.GetSQXX();
                // The sqxx text sent here also replaces sqxx_old, so whichever builder ran last
                // decides its value.
                WsbgClientAndServer.sqxx_old = xmlElement16.InnerText;
                xmlNode2.AppendChild(xmlElement16);
            }
            catch (Exception)
            {
                WsbgClientAndServer.Logger.Debug("生成请求报文过程出现异常");
            }
            return xmlDocument;
        }

        /// <summary>
        /// Parses a server reply and updates static fields. bgxxmodel_0 and list_0 are not touched
        /// here; they are only passed on to AnalyzeFromServer_BGXX when a business child is found.
        /// Any exception, including one raised inside that call, is caught and logged, so the ref
        /// arguments may be left partly updated.
        /// </summary>
        public static void AnalyzeOptionFormServer(XmlDocument xmlDocument_0, ref BGXXModel bgxxmodel_0, ref List<FpModel> list_0)
        {
            bool flag = true;
            if (flag)
            {
                try
                {
                    // XmlNodeList's indexer returns null when no element matches, so a reply with
                    // no code element takes the same logged path as a code other than "0000".
                    XmlNode xmlNode = xmlDocument_0.GetElementsByTagName("code")[0];
                    flag = (xmlNode == null || xmlNode.InnerText != "0000");
                    if (flag)
                    {
                        WsbgClientAndServer.Logger.Debug("响应报文解析异常");
                    }
                    else
                    {
                        // GetElementsByTagName matches case-sensitively, so only a lowercase
                        // response element is found. If there is none, the indexer gives null,
                        // ChildNodes throws NullReferenceException, and the catch below logs it.
                        XmlNodeList childNodes = xmlDocument_0.GetElementsByTagName("response")[0].ChildNodes;
                        flag = (childNodes == null || childNodes.Count < 1);
                        if (!flag)
                        {
                            // Each child is tested against the known names in sequence, and the
                            // first name that matches decides what happens. A known name with
                            // empty text falls through every test and is ignored, so the matching
                            // field keeps its previous value. Repeated names are processed in
                            // document order, so for string fields the last non-empty one wins.
                            foreach (object obj in childNodes)
                            {
                                XmlNode xmlNode2 = (XmlNode)obj;
                                // Names are compared ignoring case under the current culture, but
                                // the value test below is an exact ordinal match on "Y". For
                                // example, <BSP>y</BSP> sets Bspbz to false.
                                flag = (string.Equals(xmlNode2.Name, "bsp", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                if (flag)
                                {
                                    flag = ("Y" == xmlNode2.InnerText);
                                    if (flag)
                                    {
                                        WsbgClientAndServer.Bspbz = true;
                                    }
                                    else
                                    {
                                        WsbgClientAndServer.Bspbz = false;
                                    }
                                }
                                else
                                {
                                    // zjztwlfp follows the same rule: exact "Y" gives true, and
                                    // any other non-empty text gives false.
                                    flag = (string.Equals(xmlNode2.Name, "zjztwlfp", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                    if (flag)
                                    {
                                        flag = ("Y" == xmlNode2.InnerText);
                                        if (flag)
                                        {
                                            WsbgClientAndServer.Zjztwlfp = true;
                                        }
                                        else
                                        {
                                            WsbgClientAndServer.Zjztwlfp = false;
                                        }
                                    }
                                    else
                                    {
                                        flag = (string.Equals(xmlNode2.Name, "cpyzjzt", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                        if (flag)
                                        {
                                            flag = ("Y" == xmlNode2.InnerText);
                                            if (flag)
                                            {
                                                WsbgClientAndServer.Cpyzjzt = true;
                                            }
                                            else
                                            {
                                                WsbgClientAndServer.Cpyzjzt = false;
                                            }
                                        }
                                        else
                                        {
                                            // FjFinished is also compared without case, so a child
                                            // named fjfinished sets the flag too.
                                            flag = (string.Equals(xmlNode2.Name, "FjFinished", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                            if (flag)
                                            {
                                                flag = ("Y" == xmlNode2.InnerText);
                                                if (flag)
                                                {
                                                    WsbgClientAndServer.FjFinished = true;
                                                }
                                                else
                                                {
                                                    WsbgClientAndServer.FjFinished = false;
                                                }
                                            }
                                            else
                                            {
                                                // The zssj value goes into the field zssjs, not into
                                                // a field named zssj.
                                                flag = (string.Equals(xmlNode2.Name, "zssj", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                                if (flag)
                                                {
                                                    WsbgClientAndServer.zssjs = xmlNode2.InnerText;
                                                }
                                                else
                                                {
                                                    flag = (string.Equals(xmlNode2.Name, "zsfwqsj", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                                    if (flag)
                                                    {
                                                        WsbgClientAndServer.zsfwqsj = xmlNode2.InnerText;
                                                    }
                                                    else
                                                    {
                                                        // ClientID and ClientSecret are stored as raw text.
                                                        // A later non-empty child with the same name
                                                        // overwrites an earlier one.
                                                        flag = (string.Equals(xmlNode2.Name, "ClientID", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                                        if (flag)
                                                        {
                                                            WsbgClientAndServer.ClientID = xmlNode2.InnerText;
                                                        }
                                                        else
                                                        {
                                                            flag = (string.Equals(xmlNode2.Name, "ClientSecret", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                                            if (flag)
                                                            {
                                                                WsbgClientAndServer.ClientSecret = xmlNode2.InnerText;
                                                            }
                                                            else
                                                            {
                                                                flag = (string.Equals(xmlNode2.Name, "fwqsj", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                                                if (flag)
                                                                {
                                                                    WsbgClientAndServer.fwqsj = xmlNode2.InnerText;
                                                                }
                                                                else
                                                                {
                                                                    // The De value is stored and logged. DeFPFlag
                                                                    // becomes true only if the value is exactly "Y" and
                                                                    // XTSZ_WSBG is already true. Nothing here sets
                                                                    // DeFPFlag back to false, so a later "N" leaves an
                                                                    // earlier true in place.
                                                                    flag = (string.Equals(xmlNode2.Name, "De", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                                                    if (flag)
                                                                    {
                                                                        WsbgClientAndServer.DeFlag = xmlNode2.InnerText;
                                                                        WsbgClientAndServer.Logger.Debug("返回防伪代码状态:" + WsbgClientAndServer.DeFlag);
                                                                        flag = ("Y".Equals(WsbgClientAndServer.DeFlag) && WsbgClientAndServer.XTSZ_WSBG);
                                                                        if (flag)
                                                                        {
                                                                            WsbgClientAndServer.DeFPFlag = true;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // The business test uses InnerText, which includes
                                                                        // the text of all descendants. A business child with
                                                                        // nested content therefore counts as non-empty.
                                                                        flag = (string.Equals(xmlNode2.Name, "business", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(xmlNode2.InnerText));
                                                                        if (flag)
                                                                        {
                                                                            // The whole document is passed on, not just this
                                                                            // child, so AnalyzeFromServer_BGXX works from the
                                                                            // document root. Each qualifying business child
                                                                            // triggers another call.
                                                                            WsbgClientAndServer.AnalyzeFromServer_BGXX(xmlDocument_0, ref bgxxmodel_0, ref list_0);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Once the loop finishes, the method returns, so the WsbgInfo updates
                            // below run only when response exists but has no children.
                            return;
                        }
                        // An empty response is treated as "no new information": WsbgFirstFlag is
                        // set, a message for the user is stored, and WsbgSucessFlag is cleared.
                        WsbgInfo.WsbgFirstFlag = true;
                        WsbgInfo.WsbgFirstInfo = "你还没有接收到最新的信息，请返回主界面，点击【检查更新】";
                        WsbgInfo.WsbgSucessFlag = false;
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, at Debug level. The caller gets no
                    // signal that parsing stopped, and the static fields keep the values assigned
                    // before the failure.
                    WsbgClientAndServer.Logger.Debug("解析响应报文过程出现异常：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// A single logger, obtained for the UpDownCore type argument, is shared by every method in
        /// this part of the class.
        /// </summary>
        private static readonly ILog Logger = LogUtil.GetLogger<UpDownCore>();

        public static int bgxx_number = 0;

        public static int bgxx_nmuber_qycstb = 0;

        /// <summary>
        /// Read directly by both request builders with no null check. It must be assigned before
        /// they are called, or the first access throws and a partial document is returned.
        /// </summary>
        public static TaxCard taxCard;

        public static string hysqdm_name = "";

        public static string hysqdm = "";

        public static string hysqmc = "";

        public static string hysqdm_old = "";

        public static string hysqmc_old = "";

        /// <summary>
        /// Filled from a non-empty fwqsj child of the reply, and left unchanged when the reply
        /// lacks one.
        /// </summary>
        public static string fwqsj = "";

        public static List<HYSQModel> hysqxxList = new List<HYSQModel>();

        public static List<HYSQModel> hysqxxList_Temp = new List<HYSQModel>();

        public static List<HYSQModel> hysqxxList_old = new List<HYSQModel>();

        public static List<HYSQModel> hysqxxList_QYCSTB = new List<HYSQModel>();

        public static List<HYSQModel> hysqxxList_Temp_QYCSTB = new List<HYSQModel>();

        public static List<HYSQModel> hysqxxList_old_QYCSTB = new List<HYSQModel>();

        /// <summary>
        /// Raw text of the reply's De element, kept even when it is not "Y".
        /// </summary>
        public static string DeFlag;

        /// <summary>
        /// Set to true by the parser only when DeFlag is "Y" and XTSZ_WSBG is true. The parser
        /// never clears it.
        /// </summary>
        public static bool DeFPFlag;

        /// <summary>
        /// Must be true before parsing for a De value of "Y" to set DeFPFlag.
        /// </summary>
        public static bool XTSZ_WSBG = false;

        public static bool QYCSTB = false;

        public static string XGMZP_FLAG;

        public static string XZHYPZ = "";

        /// <summary>
        /// Set from the reply's bsp element: exactly "Y" gives true, and any other non-empty text
        /// gives false.
        /// </summary>
        public static bool Bspbz = false;

        /// <summary>
        /// Set from the reply's zjztwlfp element by the same exact-"Y" rule.
        /// </summary>
        public static bool Zjztwlfp = false;

        /// <summary>
        /// Set from the reply's FjFinished element by the same exact-"Y" rule.
        /// </summary>
        public static bool FjFinished = false;

        /// <summary>
        /// Set from the reply's cpyzjzt element by the same exact-"Y" rule.
        /// </summary>
        public static bool Cpyzjzt = false;

        /// <summary>
        /// Read by both request builders and sent as Y when true and N when false in the shbg
        /// element.
        /// </summary>
        public static bool shbg = false;

        public static string ynsrsbh;

        public static bool zsbg = false;

        public static string CODE_ZS;

        public static string MESSAGE_ZS;

        public static string CERT1_ZS;

        public static string CERT2_ZS;

        public static string ENVELOPE_ZS;

        public static string KMSCERT_ZS;

        public static string CSSCERT_ZS;

        public static string src_ZS;

        /// <summary>
        /// Holds the text of the reply's zssj element. The parser assigns it only when that text is
        /// non-empty.
        /// </summary>
        public static string zssjs = "";

        /// <summary>
        /// Holds the text of the reply's zsfwqsj element, assigned only when that text is
        /// non-empty.
        /// </summary>
        public static string zsfwqsj = "";

        public static bool zsdownload_IS = false;

        public static string userPinAgin = "";

        public static string uName = "";

        public static string narsbh_new = "";

        /// <summary>
        /// The sqxx text from the most recently built request, so it can be compared with a later
        /// value.
        /// </summary>
        public static string sqxx_old = "";

        public static bool XJSPJG_Success = false;

        public static bool XBSPJG_Success = false;

        public static bool XZSJG_Success = false;

        public static bool ReadZS = false;

        /// <summary>
        /// Taken from the reply's ClientID element, and left as is when the reply has none.
        /// </summary>
        public static string ClientID = "";

        /// <summary>
        /// Taken from the reply's ClientSecret element, and left as is when the reply has none.
        /// </summary>
        public static string ClientSecret = "";

        public static bool bspSJS = false;

        public static string result_zsbg;

        public static string result_zsbgOnly;

        public static string bsp_message;

        public static string zsbg_ss;

        public static string TZQSLSQBS;

        public static string KKJTZQSL_JZSJ;
    }
}
