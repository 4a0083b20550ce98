/*
 * Uploads invoice XML documents to the server through HttpsSender.SendMsg, either for one named
 * record or for the whole pending set in blocks of ten rows. UploadAll is meant to be called
 * repeatedly. The fields keep the loaded invoice table and the current row window between calls,
 * so each call sends one block and moves the window on. A call that finds nothing left resets that
 * state so the next call reloads. Each document is routed by the text GetFirstElementText returns
 * to one of two URLs. Failed sends are recorded through ImportDataRows, and successful replies are
 * parsed and passed to ProcessInvoiceResult. The sync tasks run after each pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Https;
using App.Logging;
using App.Storage;

namespace XmlUpload
{
    internal class XmlUploader
    {

        /// <summary>
        /// These fields persist between UploadAll calls. allInvoices is loaded once per cycle, and
        /// batchStart and batchEnd mark the half-open row range of the current block.
        /// </summary>
        private DataTable allInvoices = new DataTable(); // 全部票 
        private List<XmlDocument> invoiceDocuments = new List<XmlDocument>();
        private InvoiceXml.InvoiceXmlHandler invoiceExport = new InvoiceXml.InvoiceXmlHandler();
        private TaxInvoiceSync.InvoiceManager invoiceManager = new TaxInvoiceSync.InvoiceManager();
        private DataTable pendingInvoices = new DataTable();     // 分块发送 待发送发票票面
        private bool isFirstUpload = true;
        private int batchStart = 0;  // 当前起始发送行
        private int batchEnd = 0;  // 当前截止发送行

        public XmlUploader()
        {
            // The pending table needs the single column that allInvoices rows are copied into,
            // under the name BuildXmlDocuments reads.
            if (pendingInvoices.Columns.Contains("ldp4nf2432") == false)
            {
                pendingInvoices.Columns.Add("ldp4nf2432", typeof(string));
            }
        }

        /// <summary>
        /// Each call sends at most one block of ten rows. Draining N rows takes ceil(N/10) calls,
        /// plus one more that reaches the completion branch and resets.
        /// </summary>
        public void UploadAll()
        {
            FileLogger.LogMessage("***************** Upload Start **********");

            UploadPendingInBatches();

            FileLogger.LogMessage("***************** Upload End **********");
        }

        public void UploadByNumber(string name)
        {
            try
            {
                // A separate handler imports the named record and later records failures, while
                // the shared invoiceExport builds and processes the documents.
                InvoiceXml.InvoiceXmlHandler clacSendxmlXX = new InvoiceXml.InvoiceXmlHandler();
                clacSendxmlXX.ImportInvoiceRecords(name);
                TaxDeviceConfig.RuntimeSettings.ProcessedRecords.Clear();
                // The name becomes the only row of a one-column table, the same shape
                // BuildXmlDocuments gets from the batch path.
                DataTable SingleReadySendTable = new DataTable();
                SingleReadySendTable.Columns.Add("ldp4nf2432", typeof(string));
                DataRow tempdr = SingleReadySendTable.NewRow();
                tempdr["ldp4nf2432"] = name;
                SingleReadySendTable.Rows.Add(tempdr);
                SingleReadySendTable.AcceptChanges();
                invoiceDocuments.Clear();
                // This replaces the invoiceDocuments field that the batch path also uses. That
                // path rebuilds the field on each call, so neither path depends on the other's
                // contents.
                invoiceDocuments = invoiceExport.BuildXmlDocuments(SingleReadySendTable);

                XmlDocument rt = new XmlDocument();
                string serverXML = "";

                // Only the first five documents are sent, and any beyond that are ignored.
                int invoiceCount = invoiceDocuments.Count > 5 ? 5 : invoiceDocuments.Count;

                for (int i = 0; i < invoiceCount; i++)
                {
                    DataStorage.SaveXml(invoiceDocuments[i], "上传前数据包" + i);
                    string type = invoiceExport.GetFirstElementText(invoiceDocuments[i]);
                    FileLogger.LogMessage("发送的票种类型:" + type);
                    if (type.Equals("2") || type.Equals("全电发票"))
                    {
                        // A non-zero return is treated as failure. The document and reply are
                        // recorded with code 3, and the loop moves on without parsing the reply as
                        // XML.
                        if (HttpsSender.SendMsg(Https_URL.EncryptAndDecrypt, invoiceDocuments[i].InnerXml.ToString(), out serverXML) != 0)
                        {
                            clacSendxmlXX.ImportDataRows(invoiceDocuments[i], serverXML, 3);

                            FileLogger.LogSafe("上传的字符串：" + serverXML);
                            continue;
                        }
                    }
                    else if (type.Equals("1") || type.Equals("全电蓝字"))
                    {
                        if (HttpsSender.SendMsg(Https_URL.EncryptAndDecrypt, invoiceDocuments[i].InnerXml.ToString(), out serverXML) != 0)
                        {
                            clacSendxmlXX.ImportDataRows(invoiceDocuments[i], serverXML, 3);

                            FileLogger.LogSafe("上传的字符串：" + serverXML);
                            continue;
                        }
                    }
                    else
                    {
                        if (HttpsSender.SendMsg(Https_URL.InvoiceUpLoad, invoiceDocuments[i].InnerXml.ToString(), out serverXML) != 0)
                        {
                            // Cleared on this failure, and set back to true only after a later
                            // send returns zero.
                            TaxDeviceConfig.RuntimeSettings.IsInitialized = false;
                            // On failure for other types, the reply text updates the runtime
                            // settings. For example, the reply x#abc$tok gives firstIndex 1 and
                            // secondIndex 5, so CertificatePath is Substring(2, 3) = abc and
                            // SessionToken is tok. With no $ (or $ at index 0) the whole reply
                            // becomes SessionToken, and with $ but no # only SessionToken is set.
                            int firstIndex = serverXML.IndexOf("#");
                            int secondIndex = serverXML.IndexOf("$");
                            if (firstIndex > -1 && (secondIndex > firstIndex))
                            {
                                TaxDeviceConfig.RuntimeSettings.CertificatePath = serverXML.Substring(firstIndex + 1, secondIndex - firstIndex - 1);
                            }
                            if (secondIndex > 0)
                            {
                                TaxDeviceConfig.RuntimeSettings.SessionToken = serverXML.Substring(secondIndex + 1);
                            }
                            else
                            {
                                TaxDeviceConfig.RuntimeSettings.SessionToken = serverXML;
                            }
                            TaxDeviceConfig.RuntimeSettings.ResponseXml = clacSendxmlXX.BuildDocument(1);

                            clacSendxmlXX.ImportDataRows(invoiceDocuments[i], serverXML, 3);
                            continue;
                        }
                    }

                    TaxDeviceConfig.RuntimeSettings.IsInitialized = true;

                    // rt is reused across iterations, and LoadXml replaces its content each time.
                    // A reply that is not well-formed XML throws into the catch below, which skips
                    // the remaining documents and the sync tasks.
                    rt.LoadXml(serverXML); // 反馈结果放入全局变量

                    if (TaxDeviceConfig.RuntimeSettings.DecodeXorReply)
                    {
                        // The reply is copied into a fresh document before RemoveFirstNode, so the
                        // rt passed to ProcessInvoiceResult below keeps the reply as received.
                        XmlDocument xml = new XmlDocument();
                        xml.LoadXml(rt.InnerXml);
                        FileLogger.LogMessage("异或解密前：" + xml.InnerXml);
                        TaxDeviceConfig.RuntimeSettings.ResponseXml = invoiceExport.RemoveFirstNode(xml);
                        FileLogger.LogMessage("异或解密后：" + xml.InnerXml);
                    }

                    DataStorage.SaveXml(rt, "反馈结果XML数据包" + i);

                    FileLogger.LogMessage("***************** Print");
                    invoiceExport.ProcessInvoiceResult(rt, invoiceDocuments[i]);
                }

                // Runs once after the loop, even when every send failed.
                DataSyncJobs.SyncTasks.UploadInvoiceDataWithValidation();
                DataSyncJobs.SyncTasks.TrimPendingRemarksByType();
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("上传出错：" + ex.ToString());
            }
        }

        private void UploadPendingInBatches()
        {
            try
            {

                FileLogger.LogMessage("EncryptUploadInvoice Start.");



                // Processed records are cleared at the start of every block, not only the first.
                TaxDeviceConfig.RuntimeSettings.ProcessedRecords.Clear();
                int count;
                // On the first call of a cycle the window is reset and the invoice table is
                // loaded. Later calls reuse the stored table.
                if (this.isFirstUpload == true)    // 如果是第一次上传
                {
                    this.batchStart = 0; // 当前起始发送行
                    this.batchEnd = 0;  // 当前截止发送行
                    this.allInvoices = this.invoiceManager.GetDistinctSlhValues(); // 要发送的票面数据
                }
                if ((this.allInvoices == null))
                {
                    FileLogger.LogMessage("查询待发送发票数据为空！");
                    this.isFirstUpload = true;
                    this.pendingInvoices.Clear();
                }
                else if ((this.allInvoices.Rows.Count >= 1) && (this.batchStart < this.allInvoices.Rows.Count) && (this.batchEnd < this.allInvoices.Rows.Count)) // 有数据可以发送
                {
                    // For example, with 23 rows the calls cover rows 0-9, then 10-19, then rows
                    // 20-22 after batchEnd 30 is clipped to 23. The next call finds batchStart 30
                    // past the end and takes the completion branch.
                    this.batchEnd = this.batchStart + 10;    // 分块发送后的截止行号  向后偏移10
                    if (batchEnd > this.allInvoices.Rows.Count)
                    {
                        this.batchEnd = this.allInvoices.Rows.Count;   // 最后一块数据，截止行号取总行数
                    }
                    // This is set before the sends. If an exception escapes below, batchStart is
                    // not advanced and the next call repeats the same block. The exception is when
                    // batchEnd has already reached the row count; then the next call takes the
                    // completion branch.
                    this.isFirstUpload = false;     // 后续的都不是第一次上传
                    this.pendingInvoices.Clear();                        // 下面要填数据 clear掉之前的数据
                    for (count = this.batchStart; count < this.batchEnd; ++count)   // 从当前起始行开始，每次最多取10张
                    {
                        // Each row's values are copied into the one-column pendingInvoices table
                        // that the constructor prepares.
                        this.pendingInvoices.Rows.Add(this.allInvoices.Rows[count].ItemArray);    // 将要发送的票放到pendingInvoices表里面
                    }

                    this.invoiceDocuments.Clear();
                    this.invoiceDocuments = this.invoiceExport.BuildXmlDocuments(this.pendingInvoices);   // 最后读出来每张票的具体xml内容放到invoiceDocuments

                    // 反馈结果放到XmlDocument中
                    XmlDocument rt = new XmlDocument();
                    string serverXML = "";

                    FileLogger.LogMessage("数据准备完成。数据条数 = " + this.invoiceDocuments.Count.ToString());


                    for (int i = 0; i < invoiceDocuments.Count; i++)
                    {
                        FileLogger.LogSafe("***************** Get Start.");

                        DataStorage.SaveXml(this.invoiceDocuments[i], "上传前数据包" + i);

                        string invoicetype = this.invoiceExport.GetFirstElementText(this.invoiceDocuments[i]);

                        FileLogger.LogMessage("发送的票种类型:" + invoicetype);

                        // Types 2 and 1, or their text forms, go to EncryptAndDecrypt, and all
                        // others go to InvoiceUpLoad. Unlike UploadByNumber, a failure here only
                        // records the document and does not change the runtime settings.
                        if (invoicetype.Equals("2") ||
                            invoicetype.Equals("全电发票"))
                        {
                            if (HttpsSender.SendMsg(Https_URL.EncryptAndDecrypt, this.invoiceDocuments[i].InnerXml.ToString(), out serverXML) != 0)
                            {
                                this.invoiceExport.ImportDataRows(this.invoiceDocuments[i], serverXML, 3);   // 失败了
                                FileLogger.LogSafe("上传的字符串：" + serverXML);
                                continue;
                            }
                        }
                        else if (invoicetype.Equals("1") ||
                            invoicetype.Equals("全电蓝字"))
                        {
                            if (HttpsSender.SendMsg(Https_URL.EncryptAndDecrypt, this.invoiceDocuments[i].InnerXml.ToString(), out serverXML) != 0)
                            {
                                this.invoiceExport.ImportDataRows(this.invoiceDocuments[i], serverXML, 3);   // 失败了
                                FileLogger.LogSafe("上传的字符串：" + serverXML);
                                continue;
                            }
                        }
                        else
                        {
                            if (HttpsSender.SendMsg(Https_URL.InvoiceUpLoad, this.invoiceDocuments[i].InnerXml.ToString(), out serverXML) != 0)
                            {
                                this.invoiceExport.ImportDataRows(this.invoiceDocuments[i], serverXML, 3);   // 失败了
                                FileLogger.LogSafe("上传的字符串：" + serverXML);
                                continue;
                            }
                        }

                        // Reached only after a zero return. The parsed reply is saved and then
                        // processed against its source document.
                        rt.LoadXml(serverXML);                                 // 反馈结果放入全局变量
                        DataStorage.SaveXml(rt, "反馈结果XML数据包" + i);
                        this.invoiceExport.ProcessInvoiceResult(rt, this.invoiceDocuments[i]);
                    }

                    DataSyncJobs.SyncTasks.UploadInvoiceDataWithValidation();
                    DataSyncJobs.SyncTasks.TrimPendingRemarksByType();

                    //  下一块数据准备 
                    this.batchStart += 10;
                   
                }
                else
                {
                    // Reached when the table is empty or batchStart has passed the last row.
                    // Resetting isFirstUpload makes the next call reload the table.
                    FileLogger.LogMessage("上传完成！");
                    this.isFirstUpload = true;
                    this.allInvoices.Clear();
                    this.pendingInvoices.Clear();

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed block leaves the fields as they
                // were at the point of failure.
                FileLogger.LogSafe("Upload分块发送发票异常：" + ex.ToString());
            }
        }
    }
}
