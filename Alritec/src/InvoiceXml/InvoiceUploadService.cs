/*
 * Reads the response to an invoice request, sorts it by its returncode, and updates local invoice
 * records, RuntimeSettings and a report list to match. ProcessInvoiceResult pairs the response
 * with the request document, which supplies the invoice number (fphm) and is passed on to
 * UpdateInvoiceStatus and ImportDataRows. State is shared through DataStore.InvoiceTable, which is
 * locked while its default view is filtered, and through RuntimeSettings. In RuntimeSettings,
 * CertificatePath and SessionToken hold a code and a message that later steps overwrite, so the
 * last write wins. The invoiceRepository, codeCalculator and taxCard members do the record
 * lookups, the saves and the tax card updates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Alritec.Framework.Plugin.Core.Util;
using App.Dialogs;
using App.Logging;
using InvoiceStatusRecords;
using DataSyncJobs;
using TaxCardAccess;
using TaxDeviceConfig;
using InvoiceStatusActions;
using InvoiceStatusStore;

namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        // 将响应数据进行归类
        public bool ProcessInvoiceResult(XmlDocument xml, XmlDocument reqXml)
        {
            // The result is false for null inputs, for a missing returncode element, or for a
            // "0000" response whose invoice number matches no row in InvoiceTable. Every other
            // path returns true, including any exception caught by the outer handler.
            bool result;
            FileLogger.LogMessage("ProcessInvoiceResult");
            // Both documents are required. The response drives the branching, and the request
            // supplies the invoice number and is handed to UpdateInvoiceStatus and ImportDataRows.
            if (xml != null && reqXml != null)
            {
                try
                {
                    FileLogger.LogMessage("进入UploadInvoiceProcessXml");
                    // The XmlNodeList indexer yields null when no element matches, so a response
                    // without returncode reaches the null check below instead of throwing.
                    XmlNode returnCodeNode = xml.GetElementsByTagName("returncode")[0];
                    XmlNode requestCodeNode = xml.GetElementsByTagName("requestCode")[0];
                    if (returnCodeNode == null)
                    {
                        FileLogger.LogSafe("获取返回码为空，请进入set查看，或请重新发起开票");
                        // UpdateInvoiceStatus decides the last argument passed to ImportDataRows:
                        // a null or empty status imports the request's rows with the message and
                        // 3, and any other status imports them with 0.
                        string status = UpdateInvoiceStatus(reqXml);
                        if (string.IsNullOrEmpty(status))
                        {
                            ImportDataRows(reqXml, "获取返回码为空，请进入set查看，或请重新发起开票。RequestCode为：" + requestCodeNode.InnerText, 3);
                        }
                        else
                        {
                            ImportDataRows(reqXml, "金税盘服务器接受失败", 0);
                        }
                        // CertificatePath and SessionToken receive the failure text as a code and
                        // message pair. Unlike the other failure branch further down, this branch
                        // returns false.
                        RuntimeSettings.CertificatePath = "获取返回码为空";
                        RuntimeSettings.SessionToken = "<dtgrid><row><cell>获取返回码为空</cell></row>row></dtgrid>";
                        result = false;
                    }
                    else
                    {
                        string returnCode = returnCodeNode.InnerText;
                        // The "0000" path finds the request's invoice number in InvoiceTable and
                        // updates every matching record, then imports the request rows with 0.
                        if (returnCode == "0000")
                        {
                            FileLogger.LogSafe("金税盘服务器接受成功，返回码为：" + returnCode + "，请等待回传信息处理结果");
                            // fphm is read from the request, not from the response. If the request
                            // lacks it, the indexer returns null and the next line throws into the
                            // outer catch, so the method returns true without importing rows.
                            XmlNode invoiceNumberNode = reqXml.GetElementsByTagName("fphm")[0];
                            string invoiceNumber = invoiceNumberNode.InnerText;
                            // Failures in the lookup and update below are logged and swallowed, so
                            // ImportDataRows and the true result still follow. Only an empty
                            // lookup returns false early.
                            try
                            {
                                DataTable dataTable;
                                // The shared DefaultView is filtered, copied and reset inside one
                                // lock, so other code that locks the same table does not see it
                                // filtered. The filter is cleared before leaving the lock because
                                // DefaultView is shared, and a leftover filter would hide other
                                // invoices from later readers.
                                lock (DataStore.InvoiceTable)
                                {
                                    // Single quotes in the number are doubled for the filter
                                    // literal. For example, the number 1234'5 becomes the filter
                                    // text <column>='1234''5', where GetSJtest supplies the column
                                    // name.
                                    DataStore.InvoiceTable.DefaultView.RowFilter = TaxInvoiceSync.ExtendMethod.GetSJtest() + "='" + invoiceNumber.Replace("'", "''") + "'";
                                    DataView defaultView = DataStore.InvoiceTable.DefaultView;
                                    bool bIsDistinct = true;
                                    string[] columnNames = new string[] { TaxInvoiceSync.ExtendMethod.GetSJtest(), TaxInvoiceSync.ExtendMethod.GetfpdmDJ(), TaxInvoiceSync.ExtendMethod.GetFplxDataTable() };
                                    // ToTable with distinct set to true keeps one row per distinct
                                    // combination of the three columns. Several rows that share
                                    // number, code and type yield one update, while two rows with
                                    // the same number but different codes yield two.
                                    dataTable = defaultView.ToTable(bIsDistinct, columnNames);
                                    DataStore.InvoiceTable.DefaultView.RowFilter = "";
                                }
                                // Returning here skips ImportDataRows, so an invoice number absent
                                // from the table yields false with no rows imported.
                                if (dataTable == null || dataTable.Rows.Count < 1)
                                {
                                    return false;
                                }
                                new TaxCardRepository();
                                for (int i = 0; i < dataTable.Rows.Count; i++)
                                {
                                    // This temporary record only carries the number and code into
                                    // FindInvoiceRecord, whose result replaces it. The Fplx set
                                    // below is not part of the lookup.
                                    InvoiceRecord record = new InvoiceRecord();
                                    record.FPNO = dataTable.Rows[i][TaxInvoiceSync.ExtendMethod.GetSJtest()].ToString();
                                    record.FPDM = dataTable.Rows[i][TaxInvoiceSync.ExtendMethod.GetfpdmDJ()].ToString();
                                    record.Fplx = dataTable.Rows[i][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString();
                                    record = invoiceRepository.FindInvoiceRecord(DataStore.InvoiceTable, record.FPNO, record.FPDM);
                                    if (record != null)
                                    {
                                        // Each matched record is stamped with the current time in
                                        // the current culture's default format, flagged as
                                        // download-failed, given status "2" and cleared of the Spz
                                        // flag, then saved as an update.
                                        record.FPSQHRecieveTime = DateTime.Now.ToString();
                                        record.ISFpDownFailed = true;
                                        record.FPStatus = "2";
                                        record.SetSpzFlag(false);
                                        invoiceRepository.SaveInvoiceRecord(record, RecordAction.Update);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                FileLogger.LogSafe("回传方法更新失败：" + ex.ToString());
                            }
                            // This runs even when the update loop threw, since that exception was
                            // caught above.
                            ImportDataRows(reqXml, "金税盘成功接收开票信息", 0);
                            result = true;
                        }
                        else
                        {
                            // "0000" was handled above, so this test sends every code except
                            // "0001" to the failure branch. Only "0001" reaches the data branch
                            // below.
                            if (returnCode != "0001" && returnCode != "0000")
                            {
                                FileLogger.LogSafe("金税盘服务器接受失败，返回码为：" + returnCode + "，请等待回传信息处理结果");
                                // This is the same status check as the missing-returncode branch:
                                // an empty status imports with 3, otherwise with 0. Unlike that
                                // branch, the result here is true.
                                string status = UpdateInvoiceStatus(reqXml);
                                if (string.IsNullOrEmpty(status))
                                {
                                    ImportDataRows(reqXml, "金税盘服务器接受失败，返回码为：", 3);
                                }
                                else
                                {
                                    ImportDataRows(reqXml, "金税盘服务器接受失败", 0);
                                }
                                // The failure text is stored without the code itself; the code
                                // appears only in the log line above.
                                RuntimeSettings.CertificatePath = "金税盘服务器接受失败，返回码为：";
                                RuntimeSettings.SessionToken = "<dtgrid><row><cell>获取返回码为空</cell></row>row></dtgrid>";
                                result = true;
                            }
                            else
                            {
                                // The response must contain a dsptxml element. Without one the
                                // indexer returns null, ChildNodes throws, and the outer catch
                                // turns this into a true result without reaching repeatinvoices.
                                XmlNodeList dataNodes = xml.GetElementsByTagName("dsptxml")[0].ChildNodes;
                                if (dataNodes != null && dataNodes.Count > 0)
                                {
                                    FileLogger.LogMessage("开始操作DAO层增加备份盘返回的发票信息");
                                    string dataText = "";
                                    string exchangeIdText = "";
                                    // Names are compared ignoring case. When several children
                                    // share a name, the last one wins, since each match overwrites
                                    // the text.
                                    foreach (XmlNode dataNode in dataNodes)
                                    {
                                        if (string.Equals(dataNode.Name, "data", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            dataText = dataNode.InnerText;
                                        }
                                        else
                                        {
                                            if (string.Equals(dataNode.Name, "dataExchangeId", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                exchangeIdText = dataNode.InnerText;
                                            }
                                        }
                                    }
                                    // Both the data text and the dataExchangeId text must be
                                    // present. dataExchangeId is base64 and decodes to the
                                    // payload; a malformed value throws FormatException into the
                                    // outer catch.
                                    if (!string.IsNullOrEmpty(exchangeIdText) && !string.IsNullOrEmpty(dataText))
                                    {
                                        byte[] payload = Convert.FromBase64String(exchangeIdText);
                                        int payloadLength = payload.Length;
                                        if (payload != null && payload.Length > 0)
                                        {
                                            // codeCalculator builds a blob from the decoded bytes
                                            // and the data text. The blob, the decoded length and
                                            // the text go to taxCard, and taxCard.RetCode, not the
                                            // returned value, decides success.
                                            byte[] invoiceBlob = codeCalculator.BuildInvoiceBlob(payload, dataText);
                                            int uploadResult = taxCard.UpdateInvUploadFlag(invoiceBlob, payloadLength, dataText);
                                            if (taxCard.RetCode == 0)
                                            {
                                                // On success the returned value is saved with both
                                                // texts, and the summaries upload runs.
                                                // RuntimeSettings then gets code "0001", a success
                                                // message and IsInitialized set to true.
                                                invoiceRepository.SaveUploadResult(dataText, exchangeIdText, uploadResult);
                                                FileLogger.LogSafe("BdpJob.UpdateFpmx 更新UpFlag=3发票成功 ADSL=" + dataText + ",retCode=" + uploadResult.ToString());
                                                SyncTasks.UploadInvoiceSummaries();
                                                RuntimeSettings.CertificatePath = "0001";
                                                RuntimeSettings.SessionToken = "<dtgrid><row><cell>发票修改成功</cell></row></dtgrid> ";
                                                RuntimeSettings.IsInitialized = true;
                                            }
                                            else
                                            {
                                                // On failure only RuntimeSettings and the log
                                                // change. The log line carries the blob in base64
                                                // next to the data and exchange id.
                                                RuntimeSettings.CertificatePath = "5001";
                                                RuntimeSettings.SessionToken = "<dtgrid><row><cell>备份盘信息未修复成功</cell></row></dtgrid> ";
                                                FileLogger.LogSafe("BdpJob.UpdateFpmx 更新UpFlag=3发票失败  ADSL=" + dataText + ",retCode=" + taxCard.RetCode + ",data=" + exchangeIdText + ",UpmxBytes=" + ToolUtil.ToBase64String(invoiceBlob));
                                            }
                                        }
                                    }
                                }
                                // The repeatinvoices list is processed after the dsptxml step,
                                // whatever that step's outcome. Like dsptxml, it must be present,
                                // or the outer catch ends the method.
                                XmlNodeList repeatNodes = xml.GetElementsByTagName("repeatinvoices")[0].ChildNodes;
                                FileLogger.LogMessage("开始进行重复发票号id录入");
                                if (repeatNodes != null && repeatNodes.Count > 0)
                                {
                                    FileLogger.LogMessage("获取重复发票信息成功");
                                    foreach (XmlNode itemNode in repeatNodes)
                                    {
                                        // Only children named item, ignoring case, are read, and
                                        // each needs at least one child node to be processed.
                                        if (string.Equals(itemNode.Name, "item", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            XmlNodeList fieldNodes = itemNode.ChildNodes;
                                            if (fieldNodes != null && fieldNodes.Count >= 1)
                                            {
                                                InvoiceRecord record = new InvoiceRecord();
                                                string resultCode = string.Empty;
                                                string resultMessage = string.Empty;
                                                // Holds the code at index 0 and the number at index
                                                // 1 for the dialogs further down. An element missing
                                                // from the item leaves its slot null.
                                                string[] codeAndNumber = new string[2];
                                                Dictionary<string, object> reportRow = new Dictionary<string, object>();
                                                // Fields are matched by name, ignoring case.
                                                // returncode and requestCode also overwrite
                                                // RuntimeSettings at once, so with several items the
                                                // last item's values remain unless a later branch
                                                // overwrites them again.
                                                foreach (XmlNode fieldNode in fieldNodes)
                                                {
                                                    if (string.Equals(fieldNode.Name, "InvoiceCode", StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        codeAndNumber[0] = fieldNode.InnerText;
                                                        record.FPDM = fieldNode.InnerText;
                                                    }
                                                    if (string.Equals(fieldNode.Name, "InvoiceNumber", StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        record.FPNO = fieldNode.InnerText;
                                                        codeAndNumber[1] = fieldNode.InnerText;
                                                    }
                                                    if (string.Equals(fieldNode.Name, "returncode", StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        resultCode = fieldNode.InnerText;
                                                        RuntimeSettings.CertificatePath = resultCode;
                                                    }
                                                    if (string.Equals(fieldNode.Name, "requestCode", StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        resultMessage = fieldNode.InnerText;
                                                        RuntimeSettings.SessionToken = resultMessage;
                                                    }
                                                }
                                                FileLogger.LogMessage("发票号码：" + record.FPNO + "，发票代码：" + record.FPDM + "，成功标识：" + resultCode + ",返回信息：" + resultMessage);
                                                // The lookup uses the number and code taken from the
                                                // item. An item with no matching record gets no
                                                // status change, dialog or report row.
                                                record = invoiceRepository.FindInvoiceRecord(DataStore.InvoiceTable, record.FPNO, record.FPDM);
                                                if (record != null)
                                                {
                                                    string showMessage = string.Empty;
                                                    // Read once per item before branching. Only the
                                                    // error branch below uses it, comparing it against
                                                    // MaxCacheEntries - 1.
                                                    int retryCount = codeCalculator.GetStoredInt(record.FPNO, record.FPDM, record.Fplx);
                                                    FileLogger.LogMessage("开始根据返回标识写入mx信息");
                                                    // Codes "0000", "0001" and "0009" take the
                                                    // duplicate path in the else branch. Every other
                                                    // code, including "0007", "0008" and "timeout",
                                                    // takes the paths here.
                                                    if (!(resultCode == "0000" || resultCode == "0001" || resultCode == "0009"))
                                                    {
                                                        // "0007" only shows a warning dialog with the code,
                                                        // number and response text. The record is not saved
                                                        // and showMessage stays empty, so the report row
                                                        // below falls through to dataExchangeId 3.
                                                        if (resultCode.Equals("0007"))
                                                        {
                                                            FileLogger.LogMessage("修改后下载企业版信息成功");
                                                            string[] parts = new string[5];
                                                            parts[0] = "InvoiceCode='";
                                                            parts[1] = record.FPDM;
                                                            parts[2] = "，发票号码：";
                                                            parts[3] = record.FPNO;
                                                            parts[4] = "'";
                                                            string message = string.Concat(parts);
                                                            message += Environment.NewLine;
                                                            message = message + "企业版统一返回标识：" + resultMessage;
                                                            message += Environment.NewLine;
                                                            message += "已经从企业版获取最新发票信息，请双击行项目查看最新发票";
                                                            MessageDialogs.ShowWarningMessage(message);
                                                        }
                                                        else
                                                        {
                                                            if (resultCode.Equals("0008"))
                                                            {
                                                                // "0008" sets status "4" and saves the record. The
                                                                // response text becomes both the report message and
                                                                // the RuntimeSettings message.
                                                                FileLogger.LogMessage("修改后企业版返回空发票");
                                                                record.FPSQHRecieveTime = DateTime.Now.ToString();
                                                                record.FPStatus = "4";
                                                                record.SetSpzFlag(false);
                                                                invoiceRepository.SaveInvoiceRecord(record, RecordAction.Update);
                                                                showMessage = resultMessage;
                                                                RuntimeSettings.CertificatePath = "0008";
                                                                RuntimeSettings.SessionToken = showMessage;
                                                            }
                                                            else if (!resultCode.Equals("timeout"))
                                                            {
                                                                // Any code other than "timeout" sets status "0" and
                                                                // saves the record before the message wording is
                                                                // chosen.
                                                                FileLogger.LogMessage("修改后企业版返回错误信息");
                                                                record.FPSQHRecieveTime = DateTime.Now.ToString();
                                                                record.FPStatus = "0";
                                                                record.SetSpzFlag(false);
                                                                invoiceRepository.SaveInvoiceRecord(record, RecordAction.Update);
                                                                // With MaxCacheEntries 5 the threshold is 4. Stored
                                                                // counts 0 to 3 give the message asking for a manual
                                                                // download, and 4 or more give the 30-second retry
                                                                // message.
                                                                if (retryCount < RuntimeSettings.MaxCacheEntries - 1)
                                                                {
                                                                    showMessage = "发票修改之后重下企业版失败，请手动进入查询再次下载：" + resultMessage + "，谢谢！";
                                                                }
                                                                else
                                                                {
                                                                    showMessage = "发票修改之后重下企业版失败，隔30秒后自动重试：" + resultMessage;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                FileLogger.LogMessage("修改后下载企业版超时");
                                                                DateTime uploadTime;
                                                                // Within ReadTimeoutMinutes minutes after the upload
                                                                // time (treated as minutes by AddMinutes) the record
                                                                // is left unchanged and the user is told to check.
                                                                // After that window, or if the time cannot be
                                                                // parsed, the record is set back to status "2" so
                                                                // the next pass retries.
                                                                if (DateTime.TryParse(record.FpUploadTime, out uploadTime) && uploadTime.AddMinutes(RuntimeSettings.ReadTimeoutMinutes) > DateTime.Now)
                                                                {
                                                                    // For example, with ReadTimeoutMinutes 10 and an
                                                                    // upload time of 10:00, a timeout at 10:05 only sets
                                                                    // this message. A timeout at 10:12 takes the else
                                                                    // branch, resets status to "2" and saves.
                                                                    showMessage = "发票修改之后重下企业版超时。超时时间为" + resultMessage + "分钟，请检查设置界面或查询列表，发票要素是否发票号码、发票代码，同银行日志记录信息，不一致则点击重发！谢谢！";
                                                                }
                                                                else
                                                                {
                                                                    record.FPSQHRecieveTime = DateTime.Now.ToString();
                                                                    record.FPStatus = "2";
                                                                    record.SetSpzFlag(false);
                                                                    invoiceRepository.SaveInvoiceRecord(record, RecordAction.Update);
                                                                    showMessage = "发票修改之后重下企业版超时，隔30秒后自动重试";
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        FileLogger.LogMessage("没有获取到企业版返回的标识：" + resultCode.ToString());
                                                        // Status "3" and the cleared Spz flag are set here
                                                        // but saved only after the type-specific step below.
                                                        // A type "51" record that synchronises successfully
                                                        // is therefore saved with status "9" instead.
                                                        record.FPSQHRecieveTime = DateTime.Now.ToString();
                                                        record.FPStatus = "3";
                                                        record.SetSpzFlag(false);
                                                        // The wording depends on whether the response text
                                                        // begins with the fixed duplicate prefix. That
                                                        // prefix later also selects dataExchangeId 4 and the
                                                        // critical dialog.
                                                        if (resultMessage.StartsWith("当重复发票已开具"))
                                                        {
                                                            showMessage = "重复发票：" + resultMessage + "重复发票类型：红字发票。一个发票号码反复使用会被国税控告，我们已查重，没有找到重复的发票代码和发票号码，请检查，谢谢！";
                                                        }
                                                        else
                                                        {
                                                            showMessage = "重复发票：" + resultMessage + "请检查，谢谢！";
                                                        }
                                                        FileLogger.LogMessage("发票类型：" + record.Fplx.ToString());
                                                        // For type "51", a SynchronizeCardPeriods result of
                                                        // 0 changes the status to "9" and replaces the
                                                        // message. Any other result keeps status "3".
                                                        if (record.Fplx == "51")
                                                        {
                                                            FileLogger.LogMessage("红字发票，发票代码为：" + record.FPDM + "，发票号码为：" + record.FPNO);
                                                            int syncResult = codeCalculator.SynchronizeCardPeriods(record.FPNO, record.FPDM, record.Fplx);
                                                            FileLogger.LogMessage("红字发票，写入mx数据库：" + syncResult.ToString());
                                                            if (syncResult == 0)
                                                            {
                                                                record.FPStatus = "9";
                                                                showMessage = "红字发票已开，请点击申请单查询按钮查看";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Other types call QueryIntWithValue with
                                                            // MaxCacheEntries - 1, the same threshold the error
                                                            // branch compares the GetStoredInt value against.
                                                            codeCalculator.QueryIntWithValue(record.FPNO, record.FPDM, record.Fplx, RuntimeSettings.MaxCacheEntries - 1);
                                                        }
                                                        invoiceRepository.SaveInvoiceRecord(record, RecordAction.Update);
                                                        // The dialogs and the duplicate RuntimeSettings pair
                                                        // apply only to types other than "51".
                                                        // UseDuplicateMessage decides whether the pair is
                                                        // overwritten.
                                                        if (record.Fplx != "51")
                                                        {
                                                            if (RuntimeSettings.UseDuplicateMessage)
                                                            {
                                                                RuntimeSettings.CertificatePath = "DuplicateInvoice";
                                                                RuntimeSettings.SessionToken = showMessage;
                                                            }
                                                            if (resultMessage.StartsWith("当重复发票已开具"))
                                                            {
                                                                // The critical dialog is used when the response text
                                                                // starts with the duplicate prefix, and the plain
                                                                // error dialog otherwise. Both dialogs take the code
                                                                // and number from codeAndNumber.
                                                                MessageDialogs.ShowCriticalError(codeAndNumber[0], codeAndNumber[1]);
                                                            }
                                                            else
                                                            {
                                                                MessageDialogs.ShowError(codeAndNumber[0], codeAndNumber[1]);
                                                            }
                                                            FileLogger.LogMessage(string.Concat(new string[]
                                                            {
                                                                "发生重复发票，将修改发票代码和发票号码。发票代码：",
                                                                codeAndNumber[0],
                                                                "，发票号码：",
                                                                codeAndNumber[1],
                                                                "，5秒后自动重下企业版信息"
                                                            }));
                                                        }
                                                    }
                                                    // Type "51" records answered with "0000", "0001" or
                                                    // "0009" are only logged. Every other record gets a
                                                    // report row, including type "51" records with other
                                                    // codes.
                                                    if (record.Fplx == "51" && (resultCode == "0000" || resultCode == "0001" || resultCode == "0009"))
                                                    {
                                                        FileLogger.LogMessage("红字发票正确响应自动打印");
                                                    }
                                                    else
                                                    {
                                                        // The row always holds InvoiceCode, consumeTypeName,
                                                        // ShowMessage and dataExchangeId. InvoiceNumber is
                                                        // added as an int only when FPNO parses: "00012345"
                                                        // is stored as 12345, and a non-numeric number
                                                        // leaves the key out.
                                                        reportRow.Add("InvoiceCode", record.FPDM);
                                                        int invoiceNo = 0;
                                                        if (int.TryParse(record.FPNO, out invoiceNo))
                                                        {
                                                            reportRow.Add("InvoiceNumber", invoiceNo);
                                                        }
                                                        // Known type codes map to fixed display names, and
                                                        // any other code is stored as its own text.
                                                        if (record.Fplx.Equals("2"))
                                                        {
                                                            reportRow.Add("consumeTypeName", "机动车发票");
                                                        }
                                                        else if (record.Fplx.Equals("0"))
                                                        {
                                                            reportRow.Add("consumeTypeName", "增值税发票");
                                                        }
                                                        else if (record.Fplx.Equals("11"))
                                                        {
                                                            reportRow.Add("consumeTypeName", "通行费发票");
                                                        }
                                                        else if (record.Fplx.Equals("12"))
                                                        {
                                                            reportRow.Add("consumeTypeName", "客运汽车票发票");
                                                        }
                                                        else if (record.Fplx.Equals("42"))
                                                        {
                                                            reportRow.Add("consumeTypeName", "客运火车票发票");
                                                        }
                                                        else if (record.Fplx.Equals("51"))
                                                        {
                                                            reportRow.Add("consumeTypeName", "增值税红字发票信息");
                                                        }
                                                        else
                                                        {
                                                            reportRow.Add("consumeTypeName", record.Fplx);
                                                        }
                                                        reportRow.Add("ShowMessage", showMessage);
                                                        // dataExchangeId is chosen from the message text in
                                                        // this order. The duplicate prefix gives 4, the
                                                        // timeout wording gives 3 or 4 by a further
                                                        // substring, the failed-download wording gives 0,
                                                        // and the latest-information wording gives 2.
                                                        // Anything else, including an empty message, gives
                                                        // 3.
                                                        if (showMessage.IndexOf("当重复发票已开具") > -1)
                                                        {
                                                            reportRow.Add("dataExchangeId", 4);
                                                        }
                                                        else if (showMessage.IndexOf("发票修改之后重下企业版超时") > -1)
                                                        {
                                                            if (showMessage.IndexOf("不同银行商户可用) 请增加发票要素信息反馈查询企业版 ") > -1)
                                                            {
                                                                reportRow.Add("dataExchangeId", 3);
                                                            }
                                                            else
                                                            {
                                                                reportRow.Add("dataExchangeId", 4);
                                                            }
                                                        }
                                                        else if (showMessage.IndexOf("修改之后重下企业版失败") > -1)
                                                        {
                                                            reportRow.Add("dataExchangeId", 0);
                                                        }
                                                        else if (showMessage.IndexOf("已获取最新发票信息") > -1)
                                                        {
                                                            reportRow.Add("dataExchangeId", 2);
                                                        }
                                                        else
                                                        {
                                                            reportRow.Add("dataExchangeId", 3);
                                                        }
                                                        // With the four fixed keys the count is 4, or 5 when
                                                        // InvoiceNumber parsed, so the row is appended to
                                                        // ProcessedRecords in both cases.
                                                        if (reportRow.Count >= 4)
                                                        {
                                                            RuntimeSettings.ProcessedRecords.Add(reportRow);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The result is true after the data and repeat steps, whatever
                                // each item's outcome.
                                result = true;
                            }
                        }
                    }
                }
                catch (Exception ex2)
                {
                    // Only the exception message is logged here, not the stack trace, and the
                    // method still returns true.
                    FileLogger.LogSafe("回传异常：" + ex2.Message);
                    result = true;
                }
            }
            else
            {
                // A null response or request ends the method with false, without reading either
                // document.
                result = false;
            }
            return result;
        }
    }
}
