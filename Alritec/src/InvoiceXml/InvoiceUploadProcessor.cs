/*
 * Reconciles the invoice records that invoiceRepository.SplitInvoicesByType returns against the
 * locally stored records that QueryInvoiceInfo finds, then packs the reconciled records into XML
 * upload documents. Six invoice categories are handled one after another in a fixed order, each by
 * the same kind of loop: parse the number and date, look up the local record, register and flag
 * any invoice that has no local record and leave it out of the upload, and otherwise copy fields
 * such as bsq and sign from the local record and log any differences. Reconciled records go into
 * batch buffers. BuildInvoiceXml, BuildDeclarationXml, BuildDetailXml or BuildSummaryXml turns
 * each buffer into an XmlDocument, which is appended to one of the six caller-supplied lists.
 * RuntimeSettings.UploadBatchSize or SecondUploadBatchSize sets the batch size, depending on the
 * category. An exception is logged and makes the result false, and documents already appended stay
 * in the output lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Alritec.Framework.MainForm.UpDown;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Fwkp.BusinessObject;
using App.Logging;
using StringLookup;
using TaxDeviceConfig;

using Fpxx = Alritec.Fwkp.BusinessObject.InvoiceRecord;
using FPLX = Alritec.Fwkp.BusinessObject.InvoiceType2;
using SPXX = Alritec.Fwkp.BusinessObject.InvoiceItemField;
namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        /// <summary>
        /// Returns true only after all six categories have been processed. The six ref lists are
        /// outputs and are appended to, never cleared, so the caller owns them and sees every
        /// document added before an early exit. The parameters nus, updateMethod, syh, kpsxh,
        /// clientId and zdrxm are passed to SplitInvoicesByType, with nus passed as a string.
        /// </summary>
        public bool ReconcileInvoices(ref List<XmlDocument> fds, ref List<XmlDocument> fdss, ref List<XmlDocument> fdzs, ref List<XmlDocument> blfzs, ref List<XmlDocument> blfs, ref List<XmlDocument> hmfs, int nus, UpdateTransMethod updateMethod, string syh, string kpsxh, string clientId, string zdrxm)
        {
            // These six lists are filled by SplitInvoicesByType. Each one feeds exactly one output
            // list: SHFP to fds, ZYFP to fdss, DZFP to fdzs, SHFP_NEW to blfzs, JSFP_NEW to blfs
            // and DZFP_NEW to hmfs.
            List<Fpxx> YJList_SHFP = new List<Fpxx>();
            List<Fpxx> YJList_ZYFP = new List<Fpxx>();
            List<Fpxx> YJList_DZFP = new List<Fpxx>();
            List<Fpxx> YJList_SHFP_NEW = new List<Fpxx>();
            List<Fpxx> YJList_JSFP_NEW = new List<Fpxx>();
            List<Fpxx> YJList_DZFP_NEW = new List<Fpxx>();
            // Holding buffer for an SHFP invoice whose Qdxx list reaches
            // RuntimeSettings.DefaultBufferLength. It holds at most one record at a time, because
            // it is flushed in the same iteration that fills it.
            List<Fpxx> YJList_SHFP_ERO = new List<Fpxx>();
            // Per-category batch buffers. Each is cleared right after its contents are turned into
            // a document, so one buffer never spans two output documents.
            List<Fpxx> YJList_SHFP_BBC = new List<Fpxx>();
            List<Fpxx> YJList_ZYFP_BBC = new List<Fpxx>();
            List<Fpxx> YJList_DZFP_BBC = new List<Fpxx>();
            List<Fpxx> YJList_SHFP_NEW_BBC = new List<Fpxx>();
            List<Fpxx> YJList_JSFP_NEW_BBC = new List<Fpxx>();
            List<Fpxx> YJList_DZFP_NEW_BBC = new List<Fpxx>();
            // A count below 1 stops the run before the repository is queried, and no output list
            // is touched.
            if (nus < 1)
                return false;
            try
            {
                // The category lists are passed by ref, so the repository may replace them, and
                // that is why each category is checked for null before its loop. A false result
                // from the split ends the run with false and no documents.
                if (!invoiceRepository.SplitInvoicesByType(ref YJList_SHFP, ref YJList_ZYFP, ref YJList_DZFP, ref YJList_SHFP_NEW, ref YJList_JSFP_NEW, ref YJList_DZFP_NEW, nus.ToString(), updateMethod, syh, kpsxh, clientId, zdrxm))
                    return false;
                // SHFP runs the fullest comparison: bsq sync, padded yysbz flag checks, header
                // fields and, for some flag values, detail lines. It also separates invoices with
                // a large Qdxx list into their own documents.
                if (YJList_SHFP != null && YJList_SHFP.Count > 0)
                {
                    for (int i = 0; i < YJList_SHFP.Count; i++)
                    {
                        int fphmD = 0;
                        // If fphm does not parse as an int, fphmD stays 0 and the lookup and any
                        // new record use invoice number 0. A null fphm throws here and ends the
                        // whole run through the catch.
                        int.TryParse(YJList_SHFP[i].fphm.ToString().Trim(), out fphmD);
                        DateTime kprqQ;
                        // If kprq does not parse, kprqQ is left at default(DateTime), which is
                        // DateTime.MinValue, and that value is still passed to the lookup.
                        DateTime.TryParse(YJList_SHFP[i].kprq, out kprqQ);
                        // The local record is matched on code, number, dzsyh, kpsxh and issue
                        // date. Whatever it returns is the reference that the repository record is
                        // corrected against below.
                        Fpxx fpxxLocal = QueryInvoiceInfo(YJList_SHFP[i].fpdm, fphmD, YJList_SHFP[i].dzsyh, YJList_SHFP[i].kpsxh, kprqQ);
                        // With no local match, the invoice is saved with status text StringTable
                        // entry 41014 and logged. It is never added to a batch buffer, so it is
                        // missing from every uploaded document. This also skips the in-loop flush
                        // check for this index.
                        if (fpxxLocal == null)
                        {
                            SaveInvoiceRecord(fphmD, YJList_SHFP[i].fpdm, YJList_SHFP[i].fplx);
                            UpdateInvoiceStatus(fphmD, YJList_SHFP[i].fpdm, YJList_SHFP[i].fplx, StringTable.GetString(41014));
                            FileLogger.LogMessage(StringTable.GetString(41044) + fphmD + StringTable.GetString(20354) + YJList_SHFP[i].fpdm + StringTable.GetString(20354) + YJList_SHFP[i].fplx);
                        }
                        else
                        {
                            if (fpxxLocal != null)
                            {
                                // The local bsq wins. It is copied before the log line, so both
                                // values printed in the log are the local one.
                                if (fpxxLocal.bsq != YJList_SHFP[i].bsq)
                                {
                                    YJList_SHFP[i].bsq = fpxxLocal.bsq;
                                    FileLogger.LogMessage(fphmD + StringTable.GetString(41070) + fpxxLocal.bsq + StringTable.GetString(41096) + YJList_SHFP[i].bsq);
                                }
                                // Both flag strings are padded to at least 20 characters with '0',
                                // so indexes 2, 5 and 10 below always exist. The padded value is
                                // kept on the repository record and goes into the generated XML. A
                                // null yysbz throws here and the run returns false.
                                YJList_SHFP[i].yysbz = YJList_SHFP[i].yysbz.PadRight(20, '0');
                                fpxxLocal.yysbz = fpxxLocal.yysbz.PadRight(20, '0');
                                // Only a sign difference triggers the deeper comparison. When the
                                // signs are equal, the else branch still assigns the local sign.
                                if (YJList_SHFP[i].sign != fpxxLocal.sign)
                                {
                                    // Characters 2, 10 and 5 of the padded flags must all agree.
                                    // If any differs, the sign is replaced and both full flag
                                    // strings are logged.
                                    if (YJList_SHFP[i].yysbz[2] == fpxxLocal.yysbz[2] && YJList_SHFP[i].yysbz[10] == fpxxLocal.yysbz[10] && YJList_SHFP[i].yysbz[5] == fpxxLocal.yysbz[5])
                                    {
                                        // Amount and tax are compared as doubles from
                                        // ToolUtil.ObjectToDouble, gfsh by string equality, and
                                        // kprq through EncodingRoundTripMatches. If any one
                                        // differs, the code goes to the amount-mismatch branch,
                                        // which takes the local sign.
                                        if (YJList_SHFP[i].gfsh == fpxxLocal.gfsh && ToolUtil.ObjectToDouble(YJList_SHFP[i].je) == ToolUtil.ObjectToDouble(fpxxLocal.je) && ToolUtil.ObjectToDouble(YJList_SHFP[i].se) == ToolUtil.ObjectToDouble(fpxxLocal.se) && EncodingRoundTripMatches(YJList_SHFP[i].kprq, fpxxLocal.kprq))
                                        {
                                            // After the padding, both strings are at least 20
                                            // characters long, so the length tests always pass.
                                            // Detail lines are then compared only when character
                                            // 10 is '1' or '2' in either record.
                                            if ((YJList_SHFP[i].yysbz.Length > 10 && (YJList_SHFP[i].yysbz[10] == '1' || YJList_SHFP[i].yysbz[10] == '2')) || (fpxxLocal.yysbz.Length > 10 && (fpxxLocal.yysbz[10] == '1' || fpxxLocal.yysbz[10] == '2')))
                                            {
                                                // When either detail list is null, no line
                                                // comparison is possible and the local sign is taken
                                                // outright.
                                                if (YJList_SHFP[i].Mxxx != null && fpxxLocal.Mxxx != null)
                                                {
                                                    // Lines are compared by position, so the same lines
                                                    // in a different order count as a mismatch even when
                                                    // their content is identical.
                                                    if (YJList_SHFP[i].Mxxx.Count == fpxxLocal.Mxxx.Count)
                                                    {
                                                        // The loop does not stop at the first mismatch. Each
                                                        // differing line assigns the local sign again and
                                                        // writes its own detail log. Each matching line
                                                        // writes the entry 41108 message.
                                                        for (int j = 0; j < fpxxLocal.Mxxx.Count; j++)
                                                        {
                                                            // A line matches when its JE value is equal as a
                                                            // double and its SPMC and SPBM values pass
                                                            // EncodingRoundTripMatches. For example, lines with
                                                            // JE 100 and 100.00 match if ObjectToDouble yields
                                                            // the same double for both.
                                                            if (ToolUtil.ObjectToDouble(YJList_SHFP[i].Mxxx[j][SPXX.JE]) == ToolUtil.ObjectToDouble(fpxxLocal.Mxxx[j][SPXX.JE]) && EncodingRoundTripMatches(YJList_SHFP[i].Mxxx[j][SPXX.SPMC], fpxxLocal.Mxxx[j][SPXX.SPMC]) && EncodingRoundTripMatches(YJList_SHFP[i].Mxxx[j][SPXX.SPBM], fpxxLocal.Mxxx[j][SPXX.SPBM]))
                                                            {
                                                                FileLogger.LogMessage(StringTable.GetString(41108));
                                                            }
                                                            else
                                                            {
                                                                // The repository record takes the local sign, so the
                                                                // uploaded record carries the locally stored
                                                                // signature for this invoice.
                                                                YJList_SHFP[i].sign = fpxxLocal.sign;
                                                                FileLogger.LogMessage(StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41186));
                                                                // The detail message lists the local line's JE, SPMC
                                                                // and SPBM first and then the repository line's
                                                                // values.
                                                                string detailLog = StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41262) + fpxxLocal.Mxxx[j][SPXX.JE] + StringTable.GetString(41354) + fpxxLocal.Mxxx[j][SPXX.SPMC] + StringTable.GetString(41366) + fpxxLocal.Mxxx[j][SPXX.SPBM] + StringTable.GetString(41382) + YJList_SHFP[i].Mxxx[j][SPXX.JE] + StringTable.GetString(41354) + YJList_SHFP[i].Mxxx[j][SPXX.SPMC] + StringTable.GetString(41366) + YJList_SHFP[i].Mxxx[j][SPXX.SPBM];
                                                                // ProLog receives the message as Base64 of its UTF-8
                                                                // bytes, so it must be decoded to read it.
                                                                // FileLogger gets the short plain-text form.
                                                                ProLog.Error(StringTable.GetString(41402) + Convert.ToBase64String(Encoding.UTF8.GetBytes(detailLog)));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // When the two records have different numbers of
                                                        // detail lines, the local sign is taken without
                                                        // comparing any line. The log records only the local
                                                        // count.
                                                        YJList_SHFP[i].sign = fpxxLocal.sign;
                                                        string countLog = StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41420) + fpxxLocal.Mxxx.Count;
                                                        FileLogger.LogMessage(countLog);
                                                        ProLog.Error(StringTable.GetString(41478) + Convert.ToBase64String(Encoding.UTF8.GetBytes(countLog)));
                                                    }
                                                }
                                                else
                                                {
                                                    // A null detail list on either side is handled like
                                                    // a count mismatch, but the log carries no counts.
                                                    YJList_SHFP[i].sign = fpxxLocal.sign;
                                                    FileLogger.LogMessage(StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41496));
                                                }
                                            }
                                            // This runs whenever gfsh, amounts and date matched:
                                            // after a clean detail comparison, after a detail
                                            // mismatch or missing list, or when the flag at
                                            // position 10 skipped the detail check. If every
                                            // compared field matched, the repository sign is left
                                            // as it came.
                                            FileLogger.LogMessage(StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41562));
                                            string diffLog = StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41580);
                                            ProLog.Error(StringTable.GetString(41620) + Convert.ToBase64String(Encoding.UTF8.GetBytes(diffLog)));
                                        }
                                        else
                                        {
                                            // Header mismatch: the local sign is taken. The file
                                            // log shows only the local amount, tax and date, while
                                            // the Base64 ProLog entry carries both sides.
                                            YJList_SHFP[i].sign = fpxxLocal.sign;
                                            FileLogger.LogMessage(StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41638) + fpxxLocal.je + StringTable.GetString(20354) + fpxxLocal.se + StringTable.GetString(20354) + fpxxLocal.kprq);
                                            string amountLog = StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41658) + fpxxLocal.je + StringTable.GetString(41712) + fpxxLocal.se + StringTable.GetString(41730) + fpxxLocal.kprq + StringTable.GetString(41752) + YJList_SHFP[i].je + StringTable.GetString(41770) + YJList_SHFP[i].se + StringTable.GetString(41788) + YJList_SHFP[i].kprq;
                                            ProLog.Error(StringTable.GetString(41810) + Convert.ToBase64String(Encoding.UTF8.GetBytes(amountLog)));
                                        }
                                    }
                                    else
                                    {
                                        // Flag mismatch at index 2, 5 or 10: the local sign is
                                        // taken, and both padded flag strings are logged after
                                        // decoding.
                                        YJList_SHFP[i].sign = fpxxLocal.sign;
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41828));
                                        string flagLog = StringTable.GetString(41156) + YJList_SHFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41828) + fpxxLocal.yysbz + StringTable.GetString(41850) + YJList_SHFP[i].yysbz;
                                        ProLog.Error(StringTable.GetString(41858) + Convert.ToBase64String(Encoding.UTF8.GetBytes(flagLog)));
                                    }
                                }
                                else
                                {
                                    // The signs are already equal here, so this assignment leaves
                                    // the two values equal.
                                    YJList_SHFP[i].sign = fpxxLocal.sign;
                                }
                            }
                            // The size test runs on the repository record's Qdxx, not the local
                            // one. With DefaultBufferLength at 8, an invoice with 8 or more Qdxx
                            // entries gets its own document, and one with 7 joins the shared
                            // batch.
                            if (YJList_SHFP[i].Qdxx != null && YJList_SHFP[i].Qdxx.Count >= RuntimeSettings.DefaultBufferLength)
                            {
                                YJList_SHFP_ERO.Add(YJList_SHFP[i]);
                            }
                            else
                            {
                                YJList_SHFP_BBC.Add(YJList_SHFP[i]);
                            }
                            // The oversized invoice is built into its own document at once, ahead
                            // of any shared batch that is still filling. The order of documents in
                            // fds can therefore differ from the order of invoices.
                            if ((YJList_SHFP_ERO.Count > 0))
                            {
                                fds.Add(BuildInvoiceXml(YJList_SHFP_ERO));
                                YJList_SHFP_ERO.Clear();
                            }
                            // The shared batch is flushed when its size is a multiple of
                            // SecondUploadBatchSize, or when it nears the total, or on the last index. If
                            // SecondUploadBatchSize is 0, the modulo throws and the run ends with false.
                            // Anything still buffered after the loop is flushed there.
                            if (YJList_SHFP_BBC.Count > 0 && (YJList_SHFP_BBC.Count % RuntimeSettings.SecondUploadBatchSize == 0 || YJList_SHFP_BBC.Count >= YJList_SHFP.Count - 1 || i >= YJList_SHFP.Count - 1))
                            {
                                // Worked example: with 10 invoices and SecondUploadBatchSize 4,
                                // batches of 4, 4 and 2 close at i = 3, 7 and 9. With
                                // SecondUploadBatchSize 50, the count reaches 9 at i = 8 and
                                // flushes, then i = 9 flushes a batch of 1.
                                fds.Add(BuildInvoiceXml(YJList_SHFP_BBC));
                                YJList_SHFP_BBC.Clear();
                            }
                        }
                    }
                    // This catches a batch that the in-loop test skipped, for example when the
                    // last invoice had no local record, or all trailing ones went to the oversized
                    // path.
                    if (YJList_SHFP_BBC.Count > 0)
                    {
                        fds.Add(BuildInvoiceXml(YJList_SHFP_BBC));
                        YJList_SHFP_BBC.Clear();
                    }
                }
                // ZYFP uses a lighter check: no bsq sync and no yysbz flags, only sign and then
                // gfsh, amount, tax and date. Batches are built by BuildDeclarationXml with
                // FPLX.Hysy into fdss.
                if (YJList_ZYFP != null && YJList_ZYFP.Count > 0)
                {
                    for (int i = 0; i < YJList_ZYFP.Count; i++)
                    {
                        int fphmD = 0;
                        int.TryParse(YJList_ZYFP[i].fphm.ToString().Trim(), out fphmD);
                        DateTime kprqQ;
                        DateTime.TryParse(YJList_ZYFP[i].kprq, out kprqQ);
                        Fpxx fpxxLocal = QueryInvoiceInfo(YJList_ZYFP[i].fpdm, fphmD, YJList_ZYFP[i].dzsyh, YJList_ZYFP[i].kpsxh, kprqQ);
                        // Invoices without a local record are saved with status entry 41014 and
                        // logged, and they stay out of every batch, as in SHFP.
                        if (fpxxLocal == null)
                        {
                            SaveInvoiceRecord(fphmD, YJList_ZYFP[i].fpdm, YJList_ZYFP[i].fplx);
                            UpdateInvoiceStatus(fphmD, YJList_ZYFP[i].fpdm, YJList_ZYFP[i].fplx, StringTable.GetString(41014));
                            FileLogger.LogMessage(StringTable.GetString(41044) + fphmD + StringTable.GetString(20354) + YJList_ZYFP[i].fpdm + StringTable.GetString(20354) + YJList_ZYFP[i].fplx);
                        }
                        else
                        {
                            if (fpxxLocal != null)
                            {
                                // A sign difference with all header fields equal keeps the
                                // repository sign and only logs. Any header difference takes the
                                // local sign.
                                if (YJList_ZYFP[i].sign != fpxxLocal.sign)
                                {
                                    if (YJList_ZYFP[i].gfsh == fpxxLocal.gfsh && ToolUtil.ObjectToDouble(YJList_ZYFP[i].je) == ToolUtil.ObjectToDouble(fpxxLocal.je) && ToolUtil.ObjectToDouble(YJList_ZYFP[i].se) == ToolUtil.ObjectToDouble(fpxxLocal.se) && EncodingRoundTripMatches(YJList_ZYFP[i].kprq, fpxxLocal.kprq))
                                    {
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_ZYFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41562));
                                        string diffLog = StringTable.GetString(41156) + YJList_ZYFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41580);
                                        ProLog.Error(StringTable.GetString(41620) + Convert.ToBase64String(Encoding.UTF8.GetBytes(diffLog)));
                                    }
                                    else
                                    {
                                        YJList_ZYFP[i].sign = fpxxLocal.sign;
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_ZYFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41638) + fpxxLocal.je + StringTable.GetString(20354) + fpxxLocal.se + StringTable.GetString(20354) + fpxxLocal.kprq);
                                        // The amount message here uses entry 41876, where the SHFP
                                        // branch used 41658. Otherwise it carries the same
                                        // local-then-repository fields.
                                        string amountLog = StringTable.GetString(41156) + YJList_ZYFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41876) + fpxxLocal.je + StringTable.GetString(41712) + fpxxLocal.se + StringTable.GetString(41730) + fpxxLocal.kprq + StringTable.GetString(41752) + YJList_ZYFP[i].je + StringTable.GetString(41770) + YJList_ZYFP[i].se + StringTable.GetString(41788) + YJList_ZYFP[i].kprq;
                                        ProLog.Error(StringTable.GetString(41810) + Convert.ToBase64String(Encoding.UTF8.GetBytes(amountLog)));
                                    }
                                }
                                else
                                {
                                    YJList_ZYFP[i].sign = fpxxLocal.sign;
                                }
                            }
                            // The index i counts every invoice in the category, including those
                            // skipped for having no local record. For example, with
                            // UploadBatchSize 50 and one skipped invoice among the first 50, the
                            // batch that closes at i = 49 holds 49 records.
                            YJList_ZYFP_BBC.Add(YJList_ZYFP[i]);
                            // Batches close every UploadBatchSize invoices or on the last
                            // index. For example, with a setting of 50 and 120 invoices, batches
                            // close at i = 49, 99 and 119. A setting of 0 throws.
                            if ((i != 0 && (i + 1) % RuntimeSettings.UploadBatchSize == 0) || i >= YJList_ZYFP.Count - 1)
                            {
                                fdss.Add(BuildDeclarationXml(YJList_ZYFP_BBC, FPLX.Hysy));
                                YJList_ZYFP_BBC.Clear();
                            }
                        }
                    }
                    // This flush is needed when the final invoice had no local record, because the
                    // last-index test then never runs inside the loop.
                    if (YJList_ZYFP_BBC.Count > 0)
                    {
                        fdss.Add(BuildDeclarationXml(YJList_ZYFP_BBC, FPLX.Hysy));
                        YJList_ZYFP_BBC.Clear();
                    }
                }
                // DZFP adds the bsq sync to the ZYFP-style check but has no flag or detail
                // comparison. Batches go through BuildDeclarationXml with FPLX.Jdcfp into fdzs.
                if (YJList_DZFP != null && YJList_DZFP.Count > 0)
                {
                    for (int i = 0; i < YJList_DZFP.Count; i++)
                    {
                        int fphmD = 0;
                        int.TryParse(YJList_DZFP[i].fphm.ToString().Trim(), out fphmD);
                        DateTime kprqQ;
                        DateTime.TryParse(YJList_DZFP[i].kprq, out kprqQ);
                        Fpxx fpxxLocal = QueryInvoiceInfo(YJList_DZFP[i].fpdm, fphmD, YJList_DZFP[i].dzsyh, YJList_DZFP[i].kpsxh, kprqQ);
                        if (fpxxLocal == null)
                        {
                            // Unlike the other categories, a missing local record here is saved
                            // and flagged with entry 41014 but not written to the file log.
                            SaveInvoiceRecord(fphmD, YJList_DZFP[i].fpdm, YJList_DZFP[i].fplx);
                            UpdateInvoiceStatus(fphmD, YJList_DZFP[i].fpdm, YJList_DZFP[i].fplx, StringTable.GetString(41014));
                        }
                        else
                        {
                            if (fpxxLocal != null)
                            {
                                // Same bsq rule as SHFP: the local value replaces the repository
                                // value before logging.
                                if (fpxxLocal.bsq != YJList_DZFP[i].bsq)
                                {
                                    YJList_DZFP[i].bsq = fpxxLocal.bsq;
                                    FileLogger.LogMessage(fphmD + StringTable.GetString(41070) + fpxxLocal.bsq + StringTable.GetString(41096) + YJList_DZFP[i].bsq);
                                }
                                if (YJList_DZFP[i].sign != fpxxLocal.sign)
                                {
                                    // Same header comparison as ZYFP: gfsh, amount and tax as
                                    // doubles, and kprq through EncodingRoundTripMatches.
                                    if (YJList_DZFP[i].gfsh == fpxxLocal.gfsh && ToolUtil.ObjectToDouble(YJList_DZFP[i].je) == ToolUtil.ObjectToDouble(fpxxLocal.je) && ToolUtil.ObjectToDouble(YJList_DZFP[i].se) == ToolUtil.ObjectToDouble(fpxxLocal.se) && EncodingRoundTripMatches(YJList_DZFP[i].kprq, fpxxLocal.kprq))
                                    {
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_DZFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41562));
                                        string diffLog = StringTable.GetString(41156) + YJList_DZFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41580);
                                        ProLog.Error(StringTable.GetString(41620) + Convert.ToBase64String(Encoding.UTF8.GetBytes(diffLog)));
                                    }
                                    else
                                    {
                                        YJList_DZFP[i].sign = fpxxLocal.sign;
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_DZFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41638) + fpxxLocal.je + StringTable.GetString(20354) + fpxxLocal.se + StringTable.GetString(20354) + fpxxLocal.kprq);
                                        string amountLog = StringTable.GetString(41156) + YJList_DZFP[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41876) + fpxxLocal.je + StringTable.GetString(41712) + fpxxLocal.se + StringTable.GetString(41730) + fpxxLocal.kprq + StringTable.GetString(41752) + YJList_DZFP[i].je + StringTable.GetString(41770) + YJList_DZFP[i].se + StringTable.GetString(41788) + YJList_DZFP[i].kprq;
                                        ProLog.Error(StringTable.GetString(41810) + Convert.ToBase64String(Encoding.UTF8.GetBytes(amountLog)));
                                    }
                                }
                                else
                                {
                                    YJList_DZFP[i].sign = fpxxLocal.sign;
                                }
                            }
                            YJList_DZFP_BBC.Add(YJList_DZFP[i]);
                            // The same UploadBatchSize batching applies; a trailing partial
                            // batch is flushed after the loop.
                            if ((i != 0 && (i + 1) % RuntimeSettings.UploadBatchSize == 0) || i >= YJList_DZFP.Count - 1)
                            {
                                // Each closed batch becomes one document tagged FPLX.Jdcfp. The
                                // buffer is cleared at once, so the post-loop flush sees only
                                // records added after the last close.
                                fdzs.Add(BuildDeclarationXml(YJList_DZFP_BBC, FPLX.Jdcfp));
                                YJList_DZFP_BBC.Clear();
                            }
                        }
                    }
                    if (YJList_DZFP_BBC.Count > 0)
                    {
                        fdzs.Add(BuildDeclarationXml(YJList_DZFP_BBC, FPLX.Jdcfp));
                        YJList_DZFP_BBC.Clear();
                    }
                }
                // SHFP_NEW uses the DZFP-style check (bsq sync, sign, header fields) with no flag
                // or detail comparison. Batches go through BuildDetailXml with FPLX.Jszp into
                // blfzs.
                if (YJList_SHFP_NEW != null && YJList_SHFP_NEW.Count > 0)
                {
                    for (int i = 0; i < YJList_SHFP_NEW.Count; i++)
                    {
                        int fphmD = 0;
                        int.TryParse(YJList_SHFP_NEW[i].fphm.ToString().Trim(), out fphmD);
                        DateTime kprqQ;
                        DateTime.TryParse(YJList_SHFP_NEW[i].kprq, out kprqQ);
                        Fpxx fpxxLocal = QueryInvoiceInfo(YJList_SHFP_NEW[i].fpdm, fphmD, YJList_SHFP_NEW[i].dzsyh, YJList_SHFP_NEW[i].kpsxh, kprqQ);
                        if (fpxxLocal == null)
                        {
                            SaveInvoiceRecord(fphmD, YJList_SHFP_NEW[i].fpdm, YJList_SHFP_NEW[i].fplx);
                            // New-style categories without a local record get status text entry
                            // 41908, not the 41014 used by SHFP, ZYFP, DZFP and JSFP_NEW.
                            UpdateInvoiceStatus(fphmD, YJList_SHFP_NEW[i].fpdm, YJList_SHFP_NEW[i].fplx, StringTable.GetString(41908));
                            FileLogger.LogMessage(StringTable.GetString(41044) + fphmD + StringTable.GetString(20354) + YJList_SHFP_NEW[i].fpdm + StringTable.GetString(20354) + YJList_SHFP_NEW[i].fplx);
                        }
                        else
                        {
                            if (fpxxLocal != null)
                            {
                                if (fpxxLocal.bsq != YJList_SHFP_NEW[i].bsq)
                                {
                                    YJList_SHFP_NEW[i].bsq = fpxxLocal.bsq;
                                    FileLogger.LogMessage(fphmD + StringTable.GetString(41070) + fpxxLocal.bsq + StringTable.GetString(41096) + YJList_SHFP_NEW[i].bsq);
                                }
                                if (YJList_SHFP_NEW[i].sign != fpxxLocal.sign)
                                {
                                    // A sign difference with equal gfsh, amount, tax and date
                                    // keeps the repository sign. Otherwise the local sign is taken
                                    // and both sides are logged.
                                    if (YJList_SHFP_NEW[i].gfsh == fpxxLocal.gfsh && ToolUtil.ObjectToDouble(YJList_SHFP_NEW[i].je) == ToolUtil.ObjectToDouble(fpxxLocal.je) && ToolUtil.ObjectToDouble(YJList_SHFP_NEW[i].se) == ToolUtil.ObjectToDouble(fpxxLocal.se) && EncodingRoundTripMatches(YJList_SHFP_NEW[i].kprq, fpxxLocal.kprq))
                                    {
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_SHFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41562));
                                        string diffLog = StringTable.GetString(41156) + YJList_SHFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41580);
                                        ProLog.Error(StringTable.GetString(41620) + Convert.ToBase64String(Encoding.UTF8.GetBytes(diffLog)));
                                    }
                                    else
                                    {
                                        YJList_SHFP_NEW[i].sign = fpxxLocal.sign;
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_SHFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41638) + fpxxLocal.je + StringTable.GetString(20354) + fpxxLocal.se + StringTable.GetString(20354) + fpxxLocal.kprq);
                                        string amountLog = StringTable.GetString(41156) + YJList_SHFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41876) + fpxxLocal.je + StringTable.GetString(41712) + fpxxLocal.se + StringTable.GetString(41730) + fpxxLocal.kprq + StringTable.GetString(41752) + YJList_SHFP_NEW[i].je + StringTable.GetString(41770) + YJList_SHFP_NEW[i].se + StringTable.GetString(41788) + YJList_SHFP_NEW[i].kprq;
                                        ProLog.Error(StringTable.GetString(41810) + Convert.ToBase64String(Encoding.UTF8.GetBytes(amountLog)));
                                    }
                                }
                                else
                                {
                                    YJList_SHFP_NEW[i].sign = fpxxLocal.sign;
                                }
                            }
                            YJList_SHFP_NEW_BBC.Add(YJList_SHFP_NEW[i]);
                            // Batches here are cut by UploadBatchSize and built as detail
                            // XML tagged Jszp.
                            if ((i != 0 && (i + 1) % RuntimeSettings.UploadBatchSize == 0) || i >= YJList_SHFP_NEW.Count - 1)
                            {
                                // The same UploadBatchSize rule as ZYFP and DZFP applies,
                                // including the effect of the i != 0 guard and of skipped invoices
                                // on batch sizes.
                                blfzs.Add(BuildDetailXml(YJList_SHFP_NEW_BBC, FPLX.Jszp));
                                YJList_SHFP_NEW_BBC.Clear();
                            }
                        }
                    }
                    if (YJList_SHFP_NEW_BBC.Count > 0)
                    {
                        blfzs.Add(BuildDetailXml(YJList_SHFP_NEW_BBC, FPLX.Jszp));
                        YJList_SHFP_NEW_BBC.Clear();
                    }
                }
                // JSFP_NEW repeats the full SHFP comparison: bsq, padded flags at positions 2, 5
                // and 10, header fields, and detail lines when position 10 is '1' or '2'. It has
                // no Qdxx split, so every reconciled invoice goes into the shared batch.
                if (YJList_JSFP_NEW != null && YJList_JSFP_NEW.Count > 0)
                {
                    for (int i = 0; i < YJList_JSFP_NEW.Count; i++)
                    {
                        int fphmD = 0;
                        int.TryParse(YJList_JSFP_NEW[i].fphm.ToString().Trim(), out fphmD);
                        DateTime kprqQ;
                        DateTime.TryParse(YJList_JSFP_NEW[i].kprq, out kprqQ);
                        Fpxx fpxxLocal = QueryInvoiceInfo(YJList_JSFP_NEW[i].fpdm, fphmD, YJList_JSFP_NEW[i].dzsyh, YJList_JSFP_NEW[i].kpsxh, kprqQ);
                        if (fpxxLocal == null)
                        {
                            // Missing local records here are saved with the 41014 status text,
                            // like SHFP, even though this is a new-style category.
                            SaveInvoiceRecord(fphmD, YJList_JSFP_NEW[i].fpdm, YJList_JSFP_NEW[i].fplx);
                            UpdateInvoiceStatus(fphmD, YJList_JSFP_NEW[i].fpdm, YJList_JSFP_NEW[i].fplx, StringTable.GetString(41014));
                            FileLogger.LogMessage(StringTable.GetString(41044) + fphmD + StringTable.GetString(20354) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(20354) + YJList_JSFP_NEW[i].fplx);
                        }
                        else
                        {
                            if (fpxxLocal != null)
                            {
                                if (fpxxLocal.bsq != YJList_JSFP_NEW[i].bsq)
                                {
                                    YJList_JSFP_NEW[i].bsq = fpxxLocal.bsq;
                                    FileLogger.LogMessage(fphmD + StringTable.GetString(41070) + fpxxLocal.bsq + StringTable.GetString(41096) + YJList_JSFP_NEW[i].bsq);
                                }
                                // The padding is kept on the uploaded record as in SHFP, and a
                                // null yysbz on either record throws and ends the run.
                                YJList_JSFP_NEW[i].yysbz = YJList_JSFP_NEW[i].yysbz.PadRight(20, '0');
                                fpxxLocal.yysbz = fpxxLocal.yysbz.PadRight(20, '0');
                                if (YJList_JSFP_NEW[i].sign != fpxxLocal.sign)
                                {
                                    if (YJList_JSFP_NEW[i].yysbz[2] == fpxxLocal.yysbz[2] && YJList_JSFP_NEW[i].yysbz[10] == fpxxLocal.yysbz[10] && YJList_JSFP_NEW[i].yysbz[5] == fpxxLocal.yysbz[5])
                                    {
                                        if (YJList_JSFP_NEW[i].gfsh == fpxxLocal.gfsh && ToolUtil.ObjectToDouble(YJList_JSFP_NEW[i].je) == ToolUtil.ObjectToDouble(fpxxLocal.je) && ToolUtil.ObjectToDouble(YJList_JSFP_NEW[i].se) == ToolUtil.ObjectToDouble(fpxxLocal.se) && EncodingRoundTripMatches(YJList_JSFP_NEW[i].kprq, fpxxLocal.kprq))
                                        {
                                            // After padding, only character 10 decides whether the
                                            // detail lines are compared.
                                            if ((YJList_JSFP_NEW[i].yysbz.Length > 10 && (YJList_JSFP_NEW[i].yysbz[10] == '1' || YJList_JSFP_NEW[i].yysbz[10] == '2')) || (fpxxLocal.yysbz.Length > 10 && (fpxxLocal.yysbz[10] == '1' || fpxxLocal.yysbz[10] == '2')))
                                            {
                                                if (YJList_JSFP_NEW[i].Mxxx != null && fpxxLocal.Mxxx != null)
                                                {
                                                    if (YJList_JSFP_NEW[i].Mxxx.Count == fpxxLocal.Mxxx.Count)
                                                    {
                                                        for (int j = 0; j < fpxxLocal.Mxxx.Count; j++)
                                                        {
                                                            // Lines are matched by index on JE as a double and
                                                            // on SPMC and SPBM through EncodingRoundTripMatches.
                                                            // Every line is checked, even after a mismatch.
                                                            if (ToolUtil.ObjectToDouble(YJList_JSFP_NEW[i].Mxxx[j][SPXX.JE]) == ToolUtil.ObjectToDouble(fpxxLocal.Mxxx[j][SPXX.JE]) && EncodingRoundTripMatches(YJList_JSFP_NEW[i].Mxxx[j][SPXX.SPMC], fpxxLocal.Mxxx[j][SPXX.SPMC]) && EncodingRoundTripMatches(YJList_JSFP_NEW[i].Mxxx[j][SPXX.SPBM], fpxxLocal.Mxxx[j][SPXX.SPBM]))
                                                            {
                                                                FileLogger.LogMessage(StringTable.GetString(41108));
                                                            }
                                                            else
                                                            {
                                                                YJList_JSFP_NEW[i].sign = fpxxLocal.sign;
                                                                FileLogger.LogMessage(StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41936));
                                                                // This detail message uses prefix entry 42008 in
                                                                // place of the 41262 used by SHFP. Its field order
                                                                // is the same, local line first.
                                                                string detailLog = StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(42008) + fpxxLocal.Mxxx[j][SPXX.JE] + StringTable.GetString(41354) + fpxxLocal.Mxxx[j][SPXX.SPMC] + StringTable.GetString(41366) + fpxxLocal.Mxxx[j][SPXX.SPBM] + StringTable.GetString(41382) + YJList_JSFP_NEW[i].Mxxx[j][SPXX.JE] + StringTable.GetString(41354) + YJList_JSFP_NEW[i].Mxxx[j][SPXX.SPMC] + StringTable.GetString(41366) + YJList_JSFP_NEW[i].Mxxx[j][SPXX.SPBM];
                                                                ProLog.Error(StringTable.GetString(41402) + Convert.ToBase64String(Encoding.UTF8.GetBytes(detailLog)));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        YJList_JSFP_NEW[i].sign = fpxxLocal.sign;
                                                        // In this category the count mismatch writes a plain
                                                        // file log with entry 42104 and a separate ProLog
                                                        // text with entry 42158, and both end with the local
                                                        // line count.
                                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(42104) + fpxxLocal.Mxxx.Count);
                                                        string countLog = StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(42158) + fpxxLocal.Mxxx.Count;
                                                        ProLog.Error(StringTable.GetString(41478) + Convert.ToBase64String(Encoding.UTF8.GetBytes(countLog)));
                                                    }
                                                }
                                                else
                                                {
                                                    // Either detail list being null makes the local sign
                                                    // win, logged with entry 42220.
                                                    YJList_JSFP_NEW[i].sign = fpxxLocal.sign;
                                                    FileLogger.LogMessage(StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(42220));
                                                }
                                            }
                                            // As in SHFP, this follows any matched header, so
                                            // after a detail mismatch both the mismatch message
                                            // and this one are written.
                                            FileLogger.LogMessage(StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41562));
                                            string diffLog = StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41580);
                                            ProLog.Error(StringTable.GetString(41620) + Convert.ToBase64String(Encoding.UTF8.GetBytes(diffLog)));
                                        }
                                        else
                                        {
                                            // A header difference takes the local sign and logs
                                            // the local values, with the full two-sided comparison
                                            // going to ProLog in Base64.
                                            YJList_JSFP_NEW[i].sign = fpxxLocal.sign;
                                            FileLogger.LogMessage(StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41638) + fpxxLocal.je + StringTable.GetString(20354) + fpxxLocal.se + StringTable.GetString(20354) + fpxxLocal.kprq);
                                            string amountLog = StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41876) + fpxxLocal.je + StringTable.GetString(41712) + fpxxLocal.se + StringTable.GetString(41730) + fpxxLocal.kprq + StringTable.GetString(41752) + YJList_JSFP_NEW[i].je + StringTable.GetString(41770) + YJList_JSFP_NEW[i].se + StringTable.GetString(41788) + YJList_JSFP_NEW[i].kprq;
                                            ProLog.Error(StringTable.GetString(41810) + Convert.ToBase64String(Encoding.UTF8.GetBytes(amountLog)));
                                        }
                                    }
                                    else
                                    {
                                        // A flag difference at position 2, 5 or 10 takes the local
                                        // sign and logs both padded flag strings.
                                        YJList_JSFP_NEW[i].sign = fpxxLocal.sign;
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41828));
                                        string flagLog = StringTable.GetString(41156) + YJList_JSFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41828) + fpxxLocal.yysbz + StringTable.GetString(41850) + YJList_JSFP_NEW[i].yysbz;
                                        ProLog.Error(StringTable.GetString(41858) + Convert.ToBase64String(Encoding.UTF8.GetBytes(flagLog)));
                                    }
                                }
                                else
                                {
                                    YJList_JSFP_NEW[i].sign = fpxxLocal.sign;
                                }
                            }
                            // Every reconciled record is buffered. Skipped invoices still advance
                            // i, so batches can be shorter than SecondUploadBatchSize.
                            YJList_JSFP_NEW_BBC.Add(YJList_JSFP_NEW[i]);
                            // This category is cut by SecondUploadBatchSize rather than
                            // UploadBatchSize. For example, with a limit of 20 and 45
                            // invoices, batches close at i = 19, 39 and 44.
                            if ((i != 0 && (i + 1) % RuntimeSettings.SecondUploadBatchSize == 0) || i >= YJList_JSFP_NEW.Count - 1)
                            {
                                // Closed batches are built by BuildInvoiceXml, the same builder
                                // SHFP uses, but they go into blfs.
                                blfs.Add(BuildInvoiceXml(YJList_JSFP_NEW_BBC));
                                YJList_JSFP_NEW_BBC.Clear();
                            }
                        }
                    }
                    // This picks up a trailing partial batch left when the last invoices had no
                    // local record.
                    if (YJList_JSFP_NEW_BBC.Count > 0)
                    {
                        blfs.Add(BuildInvoiceXml(YJList_JSFP_NEW_BBC));
                        YJList_JSFP_NEW_BBC.Clear();
                    }
                }
                // DZFP_NEW runs the full flag and detail comparison like SHFP and JSFP_NEW, uses
                // status entry 41908 for missing records, and batches by SecondUploadBatchSize
                // into hmfs through BuildSummaryXml.
                if (YJList_DZFP_NEW != null && YJList_DZFP_NEW.Count > 0)
                {
                    for (int i = 0; i < YJList_DZFP_NEW.Count; i++)
                    {
                        int fphmD = 0;
                        int.TryParse(YJList_DZFP_NEW[i].fphm.ToString().Trim(), out fphmD);
                        DateTime kprqQ;
                        DateTime.TryParse(YJList_DZFP_NEW[i].kprq, out kprqQ);
                        Fpxx fpxxLocal = QueryInvoiceInfo(YJList_DZFP_NEW[i].fpdm, fphmD, YJList_DZFP_NEW[i].dzsyh, YJList_DZFP_NEW[i].kpsxh, kprqQ);
                        if (fpxxLocal == null)
                        {
                            SaveInvoiceRecord(fphmD, YJList_DZFP_NEW[i].fpdm, YJList_DZFP_NEW[i].fplx);
                            // The status text differs from JSFP_NEW, which uses 41014, although
                            // the comparison logic below is the same.
                            UpdateInvoiceStatus(fphmD, YJList_DZFP_NEW[i].fpdm, YJList_DZFP_NEW[i].fplx, StringTable.GetString(41908));
                            FileLogger.LogMessage(StringTable.GetString(41044) + fphmD + StringTable.GetString(20354) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(20354) + YJList_DZFP_NEW[i].fplx);
                        }
                        else
                        {
                            if (fpxxLocal != null)
                            {
                                if (fpxxLocal.bsq != YJList_DZFP_NEW[i].bsq)
                                {
                                    YJList_DZFP_NEW[i].bsq = fpxxLocal.bsq;
                                    FileLogger.LogMessage(fphmD + StringTable.GetString(41070) + fpxxLocal.bsq + StringTable.GetString(41096) + YJList_DZFP_NEW[i].bsq);
                                }
                                // Both flag strings are padded to at least 20 characters before
                                // comparing, and the padded repository value is what
                                // BuildSummaryXml later receives.
                                YJList_DZFP_NEW[i].yysbz = YJList_DZFP_NEW[i].yysbz.PadRight(20, '0');
                                fpxxLocal.yysbz = fpxxLocal.yysbz.PadRight(20, '0');
                                if (YJList_DZFP_NEW[i].sign != fpxxLocal.sign)
                                {
                                    if (YJList_DZFP_NEW[i].yysbz[2] == fpxxLocal.yysbz[2] && YJList_DZFP_NEW[i].yysbz[10] == fpxxLocal.yysbz[10] && YJList_DZFP_NEW[i].yysbz[5] == fpxxLocal.yysbz[5])
                                    {
                                        if (YJList_DZFP_NEW[i].gfsh == fpxxLocal.gfsh && ToolUtil.ObjectToDouble(YJList_DZFP_NEW[i].je) == ToolUtil.ObjectToDouble(fpxxLocal.je) && ToolUtil.ObjectToDouble(YJList_DZFP_NEW[i].se) == ToolUtil.ObjectToDouble(fpxxLocal.se) && EncodingRoundTripMatches(YJList_DZFP_NEW[i].kprq, fpxxLocal.kprq))
                                        {
                                            if ((YJList_DZFP_NEW[i].yysbz.Length > 10 && (YJList_DZFP_NEW[i].yysbz[10] == '1' || YJList_DZFP_NEW[i].yysbz[10] == '2')) || (fpxxLocal.yysbz.Length > 10 && (fpxxLocal.yysbz[10] == '1' || fpxxLocal.yysbz[10] == '2')))
                                            {
                                                if (YJList_DZFP_NEW[i].Mxxx != null && fpxxLocal.Mxxx != null)
                                                {
                                                    if (YJList_DZFP_NEW[i].Mxxx.Count == fpxxLocal.Mxxx.Count)
                                                    {
                                                        for (int j = 0; j < fpxxLocal.Mxxx.Count; j++)
                                                        {
                                                            // Detail lines must agree by index on JE, SPMC and
                                                            // SPBM. Each mismatching line overwrites the sign
                                                            // again with the same local value and logs its own
                                                            // detail entry.
                                                            if (ToolUtil.ObjectToDouble(YJList_DZFP_NEW[i].Mxxx[j][SPXX.JE]) == ToolUtil.ObjectToDouble(fpxxLocal.Mxxx[j][SPXX.JE]) && EncodingRoundTripMatches(YJList_DZFP_NEW[i].Mxxx[j][SPXX.SPMC], fpxxLocal.Mxxx[j][SPXX.SPMC]) && EncodingRoundTripMatches(YJList_DZFP_NEW[i].Mxxx[j][SPXX.SPBM], fpxxLocal.Mxxx[j][SPXX.SPBM]))
                                                            {
                                                                FileLogger.LogMessage(StringTable.GetString(41108));
                                                            }
                                                            else
                                                            {
                                                                YJList_DZFP_NEW[i].sign = fpxxLocal.sign;
                                                                FileLogger.LogMessage(StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41936));
                                                                // Same field order as the other detail messages
                                                                // (local line, then repository line), with prefix
                                                                // entry 42282.
                                                                string detailLog = StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(42282) + fpxxLocal.Mxxx[j][SPXX.JE] + StringTable.GetString(41354) + fpxxLocal.Mxxx[j][SPXX.SPMC] + StringTable.GetString(41366) + fpxxLocal.Mxxx[j][SPXX.SPBM] + StringTable.GetString(41382) + YJList_DZFP_NEW[i].Mxxx[j][SPXX.JE] + StringTable.GetString(41354) + YJList_DZFP_NEW[i].Mxxx[j][SPXX.SPMC] + StringTable.GetString(41366) + YJList_DZFP_NEW[i].Mxxx[j][SPXX.SPBM];
                                                                ProLog.Error(StringTable.GetString(41402) + Convert.ToBase64String(Encoding.UTF8.GetBytes(detailLog)));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Count mismatch: the local sign is taken and the
                                                        // local line count is logged, with ProLog text entry
                                                        // 42374.
                                                        YJList_DZFP_NEW[i].sign = fpxxLocal.sign;
                                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(42104) + fpxxLocal.Mxxx.Count);
                                                        string countLog = StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(42374) + fpxxLocal.Mxxx.Count;
                                                        ProLog.Error(StringTable.GetString(41478) + Convert.ToBase64String(Encoding.UTF8.GetBytes(countLog)));
                                                    }
                                                }
                                                else
                                                {
                                                    YJList_DZFP_NEW[i].sign = fpxxLocal.sign;
                                                    FileLogger.LogMessage(StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(42220));
                                                }
                                            }
                                            // Written whenever the header fields matched, whether
                                            // or not the detail check ran or found a difference.
                                            FileLogger.LogMessage(StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41562));
                                            string diffLog = StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41580);
                                            ProLog.Error(StringTable.GetString(41620) + Convert.ToBase64String(Encoding.UTF8.GetBytes(diffLog)));
                                        }
                                        else
                                        {
                                            // A header difference takes the local sign. The file
                                            // log shows only the local amount, tax and date.
                                            YJList_DZFP_NEW[i].sign = fpxxLocal.sign;
                                            FileLogger.LogMessage(StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41638) + fpxxLocal.je + StringTable.GetString(20354) + fpxxLocal.se + StringTable.GetString(20354) + fpxxLocal.kprq);
                                            string amountLog = StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41876) + fpxxLocal.je + StringTable.GetString(41712) + fpxxLocal.se + StringTable.GetString(41730) + fpxxLocal.kprq + StringTable.GetString(41752) + YJList_DZFP_NEW[i].je + StringTable.GetString(41770) + YJList_DZFP_NEW[i].se + StringTable.GetString(41788) + YJList_DZFP_NEW[i].kprq;
                                            ProLog.Error(StringTable.GetString(41810) + Convert.ToBase64String(Encoding.UTF8.GetBytes(amountLog)));
                                        }
                                    }
                                    else
                                    {
                                        // A flag difference takes the local sign and logs both
                                        // padded flag strings.
                                        YJList_DZFP_NEW[i].sign = fpxxLocal.sign;
                                        FileLogger.LogMessage(StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41828));
                                        string flagLog = StringTable.GetString(41156) + YJList_DZFP_NEW[i].fpdm + StringTable.GetString(41170) + fphmD + StringTable.GetString(41828) + fpxxLocal.yysbz + StringTable.GetString(41850) + YJList_DZFP_NEW[i].yysbz;
                                        ProLog.Error(StringTable.GetString(41858) + Convert.ToBase64String(Encoding.UTF8.GetBytes(flagLog)));
                                    }
                                }
                                else
                                {
                                    YJList_DZFP_NEW[i].sign = fpxxLocal.sign;
                                }
                            }
                            YJList_DZFP_NEW_BBC.Add(YJList_DZFP_NEW[i]);
                            // Batches here also close every SecondUploadBatchSize invoices, and each goes
                            // through BuildSummaryXml into hmfs.
                            if ((i != 0 && (i + 1) % RuntimeSettings.SecondUploadBatchSize == 0) || i >= YJList_DZFP_NEW.Count - 1)
                            {
                                // With SecondUploadBatchSize 20 and 45 invoices, all with local
                                // records, BuildSummaryXml is called for batches of 20, 20 and 5,
                                // closing at i = 19, 39 and 44.
                                hmfs.Add(BuildSummaryXml(YJList_DZFP_NEW_BBC));
                                YJList_DZFP_NEW_BBC.Clear();
                            }
                        }
                    }
                    // This catches a final partial batch left when the last invoice had no local
                    // record.
                    if (YJList_DZFP_NEW_BBC.Count > 0)
                    {
                        hmfs.Add(BuildSummaryXml(YJList_DZFP_NEW_BBC));
                        YJList_DZFP_NEW_BBC.Clear();
                    }
                }
                // True means every category loop finished. A category that produced no documents,
                // because it was empty, null or had no local matches, still counts as success.
                return true;
            }
            catch (Exception ex)
            {
                // Every exception lands here and is logged with its full text, including a zero
                // batch size, a null fphm or yysbz, or a failure in a lookup or XML builder.
                // Documents already added to the output lists are not removed.
                FileLogger.LogSafe(StringTable.GetString(42432) + ex.ToString());
            }
            // Reached only after the catch: the run failed part way through.
            return false;
        }
    }
}
