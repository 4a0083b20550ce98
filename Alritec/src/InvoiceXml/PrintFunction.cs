/*
 * Two InvoiceXmlHandler methods read XML documents taken from the tax card. LoadTaxCardXml checks
 * the product code and reports problems in one of two places: RuntimeSettings.ResultValues when
 * IsCardReady is set, and StateFlags otherwise. It then collects values from the children of
 * yyzlxx and logs them beside taxCard.SQInfo and taxCard.QYLX. Depending on those values, it may
 * call electronicInvoiceData.SetTaxCardSQXX and then SubmitCommaSeparatedRequest.
 * CollectInvoiceRecords turns each not_return entry under rep_body into a dictionary appended to
 * RuntimeSettings.PendingRecords. Both methods catch every exception and log it instead of
 * rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core.MessageDlg;
using App.Dialogs;
using App.Logging;
using AppState;
using TaxCardAccess;
using TaxDeviceConfig;

namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        /// <summary>
        /// 解析金税托卡中的终端用户文件中的授权信息
        /// </summary>
        public void LoadTaxCardXml(XmlDocument doc)
        {
            // These hold the first cplxDm and bbh elements, or null when the document has none,
            // since the list indexer returns null past its end.
            XmlNode cplxDm;
            XmlNode bbh;
            try
            {
                // With no document, StateFlags is always marked as failed, and ResultValues is
                // filled only when IsCardReady is set; the else branch is skipped, so nothing else
                // runs.
                if (doc == null)
                {
                    if (RuntimeSettings.IsCardReady)
                    {
                        RuntimeSettings.ResultValues["ErrCode"] = "1";
                        RuntimeSettings.ResultValues["ErrMsg"] = "终端用户初始化文件读取异常";
                    }

                    StateFlags.HasError = true;
                    StateFlags.ErrorMessage = "终端用户初始化文件读取异常";
                    StateFlags.IsShow = true;
                    StateFlags.DisplayText = StateFlags.ProductName + "1";
                    FileLogger.LogSafe("终端用户初始化文件读取异常");
                }
                else
                {
                    cplxDm = doc.GetElementsByTagName("cplxDm")[0];
                    bbh = doc.GetElementsByTagName("bbh")[0];

                    // A missing cplxDm or any text other than "2" is treated as a configuration
                    // fault. Without IsCardReady, this returns early and no authorization data is
                    // read. With IsCardReady, the error codes are set and parsing continues; for
                    // example, cplxDm "1" gives the message "产品类型代码：1报税盘初始化异常" followed by the bbh
                    // text.
                    if (cplxDm == null || cplxDm.InnerText != "2")
                    {
                        if (!RuntimeSettings.IsCardReady)
                        {
                            MessageHelper.MsgWait();

                            StateFlags.HasError = true;
                            StateFlags.ErrorMessage = "系统配置错误，请按照本说明书附件《税控系统硬件安装与配置》进行配置" + bbh.InnerText;
                            StateFlags.IsShow = true;
                            StateFlags.DisplayText = StateFlags.ProductName + "系统配置错误" + bbh.InnerText;
                            return;
                        }
                        else
                        {
                            RuntimeSettings.ResultValues["ErrCode"] = "1";
                            // Stays empty when cplxDm is missing, so the message then runs
                            // straight from "产品类型代码：" into "报税盘初始化异常".
                            string productType = string.Empty;
                            if (cplxDm != null)
                                productType = cplxDm.InnerText;
                            RuntimeSettings.ResultValues["ErrMsg"] = "产品类型代码：" + productType + "报税盘初始化异常" +
                                          bbh.InnerText;
                        }
                    }


                    // Only the first yyzlxx element is read; if there is none, indexing gives
                    // null, ChildNodes throws, and control lands in the catch block at the end.
                    XmlNodeList nodes = doc.GetElementsByTagName("yyzlxx")[0].ChildNodes;
                    if (nodes != null && nodes.Count >= 1)
                    {
                        string skpkl = string.Empty;
                        string dsfkl = string.Empty;
                        string ggbbhdsf = "";
                        string ggbbhbsp = "";
                        string ggbbhjsbsp = "";
                        // Each child is matched by name, ignoring case, and the first matching
                        // test ends that child with continue; empty texts are skipped, and a
                        // repeated element overwrites the value from an earlier one.
                        foreach (XmlNode node in nodes)
                        {
                            if (string.Equals(node.Name, "tfkldm", StringComparison.CurrentCultureIgnoreCase) && !(string.IsNullOrEmpty(node.InnerText)))
                            {
                                skpkl = node.InnerText;
                                continue;
                            }
                            if (string.Equals(node.Name, "changBshh", StringComparison.CurrentCultureIgnoreCase) && !(string.IsNullOrEmpty(node.InnerText)))
                            {
                                dsfkl = node.InnerText;
                                continue;
                            }
                            // ggbbh is handled only while IsLoggingEnabled is set; because empty
                            // text is already excluded, only whitespace-only text reaches the "not
                            // signed in" message. Any other text is passed to ImportPayload unless
                            // Return17Code is set.
                            if (RuntimeSettings.IsLoggingEnabled && string.Equals(node.Name, "ggbbh", StringComparison.CurrentCultureIgnoreCase) && !(string.IsNullOrEmpty(node.InnerText)))
                            {
                                if (node.InnerText.Trim() == "")
                                {
                                    StateFlags.IsShow = false;
                                    StateFlags.DisplayText = "税盘未签到，" + StateFlags.ProductName + "请先签到再启动服务！";
                                }
                                else
                                {
                                    if (!StateFlags.Return17Code)
                                    {
                                        ImportPayload(node.InnerText, true);
                                    }
                                }
                                continue;
                            }
                            // The nsrsbh, mmbbh and jymm values are what the later check compares
                            // against taxCard.SQInfo.
                            if (string.Equals(node.Name, "nsrsbh", StringComparison.CurrentCultureIgnoreCase) && !(string.IsNullOrEmpty(node.InnerText)))
                            {
                                ggbbhdsf = node.InnerText;
                                continue;
                            }
                            if (string.Equals(node.Name, "mmbbh", StringComparison.CurrentCultureIgnoreCase) && !(string.IsNullOrEmpty(node.InnerText)))
                            {
                                ggbbhbsp = node.InnerText;
                                continue;
                            }
                            if (string.Equals(node.Name, "jymm", StringComparison.CurrentCultureIgnoreCase) && !(string.IsNullOrEmpty(node.InnerText)))
                            {
                                ggbbhjsbsp = node.InnerText;
                                continue;
                            }
                        }

                        // Stays false unless the refresh below is attempted and reports success.
                        // Without it, SubmitCommaSeparatedRequest is never called.
                        bool flag = false;
                        // Each pair is logged as "parsed value/card value", so the two sources can
                        // be compared in the log.
                        FileLogger.LogMessage("读取金税托卡授权信息成功！纳税人识别码：" + ggbbhdsf + "/" + taxCard.SQInfo.NSRXZ + "；行业：" + ggbbhbsp + "/" + taxCard.SQInfo.HYLX + "；经济类型：" + ggbbhjsbsp + "/" + taxCard.SQInfo.TLQYBS);
                        string payerNo = PropertyUtil.GetValue("PAYER_NO");
                        FileLogger.LogMessage("授权税号为:" + payerNo);
                        string strAuth = "";
                        // The QYLX flags are appended in a fixed order; for example, with only
                        // ISZYFP and ISPTFP set, strAuth is "增值税专用发票，增值税普通发票，". Nothing is
                        // appended when no flag is set, leaving strAuth empty.
                        if (taxCard.QYLX.ISZYFP)
                            strAuth += "增值税专用发票，";
                        if (taxCard.QYLX.ISPTFP)
                            strAuth += "增值税普通发票，";
                        if (taxCard.QYLX.ISJDC)
                            strAuth += "机动车销售统一发票，";
                        if (taxCard.QYLX.ISPTFPDZ)
                            strAuth += "增值税普通发票电子,";
                        if (taxCard.QYLX.ISPTFPJSP)
                            strAuth += "增值税普通发票(极速版),";
                        if (taxCard.QYLX.ISESC)
                            strAuth += "增值税电子普通发票";
                        FileLogger.LogMessage("授权票种为:" + strAuth);
                        TaxCard tc = TaxCard.CreateInstance(CTaxCardType.tctAddedInvoice);
                        // SetTaxCardSQXX runs only when neither exclusion applies: first, tc
                        // reports SoftVersion "904"; second, all three parsed values are non-empty
                        // and any of them differs from SQInfo or payerNo differs from strAuth. So
                        // a parsed set with one empty value, and no "904" card, still triggers the
                        // call.
                        if (!((tc != null && tc.SoftVersion == "904") || (ggbbhdsf != string.Empty
                            && ggbbhbsp != string.Empty && ggbbhjsbsp != string.Empty && (ggbbhdsf != taxCard.SQInfo.NSRXZ || ggbbhbsp != taxCard.SQInfo.HYLX || ggbbhjsbsp != taxCard.SQInfo.TLQYBS || !payerNo.Equals(strAuth)))))
                        {
                            flag = electronicInvoiceData.SetTaxCardSQXX(skpkl);
                        }
                        // The wait message runs whether or not the call above happened.
                        if (!RuntimeSettings.IsCardReady)
                        {
                            MessageHelper.MsgWait();
                        }
                        // Submission depends on flag, so dsfkl is sent only after SetTaxCardSQXX
                        // has returned true.
                        if (flag)
                        {
                            electronicInvoiceData.SubmitCommaSeparatedRequest(dsfkl);

                            if (!(string.IsNullOrEmpty(skpkl)) && !RuntimeSettings.IsCardReady)
                            {
                                // The card instance is created again after submission. The status
                                // dialog is shown only when skpkl was set, IsCardReady is off and
                                // the new instance reports "904"; pressing OK ends the process
                                // with exit code 0.
                                tc = TaxCard.CreateInstance(CTaxCardType.tctAddedInvoice);
                                if (tc != null && tc.SoftVersion == "904")
                                {
                                    MessageDialogs.ShowExtraInfo = true;
                                    if (MessageDialogs.ShowStatusDialog() == DialogResult.OK)
                                    {
                                        Environment.Exit(0);
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // An empty yyzlxx is reported through ResultValues when IsCardReady is
                        // set, and through StateFlags otherwise.
                        if (RuntimeSettings.IsCardReady)
                        {
                            RuntimeSettings.ResultValues["ErrCode"] = "1";
                            RuntimeSettings.ResultValues["ErrMsg"] = "读取授权信息异常";
                        }
                        else
                        {
                            StateFlags.HasError = true;
                            StateFlags.ErrorMessage = "读取税控托卡授权信息失败，请检查设备是否正常连接";
                            StateFlags.IsShow = true;
                            StateFlags.DisplayText = StateFlags.ProductName + "读取税控托卡授权信息失败";
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The full exception text is logged and placed in ErrorMessage. HasError and
                // DisplayText are left as they were.
                FileLogger.LogSafe("读取授权信息失败" + e.ToString());
                StateFlags.ErrorMessage = "读取授权信息失败" + e.ToString();
                StateFlags.IsShow = true;
                return;
            }
        }

        /// <summary>
        /// 解析分变信息
        /// </summary>
        public void CollectInvoiceRecords(XmlDocument doc, string ggbbh, int ListNo)
        {
            // A null document returns silently, with nothing logged and no records added.
            if (doc == null)
                return;
            try
            {
                // Only the first rep_body is read; if it is missing, the resulting exception is
                // caught and logged at the end.
                XmlNodeList bcfHead = doc.GetElementsByTagName("rep_body")[0].ChildNodes;
                if (bcfHead != null)
                {
                    new TaxCardRepository();
                    foreach (XmlNode node in bcfHead)
                    {
                        // Each child gets a fresh dictionary, but only not_return children can
                        // fill one.
                        Dictionary<string, object> dicFromXml = new Dictionary<string, object>();
                        if (string.Equals(node.Name, "not_return", StringComparison.CurrentCultureIgnoreCase))
                        {
                            XmlNodeList bcfBody = node.ChildNodes;
                            if (bcfBody != null)
                            {
                                // Fields are gathered in document order. fpfs is kept only if it
                                // parses as an int, fplxdm only if its code is mapped, and fpqshm
                                // as raw text.
                                foreach (XmlNode cnode in bcfBody)
                                {
                                    if (string.Equals(cnode.Name, "fpfs", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        int fpfs = 0;
                                        if (int.TryParse(cnode.InnerText, out fpfs))
                                            dicFromXml.Add("fpfs", fpfs);
                                    }
                                    if (string.Equals(cnode.Name, "fplxdm", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // The mapped codes are 004, 007, 025 or 51, 026 or 41, and
                                        // 61 or 42; any other code adds nothing, which keeps that
                                        // record below three fields so it is never stored.
                                        if (cnode.InnerText.Equals("004"))
                                            dicFromXml.Add("fplxdm", "增值税专用发票");
                                        else if (cnode.InnerText.Equals("007"))
                                            dicFromXml.Add("fplxdm", "增值税普通发票");
                                        else if (cnode.InnerText.Equals("025") || cnode.InnerText.Equals("51"))
                                            dicFromXml.Add("fplxdm", "增值税普通发票(卷票)");
                                        else if (cnode.InnerText.Equals("026") || cnode.InnerText.Equals("41"))
                                            dicFromXml.Add("fplxdm", "增值税电子发票");
                                        else if (cnode.InnerText.Equals("61") || cnode.InnerText.Equals("42"))
                                            dicFromXml.Add("fplxdm", "增值税普通发票(税务UKey开票)");
                                    }
                                    if (string.Equals(cnode.Name, "fpqshm", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        dicFromXml.Add("fpqshm", cnode.InnerText);
                                    }
                                    // The check runs after every child, so the record is stored as
                                    // soon as the third field arrives and later children are
                                    // ignored. For example, fpfs "12", fplxdm "004" and fpqshm
                                    // "0001" give {fpfs:12, fplxdm:增值税专用发票, fpqshm:"0001",
                                    // gpfls:ListNo, ggbbh}.
                                    if (dicFromXml.Count >= 3)
                                    {
                                        dicFromXml.Add("gpfls", ListNo);
                                        dicFromXml.Add("ggbbh", ggbbh);

                                        RuntimeSettings.PendingRecords.Add(dicFromXml);
                                        break;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // A repeated fpfs, fplxdm or fpqshm makes Dictionary.Add throw, which also lands
                // here and ends the whole walk; records appended before the failure stay in
                // PendingRecords.
                FileLogger.LogSafe("分变信息: " + ex.ToString());
            }
        }
    }
}
