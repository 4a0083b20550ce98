/*
 * Sends invoice XML documents to a remote service in numbered batches and records what the service
 * returns. UploadIfOnline, UploadSingleInvoice and UploadReversal all call UploadBatches.
 * UploadBatches works out a batch range, has InvoiceXmlHandler.ReconcileInvoices fill six document
 * lists for each batch, and posts every document with HttpsSender.SendMsg. Successful replies go
 * to InvoiceManager; failed documents go back to the handler along with the error text. The batch
 * cursor fields and the completed flag keep their values between calls, so repeated unforced
 * uploads move forward one batch per call. IsUploadDue uses the UploadConfig flags and a cached
 * pending count to decide whether a scheduled upload should start.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Alritec.Framework.Plugin.Core.Https;
using App.Logging;
using App.Storage;
using DataSyncJobs;
using InvoiceXml;
using StringLookup;
using TaxCardAccess;
using TaxDeviceConfig;
using TaxInvoiceSync;
using InvoiceStatusRecords;
using InvoiceStatusStore;

namespace InvoiceUpload
{
    internal sealed class InvoiceUploader
    {
        /// <summary>
        /// Set to the current time at the start of every upload entry point and again inside
        /// UploadBatches.
        /// </summary>
        private DateTime lastRunTime;

        /// <summary>
        /// Holds one of six per-batch lists that ReconcileInvoices fills by ref. Replies for
        /// invoiceDocs, extraInvoiceDocs and archiveInvoiceDocs go to ImportTaxCardXml, typedDocsA
        /// and typedDocsB go to ProcessCommandResponse, and encodedDocs go to
        /// ImportTaxCardXmlFallback. All six are cleared before each batch and again in
        /// UploadBatches' finally block, so no documents stay in memory between calls.
        /// </summary>
        private List<XmlDocument> invoiceDocs = new List<XmlDocument>();

        /// <summary>
        /// Its replies are handled with the type key StringTable.Get(26966).
        /// </summary>
        private List<XmlDocument> typedDocsA = new List<XmlDocument>();

        /// <summary>
        /// Posted to the same endpoint as typedDocsA but handled with the type key
        /// StringTable.Get(26972).
        /// </summary>
        private List<XmlDocument> typedDocsB = new List<XmlDocument>();

        private List<XmlDocument> extraInvoiceDocs = new List<XmlDocument>();

        private List<XmlDocument> archiveInvoiceDocs = new List<XmlDocument>();

        private List<XmlDocument> encodedDocs = new List<XmlDocument>();

        /// <summary>
        /// Batch count from GetBatchCount, kept between calls. A BSZ upload always recounts, but a
        /// WBS upload recounts only while this is below 1. It is reset to 0 when ReconcileInvoices
        /// fails or when the range runs past it.
        /// </summary>
        private int totalBatches;

        /// <summary>
        /// First batch of the range; it persists across calls. An unforced WBS upload adds one to
        /// it on each call, so successive calls process batch 1, then 2, then 3.
        /// </summary>
        private int startBatch;

        /// <summary>
        /// Exclusive upper bound of the batch loop. Setting it to 0 anywhere inside the loop ends
        /// the loop after the current batch.
        /// </summary>
        private int endBatch;

        /// <summary>
        /// Pending WBS count cached by IsUploadDue. It is set back to 0 every time IsUploadDue
        /// returns true, so the count-based trigger starts again from nothing.
        /// </summary>
        private int pendingCount;

        /// <summary>
        /// Set to true when there are no batches, in BSZ mode, when ReconcileInvoices fails, on any
        /// successful import, or once the range runs out. HasFailed returns it.
        /// </summary>
        private bool completed;

        /// <summary>
        /// When true, IsUploadDue re-queries the pending count only after PollIntervalSeconds have
        /// passed since lastQueryTime.
        /// </summary>
        private bool throttleQueries;

        /// <summary>
        /// Starts at DateTime's default value, so the first throttled check always runs the query.
        /// </summary>
        private DateTime lastQueryTime;

        /// <summary>
        /// Reset by the single-invoice upload and the reversal upload; the reversal upload also
        /// calls Prepare on it.
        /// </summary>
        public UploadSession UploadSession;

        private InvoiceXmlHandler batchBuilder;

        private InvoiceManager invoiceManager;

        private TaxCardRepository taxCardRepository;

        /// <summary>
        /// Creates the session and the three helpers that UploadBatches and IsUploadDue rely on for
        /// building batches, handling replies and reloading invoice numbers.
        /// </summary>
        public InvoiceUploader()
        {
            UploadSession = new UploadSession();
            batchBuilder = new InvoiceXmlHandler();
            invoiceManager = new InvoiceManager();
            taxCardRepository = new TaxCardRepository();
        }

        /// <summary>
        /// Runs one upload pass. It picks a transport method and a batch range, then for each batch
        /// reconciles the six lists and posts every document. Each list has its own try block, so
        /// an exception in one list abandons only the rest of that list. After the loop it runs the
        /// sync tasks and decides whether the cursor has reached the end. Parameter order is code
        /// then number, which callers must follow.
        /// </summary>
        private void UploadBatches(bool ignoreLimit, bool useBsz, string code, string number, string kind, string reverseKey)
        {
            // The whole body runs only when StringTable.Check(632) returns true; otherwise the
            // method returns without changing any state.
            if (StringTable.Check(632))
            {
                try
                {
                    // A single XmlDocument is reused for every reply; each LoadXml replaces its
                    // content.
                    XmlDocument xmlDocument = new XmlDocument();
                    // The method stays WBS when a cached totalBatches of 1 or more skips the
                    // recount below.
                    Alritec.Framework.MainForm.UpDown.UpdateTransMethod updateTransMethod = Alritec.Framework.MainForm.UpDown.UpdateTransMethod.WBS;
                    string text = string.Empty;
                    lastRunTime = DateTime.Now;
                    completed = false;
                    // Clears the shared pending-record list once per pass, before any batch runs.
                    RuntimeSettings.PendingRecords.Clear();
                    if (useBsz)
                    {
                        totalBatches = GetBatchCount(Alritec.Framework.MainForm.UpDown.UpdateTransMethod.BSZ);
                        updateTransMethod = Alritec.Framework.MainForm.UpDown.UpdateTransMethod.BSZ;
                    }
                    else if (totalBatches < 1)
                    {
                        totalBatches = GetBatchCount(Alritec.Framework.MainForm.UpDown.UpdateTransMethod.WBS);
                        updateTransMethod = Alritec.Framework.MainForm.UpDown.UpdateTransMethod.WBS;
                    }
                    // When the card is ready, the range is forced to exactly one batch and the
                    // zero-batch exit below is skipped.
                    if (RuntimeSettings.IsCardReady)
                    {
                        totalBatches = 1;
                    }
                    else
                    {
                        // Reached when GetBatchCount returned -1 (error) or 0 (nothing pending).
                        // The cursors are cleared and the method returns; the finally block still
                        // runs.
                        if (totalBatches < 1)
                        {
                            startBatch = 0;
                            endBatch = 0;
                            completed = true;
                            FileLogger.LogMessage(StringTable.Get(35874));
                            return;
                        }
                        // BSZ passes start out marked completed, while WBS passes start out false.
                        // Any successful import inside the loop sets the flag to true anyway.
                        if (useBsz)
                        {
                            completed = true;
                        }
                        else
                        {
                            completed = false;
                        }
                    }
                    if (RuntimeSettings.IsCardReady)
                    {
                        startBatch = 1;
                        endBatch = totalBatches + 1;
                    }
                    else if (!ignoreLimit && !useBsz && !Alritec.Framework.MainForm.FormMain.bContinuUpload)
                    {
                        // Unforced WBS path: moves forward one batch from the last call. With
                        // totalBatches = 3 and startBatch = 0, successive calls give the ranges
                        // [1,2), [2,3) and [3,4).
                        startBatch++;
                        endBatch = startBatch + 1;
                    }
                    else
                    {
                        // Forced or BSZ path: covers every batch, from 1 to totalBatches
                        // inclusive.
                        startBatch = 1;
                        endBatch = totalBatches + 1;
                    }
                    // Because && binds tighter than ||, this reads as (number, code and kind are
                    // all non-empty) or (reverseKey is non-empty). Either case limits the pass to
                    // batch 1 alone, using BszAndWbs.
                    if (!string.IsNullOrEmpty(number) && !string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(kind) || !string.IsNullOrEmpty(reverseKey))
                    {
                        startBatch = 1;
                        endBatch = 2;
                        updateTransMethod = Alritec.Framework.MainForm.UpDown.UpdateTransMethod.BszAndWbs;
                    }
                    // Records whether any document in any batch was imported successfully; the
                    // single-invoice follow-up after the loop checks it.
                    bool flag = false;
                    for (int i = startBatch; i < endBatch; i++)
                    {
                        invoiceDocs.Clear();
                        typedDocsA.Clear();
                        typedDocsB.Clear();
                        extraInvoiceDocs.Clear();
                        archiveInvoiceDocs.Clear();
                        encodedDocs.Clear();
                        FileLogger.LogSafe(StringTable.Get(35906));
                        // Fills all six lists for batch i. On failure the cursors drop to 0, so
                        // after continue the check i < endBatch is false and the loop ends. The
                        // post-loop steps still run.
                        if (!batchBuilder.ReconcileInvoices(ref invoiceDocs, ref typedDocsA, ref typedDocsB, ref extraInvoiceDocs, ref archiveInvoiceDocs, ref encodedDocs, i, updateTransMethod, number, code, kind, reverseKey))
                        {
                            FileLogger.LogSafe(StringTable.Get(35946));
                            completed = true;
                            totalBatches = 0;
                            startBatch = 0;
                            endBatch = 0;
                            continue;
                        }
                        FileLogger.LogSafe(StringTable.Get(35984));
                        try
                        {
                            text = string.Empty;
                            for (int j = 0; j < invoiceDocs.Count; j++)
                            {
                                // Before each send, an unforced pass stops once the invoice table
                                // holds MaxInvoiceTableRows rows. Zeroing endBatch also ends the
                                // batch loop. The later lists in this batch repeat the same check
                                // and stop at their first item while the table is still at the
                                // limit.
                                if (!ignoreLimit && DataStore.InvoiceTable.Rows.Count >= RuntimeSettings.MaxInvoiceTableRows)
                                {
                                    startBatch = 0;
                                    endBatch = 0;
                                    invoiceDocs.Clear();
                                    break;
                                }
                                // Saves the outgoing document under a prefix plus its index within
                                // the list before posting it.
                                DataStorage.SaveXml(invoiceDocs[j], StringTable.Get(36024) + j);
                                FileLogger.LogSafe(StringTable.Get(36064));
                                // A non-zero return from SendMsg counts as a failure, and text
                                // then holds the error reply.
                                if (HttpsSender.SendMsg(StringTable.Get(36096), invoiceDocs[j].InnerXml.ToString(), out text) != 0)
                                {
                                    FileLogger.LogSafe(StringTable.Get(36108) + text.ToString());
                                    // Failure parsing: with the first marker at index 3 and the
                                    // second at 10, ServerAddress is characters 4–9 and
                                    // ProxyAddress is everything from index 11 on. If the second
                                    // marker is missing or at index 0, ProxyAddress becomes the
                                    // whole reply.
                                    RuntimeSettings.IsDebugMode = false;
                                    int num = text.IndexOf(StringTable.Get(35242));
                                    int num2 = text.IndexOf(StringTable.Get(35248));
                                    if (num > -1 && num2 > num)
                                    {
                                        RuntimeSettings.ServerAddress = text.Substring(num + 1, num2 - num - 1);
                                    }
                                    if (num2 > 0)
                                    {
                                        RuntimeSettings.ProxyAddress = text.Substring(num2 + 1);
                                    }
                                    else
                                    {
                                        RuntimeSettings.ProxyAddress = text;
                                    }
                                    // Returns the failed document to the handler with the error
                                    // text, then moves to the next document.
                                    batchBuilder.CollectInvoiceRecords(invoiceDocs[j], StringTable.Get(36168) + text, 0);
                                    continue;
                                }
                                FileLogger.LogSafe(StringTable.Get(36196));
                                // An empty success reply is not imported. A malformed reply makes
                                // LoadXml throw, which drops to this section's catch and skips the
                                // remaining invoiceDocs.
                                if (!string.IsNullOrEmpty(text))
                                {
                                    xmlDocument.LoadXml(text);
                                    DataStorage.SaveXml(xmlDocument, StringTable.Get(36238) + j);
                                    // A successful import marks the pass completed, sets the flag
                                    // above and sets IsDebugMode to true.
                                    if (invoiceManager.ImportTaxCardXml(xmlDocument, invoiceDocs[j]))
                                    {
                                        RuntimeSettings.IsDebugMode = true;
                                        completed = true;
                                        flag = true;
                                        FileLogger.LogMessage(StringTable.Get(36282));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            FileLogger.LogSafe(StringTable.Get(36316) + ex.ToString());
                        }
                        // Same send-and-parse pattern for typedDocsA. Failures go to
                        // ImportAttributeRecords and replies to ProcessCommandResponse, both with
                        // type key 26966.
                        try
                        {
                            text = string.Empty;
                            for (int k = 0; k < typedDocsA.Count; k++)
                            {
                                if (!ignoreLimit && DataStore.InvoiceTable.Rows.Count >= RuntimeSettings.MaxInvoiceTableRows)
                                {
                                    startBatch = 0;
                                    endBatch = 0;
                                    typedDocsA.Clear();
                                    break;
                                }
                                DataStorage.SaveXml(typedDocsA[k], StringTable.Get(36350) + k);
                                FileLogger.LogSafe(StringTable.Get(36390));
                                if (HttpsSender.SendMsg(StringTable.Get(36424), typedDocsA[k].InnerXml.ToString(), out text) != 0)
                                {
                                    FileLogger.LogSafe(StringTable.Get(36436) + text.ToString());
                                    RuntimeSettings.IsDebugMode = false;
                                    int num3 = text.IndexOf(StringTable.Get(35242));
                                    int num4 = text.IndexOf(StringTable.Get(35248));
                                    if (num3 > -1 && num4 > num3)
                                    {
                                        RuntimeSettings.ServerAddress = text.Substring(num3 + 1, num4 - num3 - 1);
                                    }
                                    if (num4 > 0)
                                    {
                                        RuntimeSettings.ProxyAddress = text.Substring(num4 + 1);
                                    }
                                    else
                                    {
                                        RuntimeSettings.ProxyAddress = text;
                                    }
                                    batchBuilder.ImportAttributeRecords(typedDocsA[k], StringTable.Get(26966), StringTable.Get(36168) + text, 0);
                                    continue;
                                }
                                FileLogger.LogSafe(StringTable.Get(36486));
                                if (!string.IsNullOrEmpty(text))
                                {
                                    xmlDocument.LoadXml(text);
                                    DataStorage.SaveXml(xmlDocument, StringTable.Get(36528) + k);
                                    if (invoiceManager.ProcessCommandResponse(xmlDocument, typedDocsA[k], StringTable.Get(26966)))
                                    {
                                        completed = true;
                                        RuntimeSettings.IsDebugMode = true;
                                        flag = true;
                                        FileLogger.LogMessage(StringTable.Get(36572));
                                    }
                                }
                            }
                        }
                        catch (Exception ex2)
                        {
                            FileLogger.LogSafe(StringTable.Get(36606) + ex2.ToString());
                        }
                        // Same pattern as typedDocsA and the same endpoint, but with type key
                        // 26972; text is reset before each document here.
                        try
                        {
                            for (int l = 0; l < typedDocsB.Count; l++)
                            {
                                if (!ignoreLimit && DataStore.InvoiceTable.Rows.Count >= RuntimeSettings.MaxInvoiceTableRows)
                                {
                                    startBatch = 0;
                                    endBatch = 0;
                                    typedDocsB.Clear();
                                    break;
                                }
                                text = string.Empty;
                                DataStorage.SaveXml(typedDocsB[l], StringTable.Get(36640) + l);
                                FileLogger.LogSafe(StringTable.Get(36682));
                                if (HttpsSender.SendMsg(StringTable.Get(36424), typedDocsB[l].InnerXml.ToString(), out text) != 0)
                                {
                                    FileLogger.LogSafe(StringTable.Get(36718) + text.ToString());
                                    RuntimeSettings.IsDebugMode = false;
                                    int num5 = text.IndexOf(StringTable.Get(35242));
                                    int num6 = text.IndexOf(StringTable.Get(35248));
                                    if (num5 > -1 && num6 > num5)
                                    {
                                        RuntimeSettings.ServerAddress = text.Substring(num5 + 1, num6 - num5 - 1);
                                    }
                                    if (num6 > 0)
                                    {
                                        RuntimeSettings.ProxyAddress = text.Substring(num6 + 1);
                                    }
                                    else
                                    {
                                        RuntimeSettings.ProxyAddress = text;
                                    }
                                    batchBuilder.ImportAttributeRecords(typedDocsB[l], StringTable.Get(26972), StringTable.Get(36168) + text, 0);
                                    continue;
                                }
                                FileLogger.LogSafe(StringTable.Get(36770));
                                if (!string.IsNullOrEmpty(text))
                                {
                                    xmlDocument.LoadXml(text);
                                    DataStorage.SaveXml(xmlDocument, StringTable.Get(36814) + l);
                                    if (invoiceManager.ProcessCommandResponse(xmlDocument, typedDocsB[l], StringTable.Get(26972)))
                                    {
                                        completed = true;
                                        RuntimeSettings.IsDebugMode = true;
                                        flag = true;
                                        FileLogger.LogMessage(StringTable.Get(36860));
                                    }
                                }
                            }
                        }
                        catch (Exception ex3)
                        {
                            FileLogger.LogSafe(StringTable.Get(36896) + ex3.ToString());
                        }
                        // Extra invoice documents use their own endpoint and save prefixes. Their
                        // replies go through ImportTaxCardXml, like invoiceDocs.
                        try
                        {
                            for (int m2 = 0; m2 < extraInvoiceDocs.Count; m2++)
                            {
                                if (!ignoreLimit && DataStore.InvoiceTable.Rows.Count >= RuntimeSettings.MaxInvoiceTableRows)
                                {
                                    startBatch = 0;
                                    endBatch = 0;
                                    extraInvoiceDocs.Clear();
                                    break;
                                }
                                text = string.Empty;
                                DataStorage.SaveXml(extraInvoiceDocs[m2], StringTable.Get(36938) + m2);
                                FileLogger.LogSafe(StringTable.Get(36980));
                                if (HttpsSender.SendMsg(StringTable.Get(37016), extraInvoiceDocs[m2].InnerXml.ToString(), out text) != 0)
                                {
                                    FileLogger.LogSafe(StringTable.Get(37028) + text.ToString());
                                    RuntimeSettings.IsDebugMode = false;
                                    int num7 = text.IndexOf(StringTable.Get(35242));
                                    int num8 = text.IndexOf(StringTable.Get(35248));
                                    if (num7 > -1 && num8 > num7)
                                    {
                                        RuntimeSettings.ServerAddress = text.Substring(num7 + 1, num8 - num7 - 1);
                                    }
                                    if (num8 > 0)
                                    {
                                        RuntimeSettings.ProxyAddress = text.Substring(num8 + 1);
                                    }
                                    else
                                    {
                                        RuntimeSettings.ProxyAddress = text;
                                    }
                                    batchBuilder.CollectInvoiceRecords(extraInvoiceDocs[m2], StringTable.Get(36168) + text, 0);
                                    continue;
                                }
                                FileLogger.LogSafe(StringTable.Get(37080));
                                if (!string.IsNullOrEmpty(text))
                                {
                                    xmlDocument.LoadXml(text);
                                    DataStorage.SaveXml(xmlDocument, StringTable.Get(37124) + m2);
                                    if (invoiceManager.ImportTaxCardXml(xmlDocument, extraInvoiceDocs[m2]))
                                    {
                                        RuntimeSettings.IsDebugMode = true;
                                        flag = true;
                                        completed = true;
                                        FileLogger.LogMessage(StringTable.Get(37170));
                                    }
                                }
                            }
                        }
                        catch (Exception ex4)
                        {
                            FileLogger.LogSafe(StringTable.Get(37206) + ex4.ToString());
                        }
                        // Archive documents reuse invoiceDocs' save prefix for the outgoing copy
                        // and prefix 36238 for the reply, but are posted to their own endpoint.
                        try
                        {
                            text = string.Empty;
                            for (int n = 0; n < archiveInvoiceDocs.Count; n++)
                            {
                                if (!ignoreLimit && DataStore.InvoiceTable.Rows.Count >= RuntimeSettings.MaxInvoiceTableRows)
                                {
                                    startBatch = 0;
                                    endBatch = 0;
                                    archiveInvoiceDocs.Clear();
                                    break;
                                }
                                DataStorage.SaveXml(archiveInvoiceDocs[n], StringTable.Get(36024) + n);
                                FileLogger.LogSafe(StringTable.Get(37248));
                                if (HttpsSender.SendMsg(StringTable.Get(37280), archiveInvoiceDocs[n].InnerXml.ToString(), out text) != 0)
                                {
                                    FileLogger.LogSafe(StringTable.Get(37292) + text.ToString());
                                    RuntimeSettings.IsDebugMode = false;
                                    int num9 = text.IndexOf(StringTable.Get(35242));
                                    int num10 = text.IndexOf(StringTable.Get(35248));
                                    if (num9 > -1 && num10 > num9)
                                    {
                                        RuntimeSettings.ServerAddress = text.Substring(num9 + 1, num10 - num9 - 1);
                                    }
                                    if (num10 > 0)
                                    {
                                        RuntimeSettings.ProxyAddress = text.Substring(num10 + 1);
                                    }
                                    else
                                    {
                                        RuntimeSettings.ProxyAddress = text;
                                    }
                                    batchBuilder.CollectInvoiceRecords(archiveInvoiceDocs[n], StringTable.Get(36168) + text, 0);
                                    continue;
                                }
                                FileLogger.LogSafe(StringTable.Get(37352));
                                if (!string.IsNullOrEmpty(text))
                                {
                                    xmlDocument.LoadXml(text);
                                    DataStorage.SaveXml(xmlDocument, StringTable.Get(36238) + n);
                                    if (invoiceManager.ImportTaxCardXml(xmlDocument, archiveInvoiceDocs[n]))
                                    {
                                        RuntimeSettings.IsDebugMode = true;
                                        flag = true;
                                        completed = true;
                                        FileLogger.LogMessage(StringTable.Get(37394));
                                    }
                                }
                            }
                        }
                        catch (Exception ex5)
                        {
                            FileLogger.LogSafe(StringTable.Get(37428) + ex5.ToString());
                        }
                        // Encoded documents use their own endpoint, hand failures to
                        // ImportEncodedRecords, log every raw reply, and import through
                        // ImportTaxCardXmlFallback.
                        try
                        {
                            text = string.Empty;
                            for (int num11 = 0; num11 < encodedDocs.Count; num11++)
                            {
                                if (!ignoreLimit && DataStore.InvoiceTable.Rows.Count >= RuntimeSettings.MaxInvoiceTableRows)
                                {
                                    startBatch = 0;
                                    endBatch = 0;
                                    encodedDocs.Clear();
                                    break;
                                }
                                DataStorage.SaveXml(encodedDocs[num11], StringTable.Get(37462) + num11);
                                FileLogger.LogSafe(StringTable.Get(37506));
                                if (HttpsSender.SendMsg(StringTable.Get(37538), encodedDocs[num11].InnerXml.ToString(), out text) != 0)
                                {
                                    FileLogger.LogSafe(StringTable.Get(37550) + text.ToString());
                                    RuntimeSettings.IsDebugMode = false;
                                    int num12 = text.IndexOf(StringTable.Get(35242));
                                    int num13 = text.IndexOf(StringTable.Get(35248));
                                    if (num12 > -1 && num13 > num12)
                                    {
                                        RuntimeSettings.ServerAddress = text.Substring(num12 + 1, num13 - num12 - 1);
                                    }
                                    if (num13 > 0)
                                    {
                                        RuntimeSettings.ProxyAddress = text.Substring(num13 + 1);
                                    }
                                    else
                                    {
                                        RuntimeSettings.ProxyAddress = text;
                                    }
                                    batchBuilder.ImportEncodedRecords(encodedDocs[num11], StringTable.Get(36168) + text, 0);
                                    continue;
                                }
                                FileLogger.LogSafe(StringTable.Get(37610));
                                FileLogger.LogMessage(StringTable.Get(37652) + text);
                                if (!string.IsNullOrEmpty(text))
                                {
                                    xmlDocument.LoadXml(text);
                                    DataStorage.SaveXml(xmlDocument, StringTable.Get(36238) + num11);
                                    if (invoiceManager.ImportTaxCardXmlFallback(xmlDocument, encodedDocs[num11]))
                                    {
                                        RuntimeSettings.IsDebugMode = true;
                                        flag = true;
                                        completed = true;
                                        FileLogger.LogMessage(StringTable.Get(37682));
                                    }
                                }
                            }
                        }
                        catch (Exception ex6)
                        {
                            FileLogger.LogSafe(StringTable.Get(37716) + ex6.ToString());
                        }
                    }
                    // Runs after the batch loop in every case, including when the loop never ran
                    // or stopped early because of a reconcile failure or the row limit.
                    SyncTasks.UploadInvoiceData();
                    if (RuntimeSettings.ShouldReloadInvoiceNumbers)
                    {
                        taxCardRepository.LoadInvoiceNumbers();
                    }
                    SyncTasks.TrimPendingRemarks();
                    // Checks whether the range has run out. A full pass with totalBatches = 3 ends
                    // with endBatch = 4, which is greater than 3, so everything resets and the
                    // next call recounts. A count of exactly 1 is left alone.
                    if (endBatch > totalBatches && totalBatches != 1)
                    {
                        startBatch = 0;
                        endBatch = 0;
                        totalBatches = 0;
                        completed = true;
                    }
                    // Single-invoice pass with no successful import: the outcome fields come from
                    // the stored record when it has an FPSLH value, and from fixed table strings
                    // otherwise. Reversal-only calls skip this because their number, code and kind
                    // are empty.
                    if (!string.IsNullOrEmpty(number) && !string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(kind) && !flag)
                    {
                        InvoiceRecord inputInvoice = invoiceManager.FindInvoiceRecord(DataStore.InvoiceTable, code, number);
                        if (inputInvoice != null && !string.IsNullOrEmpty(inputInvoice.FPSLH))
                        {
                            RuntimeSettings.IsDebugMode = true;
                            RuntimeSettings.ServerAddress = StringTable.Get(25700);
                            RuntimeSettings.ProxyAddress = inputInvoice.FPSLH;
                        }
                        else
                        {
                            RuntimeSettings.IsDebugMode = false;
                            RuntimeSettings.ServerAddress = StringTable.Get(37750);
                            RuntimeSettings.ProxyAddress = StringTable.Get(37764);
                        }
                    }
                }
                catch (Exception ex7)
                {
                    // Catches errors outside the per-list blocks, such as those from GetBatchCount
                    // setup or the post-loop sync tasks.
                    FileLogger.LogSafe(StringTable.Get(37798) + ex7.ToString());
                }
                finally
                {
                    invoiceDocs.Clear();
                    typedDocsA.Clear();
                    typedDocsB.Clear();
                    extraInvoiceDocs.Clear();
                    archiveInvoiceDocs.Clear();
                    encodedDocs.Clear();
                }
            }
        }

        /// <summary>
        /// Scheduled or forced entry point. It passes empty identifiers, so UploadBatches uses the
        /// batch-cursor path rather than the single-batch path.
        /// </summary>
        public void UploadIfOnline(bool ignoreLimit, bool useBsz)
        {
            // Returns immediately when StringTable.Check(636) is true, before any state changes.
            if (StringTable.Check(636))
            {
                return;
            }
            try
            {
                lastRunTime = DateTime.Now;
                // Receives the connectivity test message, which is logged if the test fails.
                string o = string.Empty;
                // Unless forced, nothing is sent once the invoice table has reached
                // MaxInvoiceTableRows. The connectivity test runs only on forced uploads. A failed
                // test logs the message and skips the upload.
                if (ignoreLimit || DataStore.InvoiceTable.Rows.Count < RuntimeSettings.MaxInvoiceTableRows)
                {
                    if (UploadConfig.ServiceUrl != null && ignoreLimit && HttpsSender.TestConnect(UploadConfig.ServiceUrl, out o) != 0)
                    {
                        FileLogger.LogMessage(StringTable.Get(37828) + o);
                        return;
                    }
                    FileLogger.LogMessage(StringTable.Get(37866) + ignoreLimit);
                    // ignoreLimit is passed through, so a forced call also skips the row-limit
                    // checks inside each list and covers the full batch range.
                    UploadBatches(ignoreLimit, useBsz, string.Empty, string.Empty, string.Empty, string.Empty);
                    FileLogger.LogMessage(StringTable.Get(37906) + ignoreLimit);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.Get(37946) + ex.ToString());
            }
        }

        /// <summary>
        /// Uploads the batch that covers one invoice. ignoreLimit is false, so the invoice-table
        /// row limit still applies.
        /// </summary>
        public void UploadSingleInvoice(string number, string code, string kind)
        {
            try
            {
                UploadSession.Reset();
                lastRunTime = DateTime.Now;
                // number and code are passed in swapped order to match UploadBatches' (code,
                // number) parameters.
                UploadBatches(false, false, code, number, kind, string.Empty);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.Get(37964) + ex.ToString());
            }
        }

        /// <summary>
        /// Uploads batch 1 using the reversal key; a non-empty key is enough to select the
        /// single-batch BszAndWbs path.
        /// </summary>
        public void UploadReversal(string reverseKey)
        {
            try
            {
                // The reversal key is also stored as the output folder before the session is reset
                // and prepared.
                RuntimeSettings.OutputFolder = reverseKey;
                UploadSession.Reset();
                lastRunTime = DateTime.Now;
                UploadSession.Prepare();
                FileLogger.LogMessage(StringTable.Get(37990) + RuntimeSettings.UploadBatchSize.ToString());
                UploadBatches(false, false, string.Empty, string.Empty, string.Empty, reverseKey);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.Get(37964) + ex.ToString());
            }
        }

        /// <summary>
        /// 判断是否达到归档上传限制
        /// </summary>
        public bool IsUploadDue(DateTime lastUploadTime)
        {
            // Returns true when a scheduled upload should run. If Check(640) is true, the config
            // block is skipped, flag stays false, and the interval test below decides.
            bool flag = false;
            if (!StringTable.Check(640))
            {
                // If none of the three modes is enabled, an upload is always due.
                flag = UploadConfig.UploadImmediately || UploadConfig.UploadByInterval || UploadConfig.UploadByCount;
                if (!flag)
                {
                    return true;
                }
                // Without throttling, every call queries the pending WBS count; with throttling,
                // the cached value is reused until the poll interval has passed.
                if (!throttleQueries)
                {
                    pendingCount = invoiceManager.GetTransMethodCode(Alritec.Framework.MainForm.UpDown.UpdateTransMethod.WBS);
                }
                else if (lastQueryTime.AddSeconds(RuntimeSettings.PollIntervalSeconds) <= DateTime.Now)
                {
                    lastQueryTime = DateTime.Now;
                    pendingCount = invoiceManager.GetTransMethodCode(Alritec.Framework.MainForm.UpDown.UpdateTransMethod.WBS);
                }
                // Immediate mode wins over the other modes: it is due when at least one record is
                // pending, and it clears the cached count.
                if (UploadConfig.UploadImmediately)
                {
                    if (pendingCount < 1)
                    {
                        return false;
                    }
                    pendingCount = 0;
                    return true;
                }
                // Only three combinations reach this point: interval only (flag false), count
                // only, or both.
                flag = !UploadConfig.UploadByInterval || UploadConfig.UploadByCount;
            }
            bool result;
            if (!flag)
            {
                // Interval only: with a 10-minute interval and the last upload 4 minutes ago,
                // nothing is due; once 10 or more minutes have passed, it is due.
                if (lastUploadTime.AddMinutes(UploadConfig.UploadIntervalMinutes) > DateTime.Now)
                {
                    result = false;
                }
                else
                {
                    pendingCount = 0;
                    result = true;
                }
            }
            else if (!UploadConfig.UploadByInterval && UploadConfig.UploadByCount)
            {
                // Count only: due once pendingCount reaches UploadCountThreshold.
                if (pendingCount < UploadConfig.UploadCountThreshold)
                {
                    result = false;
                }
                else
                {
                    pendingCount = 0;
                    result = true;
                }
            }
            else if (lastUploadTime.AddMinutes(UploadConfig.UploadIntervalMinutes) > DateTime.Now && pendingCount < UploadConfig.UploadCountThreshold)
            {
                // Both enabled: not due only while the interval hasn't passed and the count is
                // below the threshold. With a 10-minute interval, a threshold of 50, the last
                // upload 4 minutes ago and 60 pending, it is due.
                result = false;
            }
            else
            {
                pendingCount = 0;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Turns the pending count for a transport method into a batch count. Returns -1 on
        /// exception, returns 0 or negative counts unchanged, and otherwise returns count /
        /// MaxBatchSize + 1 using integer division. With MaxBatchSize = 100, both 250 and 200 give
        /// 3.
        /// </summary>
        private int GetBatchCount(Alritec.Framework.MainForm.UpDown.UpdateTransMethod e)
        {
            int result = -1;
            try
            {
                result = invoiceManager.GetTransMethodCode(e);
                if (result > 0)
                {
                    result = result / RuntimeSettings.MaxBatchSize + 1;
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.Get(38024) + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Returns the completed flag as the latest UploadBatches pass left it.
        /// </summary>
        public bool HasFailed()
        {
            return completed;
        }
    }
}
