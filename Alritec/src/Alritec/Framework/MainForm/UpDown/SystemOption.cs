/*
 * Downloads system option parameters from the server and acts on the reply. UpdateSystemOption
 * deletes a local file beside the executing assembly, builds a request and branches on
 * RuntimeSettings.IsCardReady. When the card is not ready, the request goes through baseXML to
 * dowork on a new STA thread. When it is ready, the request is sent synchronously and the reply is
 * loaded into the card data. In both paths a non-zero send result sets the StateFlags verify
 * fields to failed. dowork also records the enabled invoice types, may warn about a server
 * deadline and may open WsbgStartForm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.MessageDlg;
using Alritec.Framework.Plugin.Core.Https;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.MainForm.Wsbg;
using Alritec.FrameWork.MainForm.Wsbg;
using App.Logging;
using App.Storage;
using AppState;
using TaxDeviceConfig;
using InvoiceXml;
namespace Alritec.Framework.MainForm.UpDown
{
    public class SystemOption
    {
        /// <summary>
        /// Full path of the local file removed at the start of each update; dowork uses it only in
        /// a log line.
        /// </summary>
        string orgSOXML = "";
        /// <summary>
        /// Hands the request from UpdateSystemOption to dowork, so it must be set before the thread
        /// starts; empty means nothing is sent.
        /// </summary>
        string baseXML = "";
        /// <summary>
        /// Static, so every instance shares it; only dowork's success path sets it, to the raw
        /// reply.
        /// </summary>
        public static string xmlFromServer = "";

        /// <summary>
        /// One handler per instance builds the request and, in the card-ready path, loads the
        /// reply.
        /// </summary>
        InvoiceXmlHandler webservice = new InvoiceXmlHandler();

        public void UpdateSystemOption()
        {
            try
            {
                String path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                orgSOXML = Path.Combine(Path.GetDirectoryName(path), AttributeName.QYXXFileName);
                if (File.Exists(orgSOXML))
                    File.Delete(orgSOXML);

                XmlDocument call = new XmlDocument();
                if (!RuntimeSettings.IsCardReady)
                {
                    call = webservice.BuildRequestXml();
                    baseXML = call.InnerXml;
                    // The thread is started but never joined, so UpdateSystemOption returns before
                    // the send finishes. STA is required because dowork may show Windows Forms
                    // dialogs.
                    Thread OpenFormSelectThread = new Thread(new ThreadStart(dowork));
                    OpenFormSelectThread.SetApartmentState(ApartmentState.STA);
                    OpenFormSelectThread.Start();
                }
                else
                {
                    call = webservice.BuildRequestXml();
                    if (call != null)
                    {
                        //校验服务器返回数据时防止数据被串改，保存原始XML用于验签用  
                        DataStorage.SaveXml(call, "SOXml");
                        String reXML = "";
                        FileLogger.LogMessage("send:" + call.InnerXml);

                        // A non-zero result marks verification failed: VerifyFlag and ControlFlag
                        // become false, and the reply text goes into VerifyResult and
                        // VerifyDetail.
                        if (HttpsSender.SendMsg("SystemOption", call.InnerXml.ToString(), out reXML) != 0)
                        {
                            FileLogger.LogSafe("rece:" + reXML.ToString());
                            StateFlags.VerifyFlag = false;
                            StateFlags.VerifyResult = "验签返回：" + reXML;
                            StateFlags.ControlFlag = false;
                            StateFlags.VerifyDetail = StateFlags.ProductName + "验签服务器返回内容未通过。" + reXML;
                        }
                        else
                        {
                            FileLogger.LogMessage("验签通过：" + reXML.ToString());
                            XmlDocument xmlReturn = new XmlDocument();
                            xmlReturn.LoadXml(reXML);
                            DataStorage.SaveXml(xmlReturn, "SOXmlReturn");

                            // The reply is loaded before the TaxCard instance below is created and
                            // checked.
                            webservice.LoadTaxCardXml(xmlReturn);
                            //成品卡提示
                            MessageHelper.MsgWait();
                            TaxCard newCard = TaxCard.CreateInstance(CTaxCardType.STExport);
                            // Only a non-null card reporting SoftVersion exactly "4.0" logs the
                            // pass message; any other case logs the fail message.
                            if (newCard != null
                                && newCard.SoftVersion == "4.0")
                            {
                                FileLogger.LogMessage("税控客户端通过准入测试！");
                            }
                            else
                            {
                                FileLogger.LogMessage("税控客户端未通过准入测试！");
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // Errors are only logged; StateFlags are not changed here.
                FileLogger.LogSafe("更新系统级参数：" + ee.ToString());
            }
        }


        private void dowork()
        {
            // An empty request means nothing was built to send, so only the two paths are logged.
            if (baseXML == "")
            {
                FileLogger.LogMessage("写入失败：" + baseXML + "，本地文件：" + orgSOXML);
            }
            else
            {
                try
                {
                    string strRes = "";
                    // The request is stored encrypted before sending, and the reply is stored
                    // under "SOXmlReturn" on both outcomes.
                    FormMain.SaveEncrypt("SystemOption", baseXML, "SOXml");
                    if (HttpsSender.SendMsg("SystemOption", baseXML, out strRes) != 0)
                    {
                        FileLogger.LogSafe("rece:" + strRes.ToString());
                        FormMain.SaveEncrypt("SystemOption", strRes.ToString(), "SOXmlReturn");
                        StateFlags.VerifyFlag = false;
                        StateFlags.VerifyResult = "验签返回：" + strRes;
                        StateFlags.ControlFlag = false;
                        StateFlags.VerifyDetail = StateFlags.ProductName + "验签服务器返回内容未通过。" + strRes;
                    }
                    else
                    {
                        XmlDocument call = new XmlDocument();
                        call.LoadXml(strRes);
                        FormMain.SaveEncrypt("SystemOption", strRes, "SOXmlReturn");

                        //成品卡提示
                        TaxCard newCard = TaxCardFactory.CreateTaxCard();
                        // Set only after the reply has parsed as XML.
                        xmlFromServer = strRes;
                        FileLogger.LogMessage("服务器通用配置参数信息已下载。");
                        // Each true QYLX flag appends its label, and every label except the last
                        // carries a trailing "、". With ISZYFP and ISJDC set, the result is
                        // "增值税发票、机动车发票、", which keeps its trailing separator.
                        String tipInfo = "";
                        if (newCard.QYLX.ISZYFP == true)
                        {
                            tipInfo = tipInfo + "增值税发票、";
                        }
                        if (newCard.QYLX.ISPTFP == true)
                        {
                            tipInfo = tipInfo + "普通发票、";
                        }
                        if (newCard.QYLX.ISJDC == true)
                        {
                            tipInfo = tipInfo + "机动车发票、";
                        }
                        if (newCard.QYLX.ISPTFPDZ == true)
                        {
                            tipInfo = tipInfo + "电子发票、";
                        }
                        if (newCard.QYLX.ISPTFPJSP == true)
                        {
                            tipInfo = tipInfo + "卷式发票、";
                        }
                        if (newCard.QYLX.ISESC == true)
                        {
                            tipInfo = tipInfo + "二手车发票";
                        }
                        PropertyUtil.SetValue("extendedInvoicingFunction", tipInfo);

                        FileLogger.LogMessage("发票种类：" + tipInfo);

                        //写卡提示
                        BGXXModel wsbgm1 = new BGXXModel();
                        List<FpModel> wsbgFpModel1 = new List<FpModel>();

                        // QYCSTB is set before the analysis call. The static WsbgClientAndServer
                        // fields tested below are read only after this call.
                        WsbgClientAndServer.QYCSTB = true;
                        WsbgClientAndServer.AnalyzeFromServer_BGXX_QYCSTB(call, ref wsbgm1, ref wsbgFpModel1);
                        if ("1" == WsbgClientAndServer.TZQSLSQBS
                            && WsbgClientAndServer.KKJTZQSL_JZSJ != "")
                        {
                            String KKJTZQSL_JZSJ_ShowTime = "";
                            // Only a 14-character value is reformatted, turning YYYYMMDDhhmmss
                            // into "YYYY-MM-DD hh:mm:ss". Any other length leaves the display text
                            // empty in the prompt and log.
                            if (WsbgClientAndServer.KKJTZQSL_JZSJ.Length == 14)
                            {
                                KKJTZQSL_JZSJ_ShowTime = WsbgClientAndServer.KKJTZQSL_JZSJ.Substring(0, 4) + "-" + WsbgClientAndServer.KKJTZQSL_JZSJ.Substring(4, 2) + "-" + WsbgClientAndServer.KKJTZQSL_JZSJ.Substring(6, 2) + " " + WsbgClientAndServer.KKJTZQSL_JZSJ.Substring(8, 2) + ":" + WsbgClientAndServer.KKJTZQSL_JZSJ.Substring(10, 2) + ":" + WsbgClientAndServer.KKJTZQSL_JZSJ.Substring(12, 2);
                            }
                            // Both values use the same digit layout, so the string comparison
                            // follows time order when the server value is 14 digits. The prompt
                            // appears when the server time is later than the card clock.
                            String ztzzqsl_jzsj = newCard.TaxClock.ToString("yyyyMMddHHmmss");
                            String texTiemStr = "";
                            if (WsbgClientAndServer.KKJTZQSL_JZSJ.CompareTo(ztzzqsl_jzsj) > 0)
                            {
                                if (texTiemStr != WsbgClientAndServer.KKJTZQSL_JZSJ)
                                {
                                    Alritec.Framework.Plugin.Core.MessageBoxHelper.Show("发票领用存系统请求申报的税控设备未进行税控安全参数更新，导致后续开票和抄报税无法进行。" + KKJTZQSL_JZSJ_ShowTime + "之前开具的蓝字发票无法进行红字发票信息表开具，请于此时间点前同开票系统管理人员联系，进行数据等更新（可等待24小时后自动更新，也可在网站上咨询如何快速解决），确保开票业务正常进行。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                FileLogger.LogMessage("发票领用存系统请求申报的税控设备进行税控安全参数更新，更新时间:" + KKJTZQSL_JZSJ_ShowTime + "，当前时间：" + ztzzqsl_jzsj);
                            }
                        }
                        // A date-only string; it is compared as text against the fixed date below.
                        String updatePZSQTime = newCard.TaxClock.ToString("yyyy-MM-dd");
                        // Nothing to prompt when the analysis found no entries and an empty list.
                        if (WsbgClientAndServer.bgxx_nmuber_qycstb == 0 && wsbgFpModel1.Count == 0)
                        {
                            FileLogger.LogMessage("暂无推荐增用的论坛信息！");
                        }
                        else
                            if (!(updatePZSQTime.CompareTo("2018-01-01") >= 0
                                || WsbgClientAndServer.bgxx_nmuber_qycstb != 0
                                || wsbgFpModel1.Count != 1
                                || !wsbgFpModel1[0].InvoiceTypeCode.Equals("0")
                                || !newCard.QYLX.ISXGM
                                || "1".Equals(WsbgClientAndServer.XGMZP_FLAG)))
                        {
                            FileLogger.LogMessage("不符合抄报时不提示增用。");
                        }
                        else
                        {
                            // A 15-character TaxCode with "MA" at positions 8–9, in either case,
                            // skips the form.
                            if (newCard.TaxCode.Length == 15 && newCard.TaxCode.Substring(8, 2).ToUpper().Equals("MA"))
                            {
                                FileLogger.LogMessage("暂无推荐增用的论坛信息！");
                            }
                            else
                            {
                                //判断是不是台带企业,是台带的企业不可以进行分发票
                                if (newCard.QYLX.ISTDQY)
                                {
                                    FileLogger.LogMessage("税控设备为台带企业不可以进行写卡！");
                                }
                                else
                                {
                                    // The form opens only for a card that reports remote reset.
                                    // Its grids are filled from the analysed model and list, and
                                    // it is shown modally on this STA thread.
                                    if (newCard.IsRemoteResetTaxCard() == true)
                                    {
                                        WsbgStartForm wpm = new WsbgStartForm();
                                        wpm.initDgridview_QYXX(wsbgm1);
                                        wpm.initDgridview_PZSQ(wsbgFpModel1);
                                        wpm.ShowDialog();
                                    }
                                    else
                                    {
                                        FileLogger.LogMessage("税控设备未设置为远程抄报或服务器下载税号和下载上传设置不一致。");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Files already saved and xmlFromServer stay as they were when a later step
                    // throws.
                    FileLogger.LogSafe("更新系统公告时报错：" + e.ToString());
                }
            }
        }
    }
}
