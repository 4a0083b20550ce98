/*
 * Fetches the latest classification codes from the server and imports them, and reads or writes
 * one stored value through SqliteQueryService. SendDeviceInfoAndApply shows a wait message, builds
 * a default request XML, sends it under "SPFLService" and imports the reply only on a zero return
 * code. The isAuto field decides whether failures also raise an error dialog or are only logged.
 * GetMaxBMBBBH and UpdateBMBBBH each create their own query service and return its result
 * unchanged.
 */
using System;
using Alritec.Framework.Plugin.Core.MessageDlg;
using Alritec.Framework.Plugin.Core.Https;
using App.Logging;
using App.Dialogs;
using AppState;
using InvoiceXml;
using SqliteDataAccess;


namespace Alritec.Framework.MainForm.UpDown
{
    public class SPFLService
    {
        /// <summary>
        /// When true, errors are logged without a dialog; the value is also passed on to
        /// ImportPayload.
        /// </summary>
        public bool isAuto = false;
        public void SendDeviceInfoAndApply()
        {
            // 获取服务器上最新的税控设备分类编码
            try
            {
                MessageHelper.MsgWait("正在更新" + StateFlags.ProductName + "发票分类编码。。。");
                InvoiceXmlHandler proSer = new InvoiceXmlHandler();
                String reXML = proSer.BuildDefaultXml();
                String ret = "";

                FileLogger.LogMessage("sendXML：" + reXML);
                // Zero means success; any other code leaves the server's error text in ret for the
                // log and dialog.
                if (HttpsSender.SendMsg("SPFLService", reXML, out ret) == 0)
                {
                    FileLogger.LogSafe("getXML：" + ret);
                    proSer.ImportPayload(ret, this.isAuto);
                }
                else
                {
                    FileLogger.LogSafe("" + ret);
                    if (false == this.isAuto)
                    {
                        // The no-argument MsgWait call comes before the dialog here and runs again
                        // after the branch.
                        MessageHelper.MsgWait();
                        MessageDialogs.ShowErrorMessage(StateFlags.ProductName + "获取发票分类编码错误，请重新更新EXCT" + ret);
                    }
                }
                MessageHelper.MsgWait();
            }
            catch (Exception e)
            {
                // Exceptions from building, sending or importing all land here and skip the normal
                // MsgWait call.
                MessageHelper.MsgWait();
                FileLogger.LogSafe("获取发票分类编码错误" + e.ToString());
                if (false == this.isAuto)
                {
                    MessageDialogs.ShowErrorMessage("获取发票分类编码错误" + e.Message);
                }
            }
        }

        public string GetMaxBMBBBH()
        {
            SqliteQueryService pros = new SqliteQueryService();
            return pros.GetStringValue();
        }

        public int UpdateBMBBBH(string bmbbbh)
        {
            FileLogger.LogMessage("开始更新BMBBBH：" + bmbbbh);
            SqliteQueryService pros = new SqliteQueryService();
            int iRet = pros.UpdateValue(bmbbbh);
            FileLogger.LogMessage("更新结果：" + bmbbbh);
            return iRet;
        }
    }
}
