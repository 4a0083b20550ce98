/*
 * Keeps a shared in-memory table of invoice status rows in step with invoices fetched from the tax
 * server and with replies from the tax control service. All reads and writes of
 * InvoiceStatusStore.DataStore.InvoiceTable lock on that table, and rows are found by the invoice
 * number (SJH) and code (FPDM) columns, with FPLX also matched on update and delete.
 * SaveInvoiceRecord is the single writer: the server-download, invoice-list and upload-result
 * paths each fetch a record with FindInvoiceRecord, change some fields and pass it back. The three
 * XML import methods report their outcome both as a bool and by setting ServerAddress and
 * ProxyAddress in TaxDeviceConfig.RuntimeSettings. EnsureColumns adds every column the writer and
 * reader use and should run before them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using InvoiceXml;
using log4net;
using Alritec.FTaxBase;
using Alritec.Fwkp.BusinessObject;
using Alritec.Framework.MainForm.UpDown;
using InvoiceStatusRecords;
using TaxCardAccess;
using InvoiceStatusActions;

using Fpxx = Alritec.Fwkp.BusinessObject.InvoiceRecord;
using FPLX = Alritec.Fwkp.BusinessObject.InvoiceType2;
using InvoiceRecord = InvoiceStatusRecords.InvoiceRecord;
namespace TaxInvoiceSync
{
    /// <summary>
    /// Holds no invoice data itself: all status rows live in the shared InvoiceStatusStore table,
    /// so separate instances see and change the same rows.
    /// </summary>
    internal class InvoiceManager
    {
        #region Private Variable

        /// <summary>
        /// Repository used by SplitInvoicesByType for the stored upload time and the stored string
        /// that decides the void flag; other methods create their own TaxCardRepository.
        /// </summary>
        private TaxCardRepository taxCardRepository;

        #endregion

        /// <summary>
        /// Only the repository is created here; the status table columns are added by
        /// EnsureColumns, not by the constructor.
        /// </summary>
        public InvoiceManager()
        {
            taxCardRepository = new TaxCardRepository();
        }

        /// <summary>
        /// Adding only when the name is absent makes repeated calls harmless: a second
        /// EnsureColumns run leaves the table unchanged instead of throwing DuplicateNameException.
        /// </summary>
        private static void AddColumnIfMissing(string columnName, Type columnType)
        {
            if (!InvoiceStatusStore.DataStore.InvoiceTable.Columns.Contains(columnName))
            {
                InvoiceStatusStore.DataStore.InvoiceTable.Columns.Add(columnName, columnType);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside the '...' literal of a DataTable
        /// filter expression, for example O'Neil becomes O''Neil. Null comes back as null, which
        /// string concatenation turns into an empty literal, so the filter then reads SJH = ''.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns true once all fifteen columns exist. If one Add throws, the error is logged and
        /// false is returned, but the columns added before it stay in the table.
        /// </summary>
        public bool EnsureColumns()
        {
            bool bReult = false;
            try
            {
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetSJtest(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetfpdmDJ(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetSvrFPSLH(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetSvrFPSQHRecieveTime(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetSvrFPStatus(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetNsrsbh(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetFpUploadTime(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetFpKpjh(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetFpsbbh(), typeof(string));
                // These four flag columns are typed bool, unlike the string columns above, so
                // FindInvoiceRecord can read them back with Convert.ToBoolean.
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetIsFpUpFailedFalg(), typeof(bool));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetIsFpDownFailedFlag(), typeof(bool));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetFplxDataTable(), typeof(string));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetIsSpzdataTableFlag(), typeof(bool));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetIsFpzfFlag(), typeof(bool));
                AddColumnIfMissing(TaxInvoiceSync.ExtendMethod.GetFpdzsyh(), typeof(string));

                bReult = true;
            }
            catch (Exception ex)
            {
                // The exception text goes to the file log; callers see only the false result.
                App.Logging.FileLogger.LogSafe("初始化Data时异常" + ex.ToString());
                bReult = false;
            }
            return bReult;
        }

        /// <summary>
        /// Inserts, updates or deletes one status row under the table lock and returns true only
        /// when a row was actually added, changed or removed. A null record returns false before
        /// anything is logged or locked.
        /// </summary>
        public bool SaveInvoiceRecord(InvoiceRecord sInfo, RecordAction m)
        {
            if (sInfo == null)
            {
                return false;
            }
            App.Logging.FileLogger.LogMessage("更新发票数据状态管理中交易类型:FPDM:" + sInfo.FPDM + "===FPHM:" + sInfo.FPNO + "===TerminalCode:" + sInfo.Fplx + "===selectType:" + m);
            try
            {
                // Every branch below reads and writes the shared table, so the lock covers the
                // lookup and the change together: no other thread can add the same row between the
                // existence check and the insert.
                lock (InvoiceStatusStore.DataStore.InvoiceTable)
                {
                    if (m == RecordAction.Insert)
                    {
                        App.Logging.FileLogger.LogMessage(" 发票数据状态管理中交易类型:Insert===FPHM:" + sInfo.FPNO + "===FPHM:" + sInfo.FPSLH + "===FPZT:" + sInfo.FPStatus + "===SFZF:" + sInfo.ZFBZ + "===SPZ:" + sInfo.GetSpzFlag());

                        // The duplicate check matches on number and code only, not on type. If a
                        // row exists, the insert becomes an update, which also matches FPLX, so a
                        // row stored under a different type is left alone and false comes back.
                        InvoiceRecord existing = FindInvoiceRecord(InvoiceStatusStore.DataStore.InvoiceTable, sInfo.FPNO, sInfo.FPDM);
                        if (existing != null)
                        {
                            // The recursive call enters the same lock again; Monitor locks are
                            // re-entrant on the owning thread, so this does not deadlock.
                            return SaveInvoiceRecord(sInfo, RecordAction.Update);
                        }
                        else
                        {
                            // All fifteen columns are filled from sInfo, so a row written here can
                            // be read back by FindInvoiceRecord, whose Convert.ToBoolean calls
                            // throw on DBNull flag cells.
                            DataRow row = InvoiceStatusStore.DataStore.InvoiceTable.NewRow();
                            row[TaxInvoiceSync.ExtendMethod.GetSJtest()] = sInfo.FPNO;
                            row[TaxInvoiceSync.ExtendMethod.GetfpdmDJ()] = sInfo.FPDM;
                            row[TaxInvoiceSync.ExtendMethod.GetSvrFPSLH()] = sInfo.FPSLH;
                            row[TaxInvoiceSync.ExtendMethod.GetSvrFPStatus()] = sInfo.FPStatus;
                            row[TaxInvoiceSync.ExtendMethod.GetSvrFPSQHRecieveTime()] = sInfo.FPSQHRecieveTime;
                            row[TaxInvoiceSync.ExtendMethod.GetFplxDataTable()] = sInfo.Fplx;
                            row[TaxInvoiceSync.ExtendMethod.GetFpUploadTime()] = sInfo.FpUploadTime;
                            row[TaxInvoiceSync.ExtendMethod.GetNsrsbh()] = sInfo.FpNSRSBH;
                            row[TaxInvoiceSync.ExtendMethod.GetFpsbbh()] = sInfo.FpSBBH;
                            row[TaxInvoiceSync.ExtendMethod.GetFpKpjh()] = sInfo.FpKPJH;
                            row[TaxInvoiceSync.ExtendMethod.GetIsFpUpFailedFalg()] = sInfo.IsFpUpFailed;
                            row[TaxInvoiceSync.ExtendMethod.GetIsFpDownFailedFlag()] = sInfo.ISFpDownFailed;
                            row[TaxInvoiceSync.ExtendMethod.GetIsSpzdataTableFlag()] = sInfo.GetSpzFlag();
                            row[TaxInvoiceSync.ExtendMethod.GetIsFpzfFlag()] = sInfo.ZFBZ;
                            
                            row[TaxInvoiceSync.ExtendMethod.GetFpdzsyh()] = sInfo.DZSYH;
                            InvoiceStatusStore.DataStore.InvoiceTable.Rows.Add(row);

                            // AcceptChanges marks the new row as Unchanged, so the table holds no
                            // pending row states between calls.
                            InvoiceStatusStore.DataStore.InvoiceTable.AcceptChanges();


                            App.Logging.FileLogger.LogMessage(" 发票数据状态管理中交易类型:Successd:Insert===FPHM:" + sInfo.FPNO + "===FPHM:" + sInfo.FPSLH + "===FPZT:" + sInfo.FPStatus + "===SFZF:" + sInfo.ZFBZ + "===SPZ:" + sInfo.GetSpzFlag());

                            return true;
                        }

                    }
                    else if (m == RecordAction.Update)
                    {
                        App.Logging.FileLogger.LogMessage(" 发票数据状态管理中交易类型:Update===FPHM:" + sInfo.FPNO + "===FPHM:" + sInfo.FPSLH + "===FPZT:" + sInfo.FPStatus + "===SFZF:" + sInfo.ZFBZ + "===SPZ:" + sInfo.GetSpzFlag());

                        // Only the first matching row is changed even if several share number,
                        // code and type. The filter names the SJH, FPDM and FPLX columns directly;
                        // a missing column makes Select throw, which the outer catch logs before
                        // returning false.
                        DataRow[] r = InvoiceStatusStore.DataStore.InvoiceTable.Select(@"SJH = '" + EscapeFilterValue(sInfo.FPNO) + @"' and FPDM = '" + EscapeFilterValue(sInfo.FPDM) + @"' and FPLX = '" + EscapeFilterValue(sInfo.Fplx) + @"'");
                        if (r != null && r.Length >= 1)
                        {
                            r[0][TaxInvoiceSync.ExtendMethod.GetSvrFPSLH()] = sInfo.FPSLH;
                            r[0][TaxInvoiceSync.ExtendMethod.GetfpdmDJ()] = sInfo.FPDM;
                            r[0][TaxInvoiceSync.ExtendMethod.GetSvrFPStatus()] = sInfo.FPStatus;
                            r[0][TaxInvoiceSync.ExtendMethod.GetSvrFPSQHRecieveTime()] = sInfo.FPSQHRecieveTime;
                            r[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()] = sInfo.Fplx;
                            r[0][TaxInvoiceSync.ExtendMethod.GetFpUploadTime()] = sInfo.FpUploadTime;
                            r[0][TaxInvoiceSync.ExtendMethod.GetNsrsbh()] = sInfo.FpNSRSBH;
                            r[0][TaxInvoiceSync.ExtendMethod.GetFpsbbh()] = sInfo.FpSBBH;
                            r[0][TaxInvoiceSync.ExtendMethod.GetFpKpjh()] = sInfo.FpKPJH;
                            r[0][TaxInvoiceSync.ExtendMethod.GetIsFpUpFailedFalg()] = sInfo.IsFpUpFailed;
                            r[0][TaxInvoiceSync.ExtendMethod.GetIsFpDownFailedFlag()] = sInfo.ISFpDownFailed;
                            r[0][TaxInvoiceSync.ExtendMethod.GetIsSpzdataTableFlag()] = sInfo.GetSpzFlag();
                            r[0][TaxInvoiceSync.ExtendMethod.GetIsFpzfFlag()] = sInfo.ZFBZ;
                            r[0][TaxInvoiceSync.ExtendMethod.GetFpdzsyh()] = sInfo.DZSYH;
                            // The number (SJH) column is not rewritten because it is part of the
                            // match and already equals sInfo.FPNO.
                            InvoiceStatusStore.DataStore.InvoiceTable.AcceptChanges();
                            App.Logging.FileLogger.LogMessage("发票数据状态管理中交易类型:Successd:Update===FPHM:" + sInfo.FPNO + "===FPHM:" + sInfo.FPSLH + "===FPZT:" + sInfo.FPStatus + "===SFZF:" + sInfo.ZFBZ + "===SPZ:" + sInfo.GetSpzFlag());
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (m == RecordAction.Delete)
                    {
                        App.Logging.FileLogger.LogMessage(" 发票数据状态管理中交易类型:Delete===FPHM:" + sInfo.FPNO + "===FPHM:" + sInfo.FPSLH + "===FPZT:" + sInfo.FPStatus + "===SFZF:" + sInfo.ZFBZ + "===SPZ:" + sInfo.GetSpzFlag());

                        // Delete uses the same three-column match as update, and likewise removes
                        // only the first matching row.
                        DataRow[] r = InvoiceStatusStore.DataStore.InvoiceTable.Select(@"SJH = '" + EscapeFilterValue(sInfo.FPNO) + @"' and FPDM = '" + EscapeFilterValue(sInfo.FPDM) + @"' and FPLX = '" + EscapeFilterValue(sInfo.Fplx) + @"'");
                        if (r != null && r.Length >= 1)
                        {
                            // Rows.Remove deletes the row outright rather than marking it Deleted,
                            // so the AcceptChanges that follows has no deletion left to commit.
                            InvoiceStatusStore.DataStore.InvoiceTable.Rows.Remove(r[0]);
                            InvoiceStatusStore.DataStore.InvoiceTable.AcceptChanges();
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                // Only reached when m is none of Insert, Update or Delete; every handled branch
                // returns inside the lock.
                App.Logging.FileLogger.LogMessage("发票数据状态管理中交易类型:Failed===FPDM:" + sInfo.FPDM + "===FPHM:" + sInfo.FPNO + "===Fplx:" + sInfo.Fplx);
            }
            catch (Exception ex)
            {
                App.Logging.FileLogger.LogSafe("更新发票数据状态管理异常" + ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Downloads invoices from the server for the given code, number, time range and type
        /// string, and sorts them into the six lists passed by ref by invoice type. Each list must
        /// be non-null because items are added to it directly. Rows whose bszt is "7" while the tax
        /// card is not ready are not sorted; they are written into the status table instead.
        /// Returns false when the server returns nothing or an exception occurs. Lists filled
        /// before an exception keep their items.
        /// </summary>
        public bool SplitInvoicesByType(ref List<Fpxx> PTFpInfo, ref List<Fpxx> ZPZSFpInfo, ref List<Fpxx> ZPZYFpInfo, ref List<Fpxx> ESCPZFpInfo, ref List<Fpxx> TYFPZSFpInfo, ref List<Fpxx> CZCPZFpInfo,string fpdm,UpdateTransMethod updateTransMethod,string sTime,string eTime,string fphm,string fplxString)
        {
            // The tax card instance supplies the machine number, tax code and control number only
            // for records built in the "7" branch.
            TaxCard c = TaxCard.CreateInstance(CTaxCardType.CT_Invoice);
            GetFpInfoDal gf = new GetFpInfoDal();
            // The batch size comes from RuntimeSettings.MaxBatchSize and is passed as a string.
            // Note that eTime is passed before sTime in this call.
            List<Fpxx> lstFpxxFromSever = gf.GetFpInfo(fpdm,
                TaxDeviceConfig.RuntimeSettings.MaxBatchSize.ToString(),
                updateTransMethod,
                eTime,
                sTime,
                fphm,
                fplxString);

            // A second repository instance is used only to read the stored FPSLH value, with a
            // missing value read as an empty string.
            TaxCardRepository C = new TaxCardRepository();
            if (lstFpxxFromSever != null && lstFpxxFromSever.Count >= 1)
            {
                // One record object is reused for every saved invoice. This works because each
                // pass sets all fifteen fields that SaveInvoiceRecord copies into the row before
                // the next pass overwrites them.
                InvoiceRecord v = new InvoiceRecord();
                try
                {
                    for (int i = 0; i < lstFpxxFromSever.Count; i++)
                    {
                        App.Logging.FileLogger.LogMessage("下载结果集返回发票种类" + lstFpxxFromSever[i].fplx);
                        // bszt is compared through its string form, so only a value whose ToString
                        // is exactly "7" takes this branch, and only while
                        // RuntimeSettings.IsCardReady is false.
                        if (lstFpxxFromSever[i].bszt.ToString() == "7" && !TaxDeviceConfig.RuntimeSettings.IsCardReady)
                        {
                            v.FpKPJH = c.Machine.ToString();
                            v.FPNO = lstFpxxFromSever[i].fphm;
                            v.FPDM = lstFpxxFromSever[i].fpdm;
                            v.FpNSRSBH = c.TaxCode;
                            v.FpSBBH = c.GetInvControlNum();
                            v.Fplx = lstFpxxFromSever[i].fplx.ToString();

                            // Both failure flags start cleared and the SPZ flag is set to true for
                            // every record written by this path.
                            v.ISFpDownFailed = false;
                            v.IsFpUpFailed = false;
                            v.SetSpzFlag(true);
                            // Upload time is the stored date and time for this number, code and
                            // type, turned into a string with the current culture's format.
                            v.FpUploadTime = taxCardRepository.GetStoredDateTime(v.FPNO, v.FPDM, v.Fplx).ToString();
                            v.FPSQHRecieveTime = DateTime.Now.ToString();
                            v.FPSLH = C.GetStoredStringOrEmpty(v.FPNO, v.FPDM, v.Fplx);
                            // A null stored string matches neither value below, so the server's
                            // flag is kept.
                            string spzFlag = taxCardRepository.GetStoredString(v.FPNO, v.FPDM, v.Fplx);
                            v.DZSYH = lstFpxxFromSever[i].dzsyh;
                            App.Logging.FileLogger.LogMessage("发票是否作废标志:FPDM:" + lstFpxxFromSever[i].fpdm + "===FPHM:" + lstFpxxFromSever[i].fphm + "===dzsyh:" + lstFpxxFromSever[i].dzsyh + "===spzFlag:" + spzFlag + "===SlFPHM:" + v.FPSLH);
                            // The stored string takes precedence over the server's void flag: "02"
                            // forces void, "01" forces not void, and any other value keeps zfbz
                            // from the server.
                            if ("02".Equals(spzFlag))
                            {
                                v.ZFBZ = true;
                            }
                            else if ("01".Equals(spzFlag))
                            {
                                v.ZFBZ = false;
                            }
                            else
                            {
                                v.ZFBZ = lstFpxxFromSever[i].zfbz;
                            }

                            // The server's status is used only when an FPSLH value is stored
                            // locally. With an empty FPSLH the status is fixed at "01", whatever
                            // bszt says.
                            if (v.FPSLH != null && v.FPSLH != "")
                            {
                                v.FPStatus = lstFpxxFromSever[i].bszt.ToString();
                            }
                            else
                            {
                                v.FPStatus = "01";
                            }
                            // The result of the save is ignored, so a failed insert does not stop
                            // the loop or change the return value.
                            SaveInvoiceRecord(v, RecordAction.Insert);
                        }
                        else
                        {
                            // Only six types are routed, one list each. Any other fplx value,
                            // PTFP_DZ included, is logged below and dropped.
                            if ((lstFpxxFromSever[i].fplx == FPLX.PTFP_ZY))
                            {
                                PTFpInfo.Add(lstFpxxFromSever[i]);
                            }
                            else if (lstFpxxFromSever[i].fplx == FPLX.ZYFP)
                            {
                                ZPZSFpInfo.Add(lstFpxxFromSever[i]);
                            }
                            else if (lstFpxxFromSever[i].fplx == FPLX.DZFP)
                            {
                                ZPZYFpInfo.Add(lstFpxxFromSever[i]);
                            }
                            else
                            {
                                // The nested else-if chain checks CPZFP, then TYFP, then JDC; the
                                // order does not matter because each test is an equality on a
                                // single value.
                                if (lstFpxxFromSever[i].fplx == FPLX.CPZFP)
                                {
                                    ESCPZFpInfo.Add(lstFpxxFromSever[i]);
                                }
                                else
                                {
                                    if (lstFpxxFromSever[i].fplx == FPLX.TYFP)
                                    {
                                        TYFPZSFpInfo.Add(lstFpxxFromSever[i]);
                                    }
                                    else
                                    {
                                        if (lstFpxxFromSever[i].fplx == FPLX.JDC)
                                        {
                                            CZCPZFpInfo.Add(lstFpxxFromSever[i]);
                                        }
                                    }
                                }
                            }
                        }
                        // This log line is written for every server row, whether it was saved,
                        // routed or dropped.
                        App.Logging.FileLogger.LogMessage("缺失的发票代码:" + lstFpxxFromSever[i].fpdm + "缺失的发票号码:" + lstFpxxFromSever[i].fphm + "缺失的发票种类" + lstFpxxFromSever[i].fplx + "缺失的发票状态" + lstFpxxFromSever[i].bszt);
                    }
                    // Returns true even when no row matched a routed type, as long as the server
                    // list was non-empty and nothing threw.
                    return true;
                }
                catch (Exception ex)
                {
                    App.Logging.FileLogger.LogSafe("回收发票数据异常" + ex.ToString());
                }
                finally
                {
                    // The finally block runs both after the return above and after a caught
                    // exception, so the server list is emptied on either path.
                    lstFpxxFromSever.Clear();
                    lstFpxxFromSever = null;
                }
                // Reached only after an exception was caught, so this message follows the detailed
                // one logged in the catch.
                App.Logging.FileLogger.LogMessage("回收发票数据异常");
                return false;
            }
            else
            {
                // A null or empty server result returns false without touching the six lists.
                return false;
            }
        }

        /// <summary>
        /// Builds an InvoiceRecord from the first row of dtbl whose SJH and FPDM equal sNo and
        /// sCode; the type is not part of the match. Returns null for a null or empty table or when
        /// no row matches. If reading the row throws, the message is logged and the partly filled
        /// record is still returned, not null.
        /// </summary>
        public InvoiceRecord FindInvoiceRecord(DataTable dtbl, string sNo, string sCode)
        {
            if ((dtbl != null) && (dtbl.Rows.Count >= 1))
            {
                InvoiceRecord result = new InvoiceRecord();
                try
                {
                    DataRow[] rows;
                    // The lock is always taken on the shared store's table, whatever dtbl is, and
                    // it is held only for the Select. The fields are read after the lock is
                    // released.
                    lock (InvoiceStatusStore.DataStore.InvoiceTable)
                    {
                        rows = dtbl.Select(@"SJH = '" + EscapeFilterValue(sNo) + @"' and FPDM = '" + EscapeFilterValue(sCode) + @"'");
                    }
                    if ((rows == null) || (rows.Length < 1))
                    {
                        return null;
                    }
                    result.FpKPJH = rows[0][TaxInvoiceSync.ExtendMethod.GetFpKpjh()].ToString();
                    result.FPNO = rows[0][TaxInvoiceSync.ExtendMethod.GetSJtest()].ToString();
                    result.FPDM = rows[0][TaxInvoiceSync.ExtendMethod.GetfpdmDJ()].ToString();
                    result.FpNSRSBH = rows[0][TaxInvoiceSync.ExtendMethod.GetNsrsbh()].ToString();
                    result.FpSBBH = rows[0][TaxInvoiceSync.ExtendMethod.GetFpsbbh()].ToString();
                    result.FPSLH = rows[0][TaxInvoiceSync.ExtendMethod.GetSvrFPSLH()].ToString();
                    result.FPSQHRecieveTime = rows[0][TaxInvoiceSync.ExtendMethod.GetSvrFPSQHRecieveTime()].ToString();
                    // Convert.ToBoolean throws on a DBNull cell, so a row without a value in this
                    // flag column ends in the catch below.
                    result.ZFBZ = Convert.ToBoolean(rows[0][TaxInvoiceSync.ExtendMethod.GetIsFpzfFlag()]);
                    App.Logging.FileLogger.LogMessage("hashtable传回的值为==fpdm=" + rows[0][TaxInvoiceSync.ExtendMethod.GetfpdmDJ()].ToString() + "====fphm=" + rows[0][TaxInvoiceSync.ExtendMethod.GetSJtest()].ToString() + "=======fplx=" + rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString());
                    int x = -1;
                    // A stored type that parses as a non-negative integer is turned into the FPLX
                    // member name, and Enum.GetName gives null when no member has that value.
                    // Stored letters go the other way, becoming the member's number as a string;
                    // for example "e" becomes ((int)FPLX.DZFP).ToString().
                    if (int.TryParse(rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString(), out x) && x > -1)
                    {
                        result.Fplx = Enum.GetName(typeof(FPLX), x);
                    }
                    else
                    {
                        // The letter codes mapped here are the same ones ImportInvoiceList writes
                        // for each type, so a letter read back here round-trips to the same letter
                        // there.
                        if (rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString() == "p")
                        {
                            result.Fplx = ((int)FPLX.PTFP_ZY).ToString();
                        }
                        else if (rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString() == "c")
                        {
                            result.Fplx = ((int)FPLX.PTFP_DZ).ToString();
                        }
                        else if (rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString() == "z")
                        {
                            result.Fplx = ((int)FPLX.ZYFP).ToString();
                        }
                        else if (rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString() == "e")
                        {
                            result.Fplx = ((int)FPLX.DZFP).ToString();
                        }
                        else if (rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString() == "y")
                        {
                            result.Fplx = ((int)FPLX.CPZFP).ToString();
                        }
                        else if (rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString() == "t")
                        {
                            result.Fplx = ((int)FPLX.TYFP).ToString();
                        }
                        else if (rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString() == "s")
                        {
                            result.Fplx = ((int)FPLX.JDC).ToString();
                        }
                        else
                        {
                            // A value that is neither a non-negative integer nor one of the seven
                            // letters is passed through unchanged, including a negative number.
                            result.Fplx = rows[0][TaxInvoiceSync.ExtendMethod.GetFplxDataTable()].ToString();
                        }
                    }

                    result.FPStatus = rows[0][TaxInvoiceSync.ExtendMethod.GetSvrFPStatus()].ToString();
                    result.FpUploadTime = rows[0][TaxInvoiceSync.ExtendMethod.GetFpUploadTime()].ToString();
                    // Like the void flag above, these three flags throw on DBNull and end the read
                    // early through the catch.
                    result.IsFpUpFailed = Convert.ToBoolean(rows[0][TaxInvoiceSync.ExtendMethod.GetIsFpUpFailedFalg()]);
                    result.ISFpDownFailed = Convert.ToBoolean(rows[0][TaxInvoiceSync.ExtendMethod.GetIsFpDownFailedFlag()]);
                    result.SetSpzFlag(Convert.ToBoolean(rows[0][TaxInvoiceSync.ExtendMethod.GetIsSpzdataTableFlag()]));
                    result.DZSYH = Convert.ToString(rows[0][TaxInvoiceSync.ExtendMethod.GetFpdzsyh()]);
                
                }
                catch (Exception ex)
                {
                    App.Logging.FileLogger.LogMessage(ex.Message);
                }
                return result;
            }
            return null;
        }


        /// <summary>
        /// Returns a one-column table with the distinct FPSLH values of rows whose SvrFPStatus is
        /// 00, 02, 10 or 06. On an exception it returns the empty table created at the start, not
        /// null.
        /// </summary>
        public DataTable GetDistinctSlhValues()
        {
            DataTable dt = new DataTable();

            try
            {
                lock (InvoiceStatusStore.DataStore.InvoiceTable)
                {
                    // The filter is set on the table's shared DefaultView, so it is applied and
                    // removed while holding the table lock; otherwise another thread could see or
                    // overwrite the filter mid-use.
                    InvoiceStatusStore.DataStore.InvoiceTable.DefaultView.RowFilter = @"SvrFPStatus = '00' or SvrFPStatus = '02' or SvrFPStatus = '10' or SvrFPStatus = '06'";

                    // ToTable with distinct set to true keeps one row per distinct value. For
                    // example, three matching rows with SLH values A, A and B give two rows, A and
                    // B.
                    dt = InvoiceStatusStore.DataStore.InvoiceTable.DefaultView.ToTable(true, new string[] { TaxInvoiceSync.ExtendMethod.GetSvrFPSLH() });
                    // Clearing the filter restores the unfiltered default view for other users of
                    // the table.
                    InvoiceStatusStore.DataStore.InvoiceTable.DefaultView.RowFilter = "";
                }
            }
            catch (Exception ex)
            {
                App.Logging.FileLogger.LogSafe("获取结果集中类型异常" + ex.ToString());
            }
            return dt;
        }


        /// <summary>
        /// Despite its name, this returns true only when both strings parse with the current
        /// culture, end is not before start, and the gap is at least
        /// RuntimeSettings.ReadTimeoutMinutes. With a timeout of 20, 10:00 to 10:30 gives 30
        /// minutes and true, while 10:00 to 10:10 gives 10 minutes and false.
        /// </summary>
        public bool IsTimeWithinRange(string start, string end)
        {
            DateTime dtStart;
            DateTime dtEnd;
            if (DateTime.TryParse(start, out dtStart) && DateTime.TryParse(end, out dtEnd) && !(dtEnd < dtStart) &&
                !((dtEnd - dtStart).TotalMinutes < TaxDeviceConfig.RuntimeSettings.ReadTimeoutMinutes))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles a reply read through ParseInvoiceCode. Success needs the code "0000" and a
        /// non-empty title; on success invoices and records are imported and the shared runtime
        /// settings record the result. respDoc is only checked for null and is not read further
        /// here.
        /// </summary>
        public bool ImportTaxCardXml(XmlDocument requstDoc, XmlDocument respDoc)
        {

            // Both documents must be non-null. Otherwise the method logs, returns false and leaves
            // the runtime settings untouched.
            if (requstDoc != null && respDoc != null)
            {
                InvoiceXmlHandler zc = new InvoiceXmlHandler();
                string warningTitle = "";
                try
                {

                    string errorTitle = string.Empty;
                    // warningTitle is filled through ref and errorTitle through out; the success
                    // branch needs the title and the failure branch uses errorTitle as the reason.
                    string returnCode = zc.ParseInvoiceCode(requstDoc, ref warningTitle, out errorTitle);
                    if (!string.IsNullOrEmpty(returnCode) && returnCode == "0000" && !string.IsNullOrEmpty(warningTitle))
                    {

                        // The invoices and the pending records are read from the reply, like its code.
                        zc.ImportInvoices(requstDoc, warningTitle);
                        zc.CollectInvoiceRecords(requstDoc, "FP5", 3);
                        // Success leaves ServerAddress at "0000" and ProxyAddress at the title, so
                        // the outcome is recorded in the shared settings as well as in the return
                        // value.
                        TaxDeviceConfig.RuntimeSettings.ServerAddress = "0000";
                        TaxDeviceConfig.RuntimeSettings.ProxyAddress = warningTitle;
                        return true;
                    }
                    else
                    {
                        // On failure the reason text is built from errorTitle when there is one
                        // and passed to CollectInvoiceRecords with 0 in place of the success
                        // path's 3.
                        string returnMsg = "查询税控服务市代码失败";
                        if (!string.IsNullOrEmpty(errorTitle))
                        {
                            returnMsg += ",原因为" + errorTitle;
                        }
                        else
                        {
                           returnMsg += ",代码为";
                        }
                        // Failure always stores "9005" and the same fixed text, whatever code was
                        // returned.
                        TaxDeviceConfig.RuntimeSettings.ServerAddress = "9005";
                        TaxDeviceConfig.RuntimeSettings.ProxyAddress = "发票服务器参数错误";
                        zc.CollectInvoiceRecords(requstDoc,returnMsg, 0);
                        App.Logging.FileLogger.LogSafe("加载行政区划代码文件失败"+ returnCode);
                        return false;

                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged as its message only and returns false. Runtime
                    // settings already set before the throw stay set.
                    App.Logging.FileLogger.LogMessage(ex.Message);
                }
                return false;
            }
            else
            {
                App.Logging.FileLogger.LogSafe("请求或响应报文为空");
                return false;
            }

        }

        /// <summary>
        /// Follows the same steps as ImportTaxCardXml, except that it parses with
        /// ParseInvoiceNumber, needs the code "0007" instead of "0000", and imports through the
        /// encoded readers from respDoc rather than from requstDoc.
        /// </summary>
        public bool ImportTaxCardXmlFallback(XmlDocument requstDoc, XmlDocument respDoc)
        {
            if (requstDoc != null && respDoc != null)
            {
                InvoiceXmlHandler zc = new InvoiceXmlHandler();
                string warningTitle = "";
                try
                {

                    string errorTitle = string.Empty;
                    // The code and both titles still come from the request document, while the
                    // imports below read the response document.
                    string returnCode = zc.ParseInvoiceNumber(requstDoc, ref warningTitle, out errorTitle);
                    // Only "0007" with a non-empty title counts as success; any other code,
                    // including "0000", takes the failure branch.
                    if (!string.IsNullOrEmpty(returnCode) && returnCode == "0007" && !string.IsNullOrEmpty(warningTitle))
                    {
                        App.Logging.FileLogger.LogMessage("脚本客户端发已上传验证成功！");

                        zc.ImportEncodedInvoices(respDoc, warningTitle);
                        zc.ImportEncodedRecords(respDoc, "FP5", 3);
                        TaxDeviceConfig.RuntimeSettings.ServerAddress = "0000";
                        TaxDeviceConfig.RuntimeSettings.ProxyAddress = warningTitle;
                        return true;
                    }
                    else
                    {
                        string returnMsg = "查询税控发票更改标志错误";
                        if (!string.IsNullOrEmpty(errorTitle))
                        {
                            returnMsg += ",原因为" + errorTitle;
                        }
                        else
                        {
                           returnMsg += ",代码为";
                        }
                        TaxDeviceConfig.RuntimeSettings.ServerAddress = "9005";
                        TaxDeviceConfig.RuntimeSettings.ProxyAddress = "发票服务器参数错误";
                        // The failure branch records its reason text from respDoc with 0, matching
                        // the failure handling in ImportTaxCardXml.
                        zc.ImportEncodedRecords(respDoc, returnMsg, 0);
                        App.Logging.FileLogger.LogSafe("脚本客户端连接失败"+ returnCode);
                        return false;

                    }
                }
                catch (Exception ex)
                {
                    App.Logging.FileLogger.LogMessage(ex.Message);
                }
                return false;
            }
            else
            {
                App.Logging.FileLogger.LogSafe("请求或响应报文为空");
                return false;
            }
        }

        /// <summary>
        /// Reads the request's cmd elements into four values keyed by their ver attribute. It
        /// succeeds only when FP7 and FP1 originals are non-empty and the FP3 original is "0007";
        /// the response is then saved and imported under commandURI. Like the other import methods,
        /// it records the outcome in ServerAddress and ProxyAddress.
        /// </summary>
        public bool ProcessCommandResponse(XmlDocument RequstDoc, XmlDocument RespDoc, string commandURI)
        {
            if (RequstDoc != null && RespDoc != null)
            {
                try
                {
                    InvoiceXmlHandler zc = new InvoiceXmlHandler();
                    // GetElementsByTagName searches the whole request document, so cmd elements at
                    // any depth are included.
                    XmlNodeList nlist = RequstDoc.GetElementsByTagName("cmd");
                    // A request without cmd elements is treated as a failure and sets the same
                    // failure settings as a rejected reply.
                    if (nlist == null || nlist.Count < 1)
                    {
                        TaxDeviceConfig.RuntimeSettings.ServerAddress = "9005";
                        TaxDeviceConfig.RuntimeSettings.ProxyAddress = "发票服务器参数错误";

                        App.Logging.FileLogger.LogSafe("##脚本客户端请求消息命令为空");
                        return false;
                    }

                    string orignalCommandString = string.Empty;
                    string cmd1 = string.Empty;
                    string cmd2 = string.Empty;
                    string cmd3 = string.Empty;
                    // When several cmd elements share a ver, the last one with an original
                    // attribute wins. An element without a ver attribute makes Attributes["ver"]
                    // null and throws, which ends in the catch without setting any runtime
                    // settings.
                    for (int i = 0; i < nlist.Count; i++)
                    {
                        // ver is compared ignoring case under the current culture, so "fp1" and
                        // "FP1" both match.
                        if (nlist[i].Attributes["ver"].Value.Equals("FP1", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (nlist[i].Attributes["original"] != null)
                            {
                                orignalCommandString = nlist[i].Attributes["original"].Value;
                            }
                        }
                        else if (nlist[i].Attributes["ver"].Value.Equals("FP3", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (nlist[i].Attributes["original"] != null)
                            {
                                cmd1 = nlist[i].Attributes["original"].Value;
                            }
                        }
                        else if (nlist[i].Attributes["ver"].Value.Equals("FP7", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (nlist[i].Attributes["original"] != null)
                            {
                                cmd2 = nlist[i].Attributes["original"].Value;
                            }
                        }
                        else if (nlist[i].Attributes["ver"].Value.Equals("FP9", StringComparison.CurrentCultureIgnoreCase) && nlist[i].Attributes["original"] != null)
                        {
                            cmd3 = nlist[i].Attributes["original"].Value;
                        }
                    }
                    // cmd1 starts as an empty string and is never null, so Equals is safe to call
                    // here even when no FP3 element was seen.
                    if (!string.IsNullOrEmpty(cmd2) && !string.IsNullOrEmpty(orignalCommandString) && cmd1.Equals("0007"))
                    {
                        // On success the FP7 value becomes the ProxyAddress, as the title does in
                        // the other import methods.
                        zc.SaveInvoiceResponse(RespDoc, cmd2, orignalCommandString);
                        zc.ImportAttributeRecords(RespDoc, commandURI, "FP5", 3);
                        TaxDeviceConfig.RuntimeSettings.ServerAddress = "0000";
                        TaxDeviceConfig.RuntimeSettings.ProxyAddress = cmd2;
                        return true;
                    }

                    // The FP9 original, when present, serves as the failure reason, in the role
                    // errorTitle plays in the other import methods.
                    string returnMsg1 = "查询税控版本服务器错误";
                    if (!string.IsNullOrEmpty(cmd3))
                    {
                        returnMsg1 += ",原因为" + cmd3;
                    }
                    else
                    {
                        returnMsg1 += ",代码为";
                    }
                    TaxDeviceConfig.RuntimeSettings.ServerAddress = "9005";
                    TaxDeviceConfig.RuntimeSettings.ProxyAddress = "发票服务器参数错误";
                    zc.ImportAttributeRecords(RespDoc, commandURI, returnMsg1, 0);
                    App.Logging.FileLogger.LogSafe("脚本客户端查询税控服务器连接" + cmd2 + "代码" + orignalCommandString + "原始命令请求串size为" + cmd1);
                    return false;
                }
                catch (Exception ex)
                {
                    // Unlike the other import methods, this catch logs the full exception text
                    // rather than only its message.
                    App.Logging.FileLogger.LogSafe("获取版本设置文件信息异常" + ex.ToString());
                }
                return false;
            }
            else
            {
                App.Logging.FileLogger.LogSafe("请求或响应报文为空");
                return false;
            }




        }

        /// <summary>
        /// genFpdm holds ';'-separated "code,number" pairs. Each pair with a local record is marked
        /// with a new status, saved, and turned into a dictionary added to
        /// RuntimeSettings.ProcessedRecords. Pairs without a record are skipped. Returns true after
        /// the loop even if no pair matched.
        /// </summary>
        public bool ImportInvoiceList(string genFpdm, string genFphm, int fengFphmNumber)
        {
            // genFphm is only tested for being non-empty, so past this check the inner test on it
            // is always true.
            if (string.IsNullOrEmpty(genFpdm) || string.IsNullOrEmpty(genFphm))
            {
                return false;
            }
            try
            {
                App.Logging.FileLogger.LogMessage("发票夯数据：" + genFpdm);
                // Split always returns at least one element, so an input with no ';' is handled as
                // a single pair.
                string[] arrFpInfo = genFpdm.Split(';');
                App.Logging.FileLogger.LogMessage("分割夯数据长度" + arrFpInfo.Length);
                if (arrFpInfo != null && arrFpInfo.Length >= 1)
                {
                    for (int i = 0; i < arrFpInfo.Length; i++)
                    {
                        Dictionary<string, object> dicInfo = new Dictionary<string, object>();
                        // Entries with fewer than two comma-separated parts are skipped. Parts
                        // beyond the second are ignored.
                        string[] arrFpTypeInfo = arrFpInfo[i].Split(',');
                        App.Logging.FileLogger.LogMessage("分割夯发票对长度" + arrFpTypeInfo.Length);
                        if (arrFpTypeInfo != null && arrFpTypeInfo.Length > 1)
                        {
                            InvoiceRecord sInfo = new InvoiceRecord();
                            sInfo.FPDM = arrFpTypeInfo[0];
                            sInfo.FPNO = arrFpTypeInfo[1];
                            App.Logging.FileLogger.LogMessage("加载夯数据库发票代码：" + genFpdm + "发票号码" + arrFpTypeInfo[0] + ",发票种类" + arrFpTypeInfo[1]);
                            // The lookup replaces sInfo with the stored record, or with null if no
                            // row matches, so the dictionary fields below come from the table, not
                            // from the input pair.
                            sInfo = FindInvoiceRecord(InvoiceStatusStore.DataStore.InvoiceTable, sInfo.FPNO, sInfo.FPDM);
                            if (sInfo != null)
                            {
                                App.Logging.FileLogger.LogMessage("获取的夯数据库发票代码：" + genFpdm + "发票号码" + sInfo.FPDM + ",发票种类" + sInfo.FPNO + "=======fplx=" + sInfo.Fplx);
                                // The receive time is reset to now for every matched pair, before
                                // the status is chosen.
                                sInfo.FPSQHRecieveTime = DateTime.Now.ToString();
                                if (!string.IsNullOrEmpty(genFphm))
                                {
                                    sInfo.SetSpzFlag(false);
                                    sInfo.FPStatus = "02";
                                    // i counts all pairs, matched or not. With fengFphmNumber 3,
                                    // pairs 0 and 1 keep "02" and pairs from index 2 on get
                                    // FPZT_FPDMFH. A value of 0 leaves every pair at "02".
                                    if (fengFphmNumber != 0 && i >= fengFphmNumber - 1)
                                    {
                                        sInfo.FPStatus = Fpztbs.FPZT_FPDMFH.ToString(); ;
                                    }
                                    // The update matches on FPLX too, so it uses the type exactly
                                    // as FindInvoiceRecord produced it.
                                    SaveInvoiceRecord(sInfo, RecordAction.Update);
                                }

                                dicInfo.Add("fpdm", sInfo.FPDM);
                                int fpno = 0;
                                // fphm is added only when the number parses as an int; a number
                                // with leading zeros loses them here, for example "00012" becomes
                                // 12.
                                if (int.TryParse(sInfo.FPNO, out fpno))
                                    dicInfo.Add("fphm", fpno);
                                // This maps the numeric type string back to the letter codes
                                // FindInvoiceRecord reads. A row stored as "e" comes back as the
                                // number of DZFP and maps to "e" again; a type that matches none
                                // of these passes through unchanged.
                                if (sInfo.Fplx.Equals(((int)FPLX.PTFP_ZY).ToString()))
                                {
                                    dicInfo.Add("fplx", "p");
                                }
                                else if (sInfo.Fplx.Equals(((int)FPLX.PTFP_DZ).ToString()))
                                {
                                    dicInfo.Add("fplx", "c");
                                }
                                else if (sInfo.Fplx.Equals(((int)FPLX.DZFP).ToString()))
                                {
                                    dicInfo.Add("fplx", "e");
                                }
                                else if (sInfo.Fplx.Equals(((int)FPLX.CPZFP).ToString()))
                                {
                                    dicInfo.Add("fplx", "y");
                                }
                                else if (sInfo.Fplx.Equals(((int)FPLX.ZYFP).ToString()))
                                {
                                    dicInfo.Add("fplx", "z");
                                }
                                else if (sInfo.Fplx.Equals(((int)FPLX.TYFP).ToString()))
                                {
                                    dicInfo.Add("fplx", "t");
                                }
                                else if (sInfo.Fplx.Equals(((int)FPLX.JDC).ToString()))
                                {
                                    dicInfo.Add("fplx", "s");
                                }
                                else
                                {
                                    dicInfo.Add("fplx", sInfo.Fplx);
                                }

                                // The same index threshold as the status change above decides fpzt
                                // and fjh: FPZT_FPDMFH with 2 from the threshold on, FPZT_KYJ with
                                // 1 before it.
                                if (fengFphmNumber != 0 && i >= fengFphmNumber - 1)
                                {
                                    dicInfo.Add("fpzt", Fpztbs.FPZT_FPDMFH.ToString());
                                    dicInfo.Add("fjh", 2);
                                }
                                else
                                {
                                    dicInfo.Add("fpzt", Fpztbs.FPZT_KYJ.ToString());
                                    dicInfo.Add("fjh", 1);
                                }
                                // By this point fpdm, fplx, fpzt and fjh are always present, so
                                // the dictionary has four or five entries depending on whether
                                // fphm parsed.
                                if (dicInfo.Count >= 4)
                                {
                                    TaxDeviceConfig.RuntimeSettings.ProcessedRecords.Add(dicInfo);
                                }

                            }
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ea)
            {
                App.Logging.FileLogger.LogSafe("设置发票池异常:" + ea.ToString());
            }
            return false;
        }

        /// <summary>
        /// Returns the repository's count for the given method, called with 0, 1, 2 or 3 for WBS,
        /// YBS, BSSB and BSZ. Any other method value returns 0 without querying.
        /// </summary>
        public int GetTransMethodCode(UpdateTransMethod updateTransMethod)
        {
            TaxCardRepository T = new TaxCardRepository();
            int returnType = 0;
            switch (updateTransMethod)
            {
                case UpdateTransMethod.WBS:
                    returnType = T.CountByTaxCode(0);
                    break;
                case UpdateTransMethod.YBS:
                    returnType = T.CountByTaxCode(1);
                    break;
                case UpdateTransMethod.BSSB:
                    returnType = T.CountByTaxCode(2);
                    break;
                case UpdateTransMethod.BSZ:
                    returnType = T.CountByTaxCode(3);
                    break;
            }
            // A fresh repository is created on each call, so no state is carried between counts.
            return returnType;
        }


        /// <summary>
        /// Records the result of a backup-disk repair the tax card accepted: each "code,number"
        /// entry of invoiceList gets the server's exchange id and the upload time, and its upload
        /// counts as done. Entries without a local record are skipped.
        /// </summary>
        public bool SaveUploadResult(string invoiceList, string exchangeId, int uploadResult)
        {
            // Starts false, so a list in which no entry has a local record returns false.
            bool saved = false;
            App.Logging.FileLogger.LogMessage("备份盘修复结果：" + invoiceList + "，结果：" + uploadResult);
            // invoiceList must not be null: Split is called on it directly and this method has no
            // catch.
            foreach (string entry in invoiceList.Split(';'))
            {
                string[] fields = entry.Split(',');
                // An entry without a comma, including the empty one left by a trailing ';', is
                // skipped.
                if (fields.Length < 2)
                {
                    continue;
                }
                // Entries are "code,number", so the number at index 1 is passed first and the code
                // at index 0 second, matching FindInvoiceRecord's parameter order.
                InvoiceRecord record = FindInvoiceRecord(InvoiceStatusStore.DataStore.InvoiceTable, fields[1], fields[0]);
                if (record != null)
                {
                    record.FPSLH = exchangeId;
                    record.FpUploadTime = DateTime.Now.ToString();
                    record.IsFpUpFailed = false;
                    // The save is placed before || saved so it still runs for every entry after an
                    // earlier success. With the operands swapped, short-circuiting would skip all
                    // saves after the first true.
                    saved = SaveInvoiceRecord(record, RecordAction.Update) || saved;
                }
            }
            // uploadResult is only logged above; the record fields are set the same way whatever
            // its value.
            return saved;
        }

        /// <summary>
        /// Returns all rows with the given FPDM, or null when fpdm is null or empty or the Select
        /// throws. No match gives an empty array, not null.
        /// </summary>
        public DataRow[] SelectInvoiceRows(string fpdm)
        {
            if (!string.IsNullOrEmpty(fpdm))
            {
                try
                {
                    // Only the Select runs under the lock; the array returned holds the table's
                    // own rows, so changes to them change the shared store.
                    lock (InvoiceStatusStore.DataStore.InvoiceTable)
                    {
                        return InvoiceStatusStore.DataStore.InvoiceTable.Select(@"FPDM = '" + EscapeFilterValue(fpdm) + @"'");
                    }
                }
                catch (Exception ex)
                {
                    App.Logging.FileLogger.LogSafe("根据发票代码获取缓存信息异常" + ex.ToString());
                }
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
