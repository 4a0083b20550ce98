/*
 * Static jobs that push rows from the shared in-memory invoice table, or records from two lists
 * held in RuntimeSettings, into the local SQLite store through batched updates. The three upload
 * methods share one path: each locks the invoice table, selects rows with a looked-up filter, and
 * builds paired lists of SQL ids and parameter dictionaries, plus a list of compact records. When
 * the tax card reports a particular sub software version, the rows are first sent as XML through
 * the card's general command, and the database is written only if the card returns code zero.
 * After a successful batch, each compact record is saved through the mapper and logged. The two
 * remark methods put a time stamp in front of each record's remark, cut it to 195 characters,
 * write the batch and clear their list on success.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TaxCardAccess;

using InvoiceXml;
using Alritec.Framework.Dao;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.FTaxBase;
using App.Logging;
using TaxDeviceConfig;
using InvoiceStatusStore;
using InvoiceStatusMapping;


namespace DataSyncJobs
{
    /// <summary>
    /// Keeps no state of its own; each job reads shared state from DataStore or RuntimeSettings and
    /// creates its own mapper, DAO and tax card handle on every call.
    /// </summary>
    static class SyncTasks
    {
		/// <summary>
		/// Returns at once when flag 772 is set; the next two upload jobs work the other way round
		/// and run only when their flag is set.
		/// </summary>
		public static void UploadInvoiceData()
		{
			if (StringLookup.StringTable.IsFlagSet(772))
			{
				return;
			}
			// Locking the shared invoice table holds off other code that takes the same lock while
			// rows are selected, mapped and written; the lock is released even when the catch
			// block handles an exception.
			lock (DataStore.InvoiceTable)
			{
				try
				{
					var sqlIds = new List<string>();
					var parameters = new List<Dictionary<string, object>>();
					var records = new List<Dictionary<string, object>>();
					var xmlRows = new List<Dictionary<string, string>>();
					var mapper = new RecordMapper();
					var dao = BaseDAOFactory.GetBaseDAOSQLite();
					var taxCard = TaxCard.CreateInstance(CTaxCardType.CTAXCARDTYPE_CORP);
					// Select returns an array of the rows matching the looked-up filter
					// expression; when it is empty, all work is skipped and no card or database
					// call is made.
					var rows = DataStore.InvoiceTable.Select(StringLookup.StringTable.GetString(58012));
					if (rows != null && rows.Length >= 1)
					{
						foreach (DataRow row in rows)
						{
							// Only rows whose column from string 55844 equals string 24594 are
							// queued; any other selected row is neither written nor saved.
							if (row[StringLookup.StringTable.GetString(55844)].ToString() == StringLookup.StringTable.GetString(24594))
							{
								// SQL ids and parameter dictionaries are added in lockstep, so
								// entry k of sqlIds pairs with entry k of parameters in updateSQL;
								// for 3 matching rows both lists hold 6 entries, alternating
								// record and summary statements.
								sqlIds.Add(StringLookup.StringTable.GetString(58088));
								parameters.Add(mapper.ToRecordDictionary(row));
								sqlIds.Add(StringLookup.StringTable.GetString(27840));
								parameters.Add(mapper.ToSummaryDictionary(row));
								// The compact record is what gets saved after a successful write,
								// and it supplies the fields in the per-row log line.
								records.Add(mapper.ToCompactDictionary(row));
								// XML rows are collected only when the card's sub software version
								// matches; the same test after the loop decides whether they are
								// sent.
								if (taxCard.SubSoftVersion == StringLookup.StringTable.GetString(58186))
								{
									xmlRows.Add(mapper.ToLookupDictionary(row, StringLookup.StringTable.GetString(58200)));
								}
							}
						}
						if (taxCard.SubSoftVersion == StringLookup.StringTable.GetString(58186))
						{
							var builder = new InvoiceXmlHandler();
							// All collected rows go into one XML document sent in one card
							// command; the returned text is only logged, and success is judged
							// from RetCode.
							var xml = builder.BuildXml(xmlRows);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58208) + xml);
							var result = taxCard.GeneralCmdHandle(StringLookup.StringTable.GetString(58242), xml);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58254) + result);
							
							// ErrCode and RetCode are read after the command, so they describe
							// that call; the message looked up for ErrCode is used only for
							// logging.
							string errCode = taxCard.ErrCode;
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58296) + errCode + StringLookup.StringTable.GetString(58320) + taxCard.RetCode);
							var message = MessageManager.GetMessageInfo(errCode);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58346) + taxCard.RetCode);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58366) + errCode + StringLookup.StringTable.GetString(58400) + message);
							// Because && short-circuits, a nonzero RetCode skips the database
							// update as well as every save; records are saved only when updateSQL
							// reports more than zero.
							if (taxCard.RetCode == 0 && dao.updateSQL(sqlIds.ToArray(), parameters) > 0)
							{
								if (records.Count >= 1)
								{
									for (int i = 0; i < records.Count; i++)
									{
										// The log pads the field from string 25890 to eight
										// characters with leading zeros, so 123 becomes 00000123.
										mapper.SaveRecord(records[i]);
										FileLogger.LogMessage(StringLookup.StringTable.GetString(58418)
											+ records[i][StringLookup.StringTable.GetString(25890)].ToString().PadLeft(8, '0')
											+ StringLookup.StringTable.GetString(45392) + records[i][StringLookup.StringTable.GetString(25878)].ToString()
											+ StringLookup.StringTable.GetString(58456));
									}
								}
							}
						}
						else
						{
							// Without the matching sub software version, the batch goes straight
							// to the database with no card call.
							if (dao.updateSQL(sqlIds.ToArray(), parameters) > 0)
							{
								if (records.Count >= 1)
								{
									for (int i = 0; i < records.Count; i++)
									{
										mapper.SaveRecord(records[i]);
										FileLogger.LogMessage(StringLookup.StringTable.GetString(58418)
											+ records[i][StringLookup.StringTable.GetString(25890)].ToString().PadLeft(8, '0')
											+ StringLookup.StringTable.GetString(45392) + records[i][StringLookup.StringTable.GetString(25878)].ToString()
											+ StringLookup.StringTable.GetString(58456));
									}
								}
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					// Any exception from row access, the card, the DAO or the saves is logged and
					// not rethrown, so the caller gets no signal of failure.
					FileLogger.LogSafe(StringLookup.StringTable.GetString(58476) + ex);
				}
			}
		}
		/// <summary>
		/// Runs only when flag 776 is set; unlike UploadInvoiceData it queues every selected row
		/// and picks its statements from the row's column from string 55844.
		/// </summary>
		public static void UploadInvoiceDataWithValidation()
		{
			if (!StringLookup.StringTable.IsFlagSet(776))
			{
				return;
			}
			lock (DataStore.InvoiceTable)
			{
				try
				{
					var sqlIds = new List<string>();
					var parameters = new List<Dictionary<string, object>>();
					var records = new List<Dictionary<string, object>>();
					var mapper = new RecordMapper();
					var dao = BaseDAOFactory.GetBaseDAOSQLite();
					var xmlRows = new List<Dictionary<string, string>>();
					var taxCard = TaxCard.CreateInstance(CTaxCardType.CTAXCARDTYPE_CORP);
					var rows = DataStore.InvoiceTable.Select(StringLookup.StringTable.GetString(58518));
					if (rows != null && rows.Length >= 1)
					{
						// The repository is only created when rows were selected, and it is used
						// only by rows in the else branch.
						var repository = new TaxCardRepository();
						foreach (DataRow row in rows)
						{
							// Rows matching string 2132 add two entries, the record and summary
							// statements; any other row adds one entry from string 26790. For
							// example, 2 matching rows and 1 other row give 5 entries in both
							// lists.
							if (row[StringLookup.StringTable.GetString(55844)].ToString() == StringLookup.StringTable.GetString(2132))
							{
								sqlIds.Add(StringLookup.StringTable.GetString(58088));
								parameters.Add(mapper.ToRecordDictionary(row));
								sqlIds.Add(StringLookup.StringTable.GetString(27840));
								parameters.Add(mapper.ToSummaryDictionary(row));
							}
							else
							{
								// Unless the column from string 44766 equals string 52370, the
								// repository count is incremented for this row; this happens while
								// rows are being queued, ahead of the card call and the update.
								if (!row[StringLookup.StringTable.GetString(44766)].ToString().Equals(StringLookup.StringTable.GetString(52370)))
								{
									repository.IncrementRecordCount(
									row[StringLookup.StringTable.GetString(44754)].ToString(),
									row[StringLookup.StringTable.GetString(25878)].ToString(),
									row[StringLookup.StringTable.GetString(44766)].ToString(),
									row[StringLookup.StringTable.GetString(55844)].ToString());
								}
								sqlIds.Add(StringLookup.StringTable.GetString(26790));
								parameters.Add(mapper.ToSummaryDictionary(row));
							}
							// Every selected row, whichever branch it took, yields a compact
							// record, and with the matching version also an XML row keyed with
							// string 58706 rather than the 58200 used by UploadInvoiceData.
							records.Add(mapper.ToCompactDictionary(row));
							if (taxCard.SubSoftVersion == StringLookup.StringTable.GetString(58186))
							{
								xmlRows.Add(mapper.ToLookupDictionary(row, StringLookup.StringTable.GetString(58706)));
							}
						}
						if (taxCard.SubSoftVersion == StringLookup.StringTable.GetString(58186))
						{
							var builder = new InvoiceXmlHandler();
							var xml = builder.BuildXml(xmlRows);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58208) + xml);
							
							var result = taxCard.GeneralCmdHandle(StringLookup.StringTable.GetString(58242), xml);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58254) + result);
							
							string errCode = taxCard.ErrCode;
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58296) + errCode + StringLookup.StringTable.GetString(58320) + taxCard.RetCode);
							var message = MessageManager.GetMessageInfo(errCode);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58346) + taxCard.RetCode);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58366) + errCode + StringLookup.StringTable.GetString(58400) + message);
							// Same gate as in UploadInvoiceData: a nonzero RetCode skips both the
							// update and the saves.
							if (taxCard.RetCode == 0 && dao.updateSQL(sqlIds.ToArray(), parameters) > 0)
							{
								if (records.Count >= 1)
								{
									for (int i = 0; i < records.Count; i++)
									{
										mapper.SaveRecord(records[i]);
										// Unlike the other upload jobs, this log line adds the
										// field from string 26754 and leaves the field from string
										// 25890 unpadded.
										FileLogger.LogMessage(StringLookup.StringTable.GetString(58718)
											+ records[i][StringLookup.StringTable.GetString(25878)].ToString()
											+ StringLookup.StringTable.GetString(27146) + records[i][StringLookup.StringTable.GetString(25890)].ToString()
											+ StringLookup.StringTable.GetString(58756) + records[i][StringLookup.StringTable.GetString(26754)].ToString());
									}
								}
							}
						}
						else
						{
							if (dao.updateSQL(sqlIds.ToArray(), parameters) > 0)
							{
								if (records.Count >= 1)
								{
									for (int i = 0; i < records.Count; i++)
									{
										mapper.SaveRecord(records[i]);
										FileLogger.LogMessage(StringLookup.StringTable.GetString(58718)
											+ records[i][StringLookup.StringTable.GetString(25878)].ToString() + StringLookup.StringTable.GetString(27146)
											+ records[i][StringLookup.StringTable.GetString(25890)].ToString()
											+ StringLookup.StringTable.GetString(58756) + records[i][StringLookup.StringTable.GetString(26754)].ToString());
									}
								}
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					FileLogger.LogSafe(StringLookup.StringTable.GetString(58776) + ex);
				}
			}
		}
		/// <summary>
		/// Runs only when flag 780 is set and queues every selected row with no column test, two
		/// entries per row from strings 59018 and 26790.
		/// </summary>
		public static void UploadInvoiceSummaries()
		{
			if (!StringLookup.StringTable.IsFlagSet(780))
			{
				return;
			}
			lock (DataStore.InvoiceTable)
			{
				try
				{
					var sqlIds = new List<string>();
					var parameters = new List<Dictionary<string, object>>();
					var records = new List<Dictionary<string, object>>();
					var mapper = new RecordMapper();
					var dao = BaseDAOFactory.GetBaseDAOSQLite();
					var xmlRows = new List<Dictionary<string, string>>();
					var taxCard = TaxCard.CreateInstance(CTaxCardType.CTAXCARDTYPE_CORP);
					var rows = DataStore.InvoiceTable.Select(StringLookup.StringTable.GetString(58822));
					// The count of selected rows is logged before any other work, even when it is
					// zero.
					FileLogger.LogMessage(StringLookup.StringTable.GetString(58942) + rows.Length);
					if (rows.Length >= 1)
					{
						foreach (DataRow row in rows)
						{
							sqlIds.Add(StringLookup.StringTable.GetString(59018));
							parameters.Add(mapper.ToRecordDictionary(row));
							sqlIds.Add(StringLookup.StringTable.GetString(26790));
							parameters.Add(mapper.ToSummaryDictionary(row));
							records.Add(mapper.ToCompactDictionary(row));
							if (taxCard.SubSoftVersion == StringLookup.StringTable.GetString(58186))
							{
								xmlRows.Add(mapper.ToLookupDictionary(row, StringLookup.StringTable.GetString(58706)));
							}
						}
						if (taxCard.SubSoftVersion == StringLookup.StringTable.GetString(58186))
						{
							var builder = new InvoiceXmlHandler();
							var xml = builder.BuildXml(xmlRows);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58208) + xml);
							
							var result = taxCard.GeneralCmdHandle(StringLookup.StringTable.GetString(58242), xml);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58254) + result);
							
							string errCode = taxCard.ErrCode;
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58296) + errCode + StringLookup.StringTable.GetString(58320) + taxCard.RetCode);
							var message = MessageManager.GetMessageInfo(errCode);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58346) + taxCard.RetCode);
							FileLogger.LogMessage(StringLookup.StringTable.GetString(58366) + errCode + StringLookup.StringTable.GetString(58400) + message);
							if (taxCard.RetCode == 0 && dao.updateSQL(sqlIds.ToArray(), parameters) > 0)
							{
								if (records.Count >= 1)
								{
									for (int i = 0; i < records.Count; i++)
									{
										mapper.SaveRecord(records[i]);
										FileLogger.LogMessage(StringLookup.StringTable.GetString(59128)
											+ records[i][StringLookup.StringTable.GetString(25890)].ToString().PadLeft(8, '0')
											+ StringLookup.StringTable.GetString(45392) + records[i][StringLookup.StringTable.GetString(25878)].ToString()
											+ StringLookup.StringTable.GetString(59216));
									}
								}
							}
						}
						else
						{
							if (dao.updateSQL(sqlIds.ToArray(), parameters) > 0)
							{
								if (records.Count >= 1)
								{
									for (int i = 0; i < records.Count; i++)
									{
										mapper.SaveRecord(records[i]);
										// The trailing text of this log line is string 59240,
										// whereas the card branch uses 59216, so the log shows
										// which path saved the record.
										FileLogger.LogMessage(StringLookup.StringTable.GetString(59128)
											+ records[i][StringLookup.StringTable.GetString(25890)].ToString().PadLeft(8, '0')
											+ StringLookup.StringTable.GetString(45392) + records[i][StringLookup.StringTable.GetString(25878)].ToString()
											+ StringLookup.StringTable.GetString(59240));
									}
								}
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					FileLogger.LogSafe(StringLookup.StringTable.GetString(59260) + ex);
				}
			}
		}
		/// <summary>
		/// Returns when flag 784 is set; otherwise it stamps the remark of each pending record that
		/// has the key from string 26778 and writes those records, each with statement 52382.
		/// </summary>
		public static void TrimPendingRemarks()
		{
			if(StringLookup.StringTable.IsFlagSet(784))
			{
				return;
			}
			try
			{
				if (RuntimeSettings.PendingRecords.Count >= 1)
				{
					var dao = BaseDAOFactory.GetBaseDAOSQLite();
					TaxCard.CreateInstance(CTaxCardType.CTAXCARDTYPE_CORP);
					var sqlIds = new List<string>();
					// The records whose remark is stamped, one per SQL id.
					var stamped = new List<Dictionary<string, object>>();
					// Records without the remark key get no statement, but the Clear below still
					// removes them from the list when the write succeeds.
					for (int i = 0; i < RuntimeSettings.PendingRecords.Count; i++)
					{
						if (RuntimeSettings.PendingRecords[i].ContainsKey(StringLookup.StringTable.GetString(26778)))
						{
							sqlIds.Add(StringLookup.StringTable.GetString(52382));
							stamped.Add(RuntimeSettings.PendingRecords[i]);
							// The new remark is string 34390, the current time formatted with
							// string 3850, string 34396 and then the old remark; because the stamp
							// goes in front, truncation drops text from the end of the old remark.
							RuntimeSettings.PendingRecords[i][StringLookup.StringTable.GetString(26778)] = StringLookup.StringTable.GetString(34390) +
								DateTime.Now.ToString(StringLookup.StringTable.GetString(3850)) + StringLookup.StringTable.GetString(34396) +
								RuntimeSettings.PendingRecords[i][StringLookup.StringTable.GetString(26778)].ToString();
							// For example, a 250-character result keeps characters 0 to 194 and
							// loses the last 55.
							if (RuntimeSettings.PendingRecords[i][StringLookup.StringTable.GetString(26778)].ToString().Length > 195)
							{
								RuntimeSettings.PendingRecords[i][StringLookup.StringTable.GetString(26778)] = 
									RuntimeSettings.PendingRecords[i][StringLookup.StringTable.GetString(26778)].ToString().Substring(0, 195);
							}
						}
					}
					// The list is cleared only when updateSQL reports more than zero; otherwise
					// the records stay in the list with their remark already stamped.
					if (dao.updateSQL(sqlIds.ToArray(), stamped) > 0)
					{
						RuntimeSettings.PendingRecords.Clear();
					}
				}
			}
			catch (System.Exception ex)
			{
				FileLogger.LogSafe(StringLookup.StringTable.GetString(59302) + ex);
			}
		}
		/// <summary>
		/// Does the same stamping as TrimPendingRemarks but over ProcessedRecords, runs only when
		/// flag 788 is set, and picks the statement for each record from its field from string
		/// 26754.
		/// </summary>
		public static void TrimPendingRemarksByType()
		{
			if (StringLookup.StringTable.IsFlagSet(788))
			{
				try
				{
					if (RuntimeSettings.ProcessedRecords.Count >= 1)
					{
						var dao = BaseDAOFactory.GetBaseDAOSQLite();
						TaxCard.CreateInstance(CTaxCardType.CTAXCARDTYPE_CORP);
						var sqlIds = new List<string>();
						// The records whose remark is stamped, one per SQL id.
						var stamped = new List<Dictionary<string, object>>();
						for (int i = 0; i < RuntimeSettings.ProcessedRecords.Count; i++)
						{
							if (RuntimeSettings.ProcessedRecords[i].ContainsKey(StringLookup.StringTable.GetString(26778)))
							{
								// A value of 4 selects statement 59340 and any other value selects
								// 52382; Convert.ToInt32 throws on a non-numeric string, which the
								// catch logs, abandoning the whole batch.
								if (Convert.ToInt32(RuntimeSettings.ProcessedRecords[i][StringLookup.StringTable.GetString(26754)]) == 4)
								{
									sqlIds.Add(StringLookup.StringTable.GetString(59340));
								}
								else
								{
									sqlIds.Add(StringLookup.StringTable.GetString(52382));
								}
								// stamped grows in step with sqlIds, so each record lines up with
								// the statement chosen for it.
								stamped.Add(RuntimeSettings.ProcessedRecords[i]);
								RuntimeSettings.ProcessedRecords[i][StringLookup.StringTable.GetString(26778)] = StringLookup.StringTable.GetString(34390) +
								DateTime.Now.ToString(StringLookup.StringTable.GetString(3850)) + StringLookup.StringTable.GetString(34396) +
								RuntimeSettings.ProcessedRecords[i][StringLookup.StringTable.GetString(26778)].ToString();
								if (RuntimeSettings.ProcessedRecords[i][StringLookup.StringTable.GetString(26778)].ToString().Length > 195)
								{
									RuntimeSettings.ProcessedRecords[i][StringLookup.StringTable.GetString(26778)] =
										RuntimeSettings.ProcessedRecords[i][StringLookup.StringTable.GetString(26778)].ToString().Substring(0, 195);
								}
							}
						}
						if (dao.updateSQL(sqlIds.ToArray(), stamped) > 0)
						{
							RuntimeSettings.ProcessedRecords.Clear();
						}
					}
				}
				catch (System.Exception ex)
				{
					FileLogger.LogSafe(StringLookup.StringTable.GetString(59438) + ex);
				}
			}
		}
	}

}
