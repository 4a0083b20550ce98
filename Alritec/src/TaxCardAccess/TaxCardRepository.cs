/*
 * Wraps a SQLite data access object with lookups and updates for invoice rows keyed by an invoice
 * number, an invoice code and a type key, plus helpers that read a TaxCard, build byte blobs and
 * assemble report XML. Most lookups share one pattern: map the caller's type string to a stored
 * key through a chain of case-insensitive comparisons, parse the number with int.TryParse, build a
 * named-parameter dictionary, run one queryValueSQL, and on exception log and return a default.
 * SQL text, parameter names and most log text come from StringTable by numeric id.
 * IncrementRecordCount reads through GetStoredInt before writing, SynchronizeCardPeriods combines
 * GetPeriodCounts with stored values and a service call, and BuildInvoiceBlob falls back to
 * GetValueById. The constructor sets dao, which every query relies on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Alritec.FTaxBase;
using Alritec.Framework.Dao;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Service;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Fwkp.BusinessObject;
using App.Dialogs;
using App.Logging;
using InvoiceStatusRecords;
using InvoiceXml;
using InvoiceStatusStore;
using StaticInitHelpers;
using StringLookup;
using TaxDeviceConfig;
using TaxInvoiceSync;

using FPLX = Alritec.Fwkp.BusinessObject.InvoiceType2;
using InvoiceRecord = InvoiceStatusRecords.InvoiceRecord;
namespace TaxCardAccess
{
    class TaxCardRepository
    {
        /// <summary>
        /// Assigned once in the constructor from BaseDAOFactory.GetBaseDAOSQLite; every query,
        /// update and batch update in the class goes through this instance.
        /// </summary>
        private IBaseDAO dao;

        /// <summary>
        /// Counts rows matching the given status and the tax code read from a fresh TaxCard
        /// instance, with a third parameter fixed to a StringTable value. Returns 0 when the query
        /// throws, so a caller cannot tell zero rows from a failed query.
        /// </summary>
        public int CountByTaxCode(int status)
        {
            // Created outside the try, so a failure creating the card or reading TaxCode
            // propagates to the caller instead of being logged.
            TaxCard card = TaxCard.CreateInstance(CTaxCardType.InvoiceM);
            string taxCode = card.TaxCode;
            int count = 0;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(StringTable.GetString(26754), status);
            parameters.Add(StringTable.GetString(42628), taxCode);
            parameters.Add(StringTable.GetString(40244), StringTable.GetString(52504));
            try
            {
                count = dao.queryValueSQL<int>(StringTable.GetString(52546), parameters);
            }
            catch (Exception ex)
            {
                // Logs the whole exception and falls through; count keeps its initial 0.
                FileLogger.LogSafe(StringTable.GetString(52632) + ex.ToString());
            }
            return count;
        }

        /// <summary>
        /// Starts from DateTime.Now, which is returned for an empty number, a null or empty stored
        /// value, or any exception, including a null invoiceType, whose Equals call throws inside
        /// the try. This chain has six branches; the 35220 entry matched by GetStoredString is not
        /// among them, so such input falls to the else and is used unchanged.
        /// </summary>
        public DateTime GetStoredDateTime(string invoiceNumber, string invoiceCode, string invoiceType)
        {
            DateTime result = DateTime.Now;
            if (string.IsNullOrEmpty(invoiceNumber))
            {
                return result;
            }
            try
            {
                string typeKey;
                if (invoiceType.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26954);
                }
                else if (invoiceType.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26960);
                }
                else if (invoiceType.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26966);
                }
                else if (invoiceType.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26972);
                }
                else if (invoiceType.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26990);
                }
                else if (invoiceType.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26978);
                }
                else
                {
                    // Unmatched type strings pass through as they are, so a caller may also pass a
                    // key that is already in stored form.
                    typeKey = invoiceType;
                }
                int number = 0;
                // A non-numeric number leaves 0, and a padded number such as "00001234" parses to
                // 1234, so the query matches on the integer value, not the text.
                int.TryParse(invoiceNumber, out number);
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(StringTable.GetString(25890), number);
                parameters.Add(StringTable.GetString(25878), invoiceCode);
                parameters.Add(StringTable.GetString(26766), typeKey);
                string value = dao.queryValueSQL<string>(StringTable.GetString(52654), parameters);
                if (string.IsNullOrEmpty(value))
                {
                    return result;
                }
                // On a parse failure TryParse sets result to DateTime.MinValue, so an unparseable
                // stored value returns MinValue rather than the DateTime.Now default.
                DateTime.TryParse(value, out result);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(52736) + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Returns string.Empty for an empty number or on exception, the StringTable 2132 entry
        /// when the query yields null, and otherwise the stored text. Uses the seven-branch type
        /// mapping, which adds the 35220 to 26984 case.
        /// </summary>
        public string GetStoredString(string invoiceNumber, string invoiceCode, string invoiceType)
        {
            string value = string.Empty;
            if (string.IsNullOrEmpty(invoiceNumber))
            {
                return value;
            }
            try
            {
                string typeKey;
                if (invoiceType.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26954);
                }
                else if (invoiceType.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26960);
                }
                else if (invoiceType.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26966);
                }
                else if (invoiceType.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26972);
                }
                else if (invoiceType.Equals(StringTable.GetString(35220), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26984);
                }
                else if (invoiceType.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26990);
                }
                else if (invoiceType.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26978);
                }
                else
                {
                    typeKey = invoiceType;
                }
                int number = 0;
                int.TryParse(invoiceNumber, out number);
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(StringTable.GetString(25890), number);
                parameters.Add(StringTable.GetString(25878), invoiceCode);
                parameters.Add(StringTable.GetString(26766), typeKey);
                value = dao.queryValueSQL<string>(StringTable.GetString(52762), parameters);
                // Only null is replaced; an empty string from the query is returned unchanged.
                if (value == null)
                {
                    value = StringTable.GetString(2132);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(52844) + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Same lookup as GetStoredString against a different query, but a null result becomes
        /// string.Empty. Since value starts as string.Empty and is only replaced by a query result
        /// that is then null-checked, this method does not return null.
        /// </summary>
        public string GetStoredStringOrEmpty(string invoiceNumber, string invoiceCode, string invoiceType)
        {
            string value = string.Empty;
            if (string.IsNullOrEmpty(invoiceNumber))
            {
                return value;
            }
            try
            {
                string typeKey;
                if (invoiceType.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26954);
                }
                else if (invoiceType.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26960);
                }
                else if (invoiceType.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26966);
                }
                else if (invoiceType.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26972);
                }
                else if (invoiceType.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26990);
                }
                else if (invoiceType.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26978);
                }
                else if (invoiceType.Equals(StringTable.GetString(35220), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26984);
                }
                else
                {
                    typeKey = invoiceType;
                }
                int number = 0;
                int.TryParse(invoiceNumber, out number);
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(StringTable.GetString(25890), number);
                parameters.Add(StringTable.GetString(25878), invoiceCode);
                parameters.Add(StringTable.GetString(26766), typeKey);
                value = dao.queryValueSQL<string>(StringTable.GetString(52872), parameters);
                if (value == null)
                {
                    value = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Shares its log prefix with GetStoredString, so log lines from the two methods
                // read the same.
                FileLogger.LogSafe(StringTable.GetString(52844) + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Runs a parameterless query with an empty dictionary. string.Empty is returned on
        /// exception, but a null from the query is passed straight through.
        /// </summary>
        public string QueryStringValue()
        {
            string value = string.Empty;
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                value = dao.queryValueSQL<string>(StringTable.GetString(52964), parameters);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(53046) + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Reads an integer for one invoice, with 0 on query failure. The type mapping and
        /// parameter building sit outside the try, so a null invoiceType throws to the caller, and
        /// there is no empty-number guard, so an empty number queries with 0.
        /// </summary>
        public int GetStoredInt(string invoiceNumber, string invoiceCode, string invoiceType)
        {
            int value = 0;
            string typeKey;
            if (invoiceType.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26954);
            }
            else if (invoiceType.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26960);
            }
            else if (invoiceType.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26966);
            }
            else if (invoiceType.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26972);
            }
            else if (invoiceType.Equals(StringTable.GetString(35220), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26984);
            }
            else if (invoiceType.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26990);
            }
            else if (invoiceType.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26978);
            }
            else
            {
                typeKey = invoiceType;
            }
            int number = 0;
            int.TryParse(invoiceNumber, out number);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(StringTable.GetString(25890), number);
            parameters.Add(StringTable.GetString(25878), invoiceCode);
            parameters.Add(StringTable.GetString(26766), typeKey);
            try
            {
                value = dao.queryValueSQL<int>(StringTable.GetString(53068), parameters);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(53150) + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Bumps a stored counter for one invoice and sets its state, returning true only when
        /// updateSQL reports at least one affected row. The incoming status only gates the call: 0,
        /// 2 and 4 proceed, others return false, and the written state is recomputed from the
        /// count. Example with MaxCacheEntries 3: stored 1 writes count 2 and state 0; stored 2
        /// writes count 3 and state 2; stored 3 returns false with no write.
        /// </summary>
        public bool IncrementRecordCount(string invoiceNumber, string invoiceCode, string invoiceType, string status)
        {
            bool updated = false;
            if (string.IsNullOrEmpty(invoiceNumber))
            {
                return updated;
            }
            string typeKey;
            if (invoiceType.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26954);
            }
            else if (invoiceType.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26960);
            }
            else if (invoiceType.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26966);
            }
            else if (invoiceType.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26972);
            }
            else if (invoiceType.Equals(StringTable.GetString(35220), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26984);
            }
            else if (invoiceType.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26990);
            }
            else if (invoiceType.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26978);
            }
            else
            {
                typeKey = invoiceType;
            }
            int number = 0;
            int.TryParse(invoiceNumber, out number);
            int state = 0;
            // A non-numeric status parses to 0 and so passes the gate below.
            int.TryParse(status, out state);
            if (state != 0 && state != 2 && state != 4)
            {
                return updated;
            }
            // Passes the original invoiceType, so GetStoredInt repeats the mapping; a failed read
            // there yields 0 and the update proceeds as if no count were stored.
            int count = this.GetStoredInt(invoiceNumber, invoiceCode, invoiceType);
            if (count >= RuntimeSettings.MaxCacheEntries)
            {
                return updated;
            }
            // The increment that brings the count up to MaxCacheEntries is the one written with
            // state 2; all earlier increments write state 0.
            if (count >= (RuntimeSettings.MaxCacheEntries - 1))
            {
                state = 2;
            }
            else
            {
                state = 0;
            }
            count = count + 1;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(StringTable.GetString(25890), number);
            parameters.Add(StringTable.GetString(25878), invoiceCode);
            parameters.Add(StringTable.GetString(26766), typeKey);
            parameters.Add(StringTable.GetString(26754), state);
            parameters.Add(StringTable.GetString(52092), count);
            try
            {
                if (dao.updateSQL(StringTable.GetString(52104), parameters) > 0)
                {
                    updated = true;
                    // The number is padded to eight digits in the log only, e.g. 1234 becomes
                    // "00001234"; the parameter itself stays an int.
                    FileLogger.LogMessage(StringTable.GetString(53188) + parameters[StringTable.GetString(25890)].ToString().PadLeft(8, '0') + StringTable.GetString(45392) + parameters[StringTable.GetString(25878)].ToString() + StringTable.GetString(52270) + parameters[StringTable.GetString(26754)].ToString() + StringTable.GetString(52288) + parameters[StringTable.GetString(52092)].ToString());
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(53260) + ex.ToString());
            }
            return updated;
        }

        /// <summary>
        /// Same three keys as the other lookups plus value under the 52092 name that
        /// IncrementRecordCount uses for the count. Returns 0 on query failure; the mapping is
        /// outside the try, so a null invoiceType throws to the caller.
        /// </summary>
        public int QueryIntWithValue(string invoiceNumber, string invoiceCode, string invoiceType, int value)
        {
            int result = 0;
            string typeKey;
            if (invoiceType.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26954);
            }
            else if (invoiceType.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26960);
            }
            else if (invoiceType.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26966);
            }
            else if (invoiceType.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26972);
            }
            else if (invoiceType.Equals(StringTable.GetString(35220), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26984);
            }
            else if (invoiceType.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26990);
            }
            else if (invoiceType.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26978);
            }
            else
            {
                typeKey = invoiceType;
            }
            int number = 0;
            int.TryParse(invoiceNumber, out number);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(StringTable.GetString(25890), number);
            parameters.Add(StringTable.GetString(25878), invoiceCode);
            parameters.Add(StringTable.GetString(26766), typeKey);
            parameters.Add(StringTable.GetString(52092), value);
            try
            {
                result = dao.queryValueSQL<int>(StringTable.GetString(53310), parameters);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(53394) + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Returns 0 without logging when either list is empty; otherwise passes the statements as
        /// an array, with the parameter sets, to a single updateSQL call and returns its result.
        /// The Count checks are outside the try, so null lists throw to the caller, and the two
        /// lists are not checked here for matching lengths.
        /// </summary>
        public int ExecuteBatchUpdate(List<string> statements, List<Dictionary<string, object>> parameterSets)
        {
            if (statements.Count < 1 || parameterSets.Count < 1)
            {
                return 0;
            }
            try
            {
                return dao.updateSQL(statements.ToArray(), parameterSets);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(53428) + ex.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Compares a stored period and count for one invoice with the card clock and TaxCard
        /// period counts. When both match it calls a public service; on success it exports the
        /// invoice XML and returns 1, otherwise it builds an error message. When they differ it
        /// records a mismatch message. Every path adds one status text under the 26778 key and ends
        /// by running the 54264 statement with these parameters. Returns 0 unless the service
        /// reports success; exceptions are logged and also yield 0.
        /// </summary>
        public int SynchronizeCardPeriods(string invoiceNumber, string invoiceCode, string invoiceType)
        {
            int result = 0;
            string typeKey;
            if (invoiceType.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26954);
            }
            else if (invoiceType.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26960);
            }
            else if (invoiceType.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26966);
            }
            else if (invoiceType.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26972);
            }
            else if (invoiceType.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26990);
            }
            else if (invoiceType.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
            {
                typeKey = StringTable.GetString(26978);
            }
            else
            {
                typeKey = invoiceType;
            }
            int number = 0;
            int.TryParse(invoiceNumber, out number);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(StringTable.GetString(25890), number);
            parameters.Add(StringTable.GetString(25878), invoiceCode);
            parameters.Add(StringTable.GetString(26766), typeKey);
            // The 52092 parameter is fixed to the StringTable 2132 entry here, not a caller value.
            parameters.Add(StringTable.GetString(52092), StringTable.GetString(2132));
            TaxCard card = TaxCard.CreateInstance(CTaxCardType.InvoiceM);
            try
            {
                // Built inside the try, so a failure reading period counts is logged by this
                // method's catch.
                Dictionary<int, int> periodCounts = this.GetPeriodCounts();
                DateTime clock = card.GetCardClock();
                // Formats the card clock with a StringTable format and converts the text to an
                // int; a format that yields anything but digits makes Convert.ToInt32 throw into
                // the catch.
                int cardPeriod = System.Convert.ToInt32(clock.ToString(StringTable.GetString(5682)));
                int storedPeriod = System.Convert.ToInt32(dao.queryValueSQL<int>(StringTable.GetString(53454), parameters));
                int storedCount = System.Convert.ToInt32(dao.queryValueSQL<int>(StringTable.GetString(53538), parameters));
                FileLogger.LogMessage(string.Concat(new object[]
                {
                    StringTable.GetString(53620), invoiceCode,
                    StringTable.GetString(46500), invoiceNumber,
                    StringTable.GetString(47030), typeKey,
                    StringTable.GetString(53648), storedPeriod,
                    StringTable.GetString(53668), cardPeriod,
                    StringTable.GetString(53710), storedCount,
                    StringTable.GetString(53732), periodCounts[51]
                }));
                // Both conditions must hold; the count is compared only with the value
                // GetPeriodCounts stored under code 51.
                if (storedPeriod == cardPeriod && storedCount == periodCounts[51])
                {
                    FileLogger.LogMessage(StringTable.GetString(53812));
                    // Invokes the service by name with a fixed type key (26990, not the mapped
                    // typeKey), the code, the number and 3. Element 0 of the result is read as the
                    // success flag and element 1 as a message code on failure.
                    object[] serviceResult = ServiceFactory.InvokePubService(StringTable.GetString(53828), new object[]
                    {
                        StringTable.GetString(26990), invoiceCode, invoiceNumber, 3
                    });
                    // In quiet mode the certificate path and session token are set right after the
                    // call, before the result is checked; the mismatch branch sets different
                    // StringTable values.
                    if (RuntimeSettings.QuietMode)
                    {
                        RuntimeSettings.CertificatePath = StringTable.GetString(27048);
                        RuntimeSettings.SessionToken = StringTable.GetString(27062);
                    }
                    if (serviceResult != null && (bool)serviceResult[0])
                    {
                        FileLogger.LogMessage(StringTable.GetString(53940) + invoiceCode + StringTable.GetString(46500) + invoiceCode);
                        InvoiceXmlHandler exporter = new InvoiceXmlHandler();
                        exporter.ExportInvoiceXml(invoiceCode, invoiceNumber);
                        result = 1;
                        // Each branch adds the 26778 key exactly once; Dictionary.Add would throw
                        // on a second add with the same key.
                        parameters.Add(StringTable.GetString(26778), StringTable.GetString(34390) + DateTime.Now.ToString(StringTable.GetString(3850)) + StringTable.GetString(53984));
                        if (!RuntimeSettings.QuietMode)
                        {
                            // Dialogs are shown only outside quiet mode, so unattended runs report
                            // only through the log and stored status.
                            MessageDialogs.ShowWarning(invoiceCode, invoiceNumber);
                        }
                    }
                    else
                    {
                        FileLogger.LogMessage(StringTable.GetString(54050));
                        FileLogger.LogMessage(string.Concat(new string[]
                        {
                            StringTable.GetString(54070), invoiceCode,
                            StringTable.GetString(46500), invoiceCode,
                            StringTable.GetString(54114), serviceResult[1].ToString()
                        }));
                        // The failure text goes both into the stored status parameter and, outside
                        // quiet mode, into a message box; MessageManager turns the service's code
                        // into readable text.
                        string message = string.Concat(new string[]
                        {
                            StringTable.GetString(38684), invoiceCode,
                            StringTable.GetString(27146), invoiceNumber,
                            StringTable.GetString(54130), MessageManager.GetMessageInfo(serviceResult[1].ToString())
                        });
                        parameters.Add(StringTable.GetString(26778), StringTable.GetString(34390) + DateTime.Now.ToString(StringTable.GetString(3850)) + StringTable.GetString(34396) + message);
                        if (!RuntimeSettings.QuietMode)
                        {
                            MessageBoxHelper.Show(message, StringTable.GetString(15538), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                }
                else
                {
                    FileLogger.LogMessage(StringTable.GetString(54166));
                    // The status text is a StringTable prefix, the current time in the 3850 format
                    // and a fixed mismatch suffix.
                    parameters.Add(StringTable.GetString(26778), StringTable.GetString(34390) + DateTime.Now.ToString(StringTable.GetString(3850)) + StringTable.GetString(54182));
                    dao.queryValueSQL<int>(StringTable.GetString(54264), parameters);
                    if (RuntimeSettings.QuietMode)
                    {
                        RuntimeSettings.CertificatePath = StringTable.GetString(54362);
                        RuntimeSettings.SessionToken = StringTable.GetString(54376);
                    }
                    else
                    {
                        FileLogger.LogMessage(StringTable.GetString(54456));
                        MessageDialogs.ShowWarningDetails(invoiceCode, invoiceNumber);
                    }
                }
                // Runs on every path that gets this far, carrying whichever 26778 status text the
                // branch added.
                dao.queryValueSQL<int>(StringTable.GetString(54264), parameters);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(53394) + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Reads TaxCard period counts for codes 0, 12, 11 and 51, keeping element 1 of each
        /// returned list and substituting 1 when the list is null or has fewer than two items. Key
        /// 2 gets the same value as key 0. Example: GetPeriodCount(0) returning [x, 5] gives
        /// counts[0] = 5 and counts[2] = 5. On exception, keys added before the failure stay and
        /// later ones are missing.
        /// </summary>
        private Dictionary<int, int> GetPeriodCounts()
        {
            TaxCard card = TaxCard.CreateInstance(CTaxCardType.InvoiceM);
            Dictionary<int, int> counts = new Dictionary<int, int>();
            try
            {
                List<int> periods = card.GetPeriodCount(0);
                if (periods != null && periods.Count >= 2)
                {
                    counts.Add(0, periods[1]);
                    counts.Add(2, periods[1]);
                }
                else
                {
                    counts.Add(0, 1);
                    counts.Add(2, 1);
                }
                if (periods != null)
                {
                    // Each returned list is cleared before the variable is reused for the next
                    // code.
                    periods.Clear();
                }
                periods = card.GetPeriodCount(12);
                if (periods != null && periods.Count >= 2)
                {
                    counts.Add(12, periods[1]);
                }
                else
                {
                    counts.Add(12, 1);
                }
                if (periods != null)
                {
                    periods.Clear();
                }
                periods = card.GetPeriodCount(11);
                if (periods != null && periods.Count >= 2)
                {
                    counts.Add(11, periods[1]);
                }
                else
                {
                    counts.Add(11, 1);
                }
                if (periods != null)
                {
                    periods.Clear();
                }
                periods = card.GetPeriodCount(51);
                if (periods != null && periods.Count >= 2)
                {
                    counts.Add(51, periods[1]);
                }
                else
                {
                    counts.Add(51, 1);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(54472) + ex.ToString());
                // This retry sits outside any try, so a second failure propagates to the caller;
                // the indexer adds key 0 or overwrites it.
                List<int> fallback = card.GetPeriodCount(0);
                if (fallback != null && fallback.Count >= 2)
                {
                    counts[0] = fallback[1];
                }
            }
            return counts;
        }

        /// <summary>
        /// Returns the StringTable 2132 entry for an empty number or on exception, otherwise the
        /// query result, including null. Input code and number are logged before the lookup and
        /// again with the result. Uses the seven-branch type mapping; a null invoiceType throws
        /// inside the try and is logged.
        /// </summary>
        public string GetStringByKey(string invoiceNumber, string invoiceCode, string invoiceType)
        {
            string value = StringTable.GetString(2132);
            FileLogger.LogMessage(StringTable.GetString(54506) + invoiceCode + StringTable.GetString(54554) + invoiceNumber);
            if (string.IsNullOrEmpty(invoiceNumber))
            {
                return value;
            }
            try
            {
                string typeKey;
                if (invoiceType.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26954);
                }
                else if (invoiceType.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26960);
                }
                else if (invoiceType.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26966);
                }
                else if (invoiceType.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26972);
                }
                else if (invoiceType.Equals(StringTable.GetString(35220), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26984);
                }
                else if (invoiceType.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26990);
                }
                else if (invoiceType.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeKey = StringTable.GetString(26978);
                }
                else
                {
                    typeKey = invoiceType;
                }
                int number = 0;
                int.TryParse(invoiceNumber, out number);
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(StringTable.GetString(25890), number);
                parameters.Add(StringTable.GetString(25878), invoiceCode);
                parameters.Add(StringTable.GetString(26766), typeKey);
                value = dao.queryValueSQL<string>(StringTable.GetString(54574), parameters);
                FileLogger.LogMessage(StringTable.GetString(54660) + invoiceCode + StringTable.GetString(54554) + invoiceNumber + StringTable.GetString(54708) + value);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(52736) + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Looks up by number and code only, with no type key; arguments are (number, code), so
        /// BuildInvoiceBlob passes the fields of a "code,number" entry in reverse. Defaults to the
        /// StringTable 2132 entry for an empty number or on exception; a null query result is
        /// returned as is.
        /// </summary>
        public string GetValueById(string invoiceNumber, string invoiceCode)
        {
            string value = StringTable.GetString(2132);
            if (string.IsNullOrEmpty(invoiceNumber))
            {
                return value;
            }
            try
            {
                int number = 0;
                int.TryParse(invoiceNumber, out number);
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(StringTable.GetString(25890), number);
                parameters.Add(StringTable.GetString(25878), invoiceCode);
                value = dao.queryValueSQL<string>(StringTable.GetString(54730), parameters);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(52736) + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Builds a copy of data, then one byte holding the number of ';'-separated entries, then
        /// four bytes per entry. Each entry is "code,number"; its value is DZSYH from the invoice
        /// record when present, otherwise GetValueById, otherwise the 2132 entry. On any exception
        /// it returns the caller's data array itself.
        /// </summary>
        public byte[] BuildInvoiceBlob(byte[] data, string invoiceList)
        {
            // When the guard below returns, the result is a zero-filled array the length of data,
            // not a copy of data. A null data throws here, before the try.
            byte[] result = new byte[data.Length];
            if (string.IsNullOrEmpty(invoiceList) || data.Length < 1)
            {
                FileLogger.LogSafe(StringTable.GetString(54818));
                return result;
            }
            // A fixed StringTable suffix is appended before splitting on ';', and the count byte
            // counts every piece Split produces from the combined string.
            invoiceList = invoiceList + StringTable.GetString(4214);
            try
            {
                data.CopyTo(result, 0);
                InvoiceManager manager = new InvoiceManager();
                string[] entries = invoiceList.Split(new char[] { ';' });
                if (entries == null || entries.Length < 1)
                {
                    FileLogger.LogSafe(StringTable.GetString(54818));
                    return result;
                }
                // Convert.ToByte throws OverflowException above 255 pieces, which sends control to
                // the catch and returns the original data.
                result = this.ConcatBytes(result, new byte[] { System.Convert.ToByte(entries.Length) });
                for (int i = 0; i < entries.Length; i++)
                {
                    string[] fields = entries[i].Split(new char[] { ',' });
                    if (fields == null || fields.Length <= 0)
                    {
                        continue;
                    }
                    InvoiceRecord record = new InvoiceRecord();
                    record.FPDM = fields[0];
                    record.FPNO = fields[1];
                    // FindInvoiceRecord takes the table, then the number, then the code.
                    record = manager.FindInvoiceRecord(DataStore.InvoiceTable, record.FPNO, record.FPDM);
                    string value;
                    if (record != null && !string.IsNullOrEmpty(record.DZSYH))
                    {
                        value = record.DZSYH;
                        FileLogger.LogMessage(StringTable.GetString(54868) + fields[0] + StringTable.GetString(48898) + fields[1] + StringTable.GetString(54902) + value);
                    }
                    else
                    {
                        FileLogger.LogMessage(StringTable.GetString(54924) + fields[0] + StringTable.GetString(48898) + fields[1]);
                        value = this.GetValueById(fields[1], fields[0]);
                        if (string.IsNullOrEmpty(value))
                        {
                            FileLogger.LogMessage(StringTable.GetString(54988) + fields[0] + StringTable.GetString(48898) + fields[1]);
                            value = StringTable.GetString(2132);
                        }
                    }
                    // The value must be an Int32 string; otherwise Convert.ToInt32 throws and the
                    // catch returns the original data, discarding the count byte and entries
                    // already appended.
                    byte[] valueBytes = BitConverter.GetBytes(System.Convert.ToInt32(value));
                    // BitConverter gives machine byte order; reversing it on a little-endian
                    // machine puts the most significant byte first, e.g. 258 goes from 02 01 00 00
                    // to 00 00 01 02.
                    valueBytes = this.ReverseBytes(valueBytes);
                    result = this.ConcatBytes(result, valueBytes);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(55032) + ex.ToString());
                // Returns the caller's own array, not the copy made above.
                result = data;
            }
            return result;
        }

        /// <summary>
        /// Determines the type from the first "code,number" entry only. Returns FPLX.ZYFP when no
        /// record is found, when Fplx matches none of the six compared values, or on exception,
        /// including an entry with no comma, where fields[1] throws.
        /// </summary>
        public FPLX GetInvoiceType(string invoiceList)
        {
            FPLX invoiceType = FPLX.ZYFP;
            try
            {
                InvoiceManager manager = new InvoiceManager();
                string[] entries = invoiceList.Split(new char[] { ';' });
                if (entries == null || entries.Length < 1)
                {
                    FileLogger.LogSafe(StringTable.GetString(55068));
                    return invoiceType;
                }
                string[] fields = entries[0].Split(new char[] { ',' });
                InvoiceRecord record = new InvoiceRecord();
                record.FPDM = fields[0];
                record.FPNO = fields[1];
                record = manager.FindInvoiceRecord(DataStore.InvoiceTable, record.FPNO, record.FPDM);
                if (record == null)
                {
                    FileLogger.LogSafe(StringTable.GetString(55116));
                    return invoiceType;
                }
                // The same StringTable values used as inputs to the type-key chains; 35220 is not
                // among them here.
                if (record.Fplx.Equals(StringTable.GetString(29030), StringComparison.CurrentCultureIgnoreCase))
                {
                    invoiceType = FPLX.ZYFP;
                }
                else if (record.Fplx.Equals(StringTable.GetString(29042), StringComparison.CurrentCultureIgnoreCase))
                {
                    invoiceType = FPLX.PTFP;
                }
                else if (record.Fplx.Equals(StringTable.GetString(52344), StringComparison.CurrentCultureIgnoreCase))
                {
                    invoiceType = FPLX.HYSY;
                }
                else if (record.Fplx.Equals(StringTable.GetString(52356), StringComparison.CurrentCultureIgnoreCase))
                {
                    invoiceType = FPLX.JDCFP;
                }
                else if (record.Fplx.Equals(StringTable.GetString(52370), StringComparison.CurrentCultureIgnoreCase))
                {
                    invoiceType = FPLX.DZFP;
                }
                else if (record.Fplx.Equals(StringTable.GetString(35208), StringComparison.CurrentCultureIgnoreCase))
                {
                    invoiceType = FPLX.JSFP;
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(55170) + ex.ToString());
            }
            return invoiceType;
        }

        /// <summary>
        /// Runs only when the 768 StringTable flag is set. Parses RuntimeSettings.OutputFolder as
        /// ';'-separated "code,number" entries, collects the distinct FPSLH values of records that
        /// have one, lists the others by code and padded number, and stores the XML built from both
        /// lists in RuntimeSettings.RequestXml. On exception RequestXml keeps its previous value.
        /// </summary>
        public void LoadInvoiceNumbers()
        {
            if (StringTable.GetBoolean(768))
            {
                InvoiceManager manager = new InvoiceManager();
                InvoiceXmlHandler exporter = new InvoiceXmlHandler();
                List<string> batchNumbers = new List<string>();
                List<Dictionary<string, string>> missingInvoices = new List<Dictionary<string, string>>();
                try
                {
                    string[] entries = RuntimeSettings.OutputFolder.Split(new char[] { ';' });
                    foreach (string entry in entries)
                    {
                        if (!string.IsNullOrEmpty(entry))
                        {
                            string[] fields = entry.Split(new char[] { ',' });
                            // Entries with fewer than two fields are skipped without logging;
                            // fields beyond the second are ignored.
                            if (fields.Length >= 2)
                            {
                                string number = fields[1];
                                if (number.Length < 8)
                                {
                                    // Example: "123" becomes "00000123"; numbers of eight or more
                                    // characters are left as they are.
                                    number = number.PadLeft(8, '0');
                                }
                                InvoiceRecord record = manager.FindInvoiceRecord(DataStore.InvoiceTable, number, fields[0]);
                                if (record != null && !string.IsNullOrEmpty(record.FPSLH))
                                {
                                    // Keeps the batch list distinct in first-seen order.
                                    if (!batchNumbers.Contains(record.FPSLH))
                                    {
                                        batchNumbers.Add(record.FPSLH);
                                    }
                                }
                                else
                                {
                                    // Missing invoices use the same 25878 and 25890 keys as the
                                    // query parameters elsewhere, with the padded number as a
                                    // string.
                                    Dictionary<string, string> invoice = new Dictionary<string, string>();
                                    invoice.Add(StringTable.GetString(25878), fields[0]);
                                    invoice.Add(StringTable.GetString(25890), number);
                                    missingInvoices.Add(invoice);
                                }
                            }
                        }
                    }
                    RuntimeSettings.RequestXml = exporter.BuildReportXml(batchNumbers, missingInvoices);
                }
                catch (Exception ex)
                {
                    FileLogger.LogSafe(StringTable.GetString(55184) + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Returns a new array holding first followed by second; null arguments throw at Length,
        /// before the try.
        /// </summary>
        private byte[] ConcatBytes(byte[] first, byte[] second)
        {
            byte[] combined = new byte[first.Length + second.Length];
            try
            {
                first.CopyTo(combined, 0);
                second.CopyTo(combined, first.Length);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(ex.ToString());
            }
            return combined;
        }

        /// <summary>
        /// Returns a new array in reverse order, e.g. {1, 2, 3, 4} becomes {4, 3, 2, 1}; the source
        /// is not modified.
        /// </summary>
        private byte[] ReverseBytes(byte[] source)
        {
            byte[] reversed = new byte[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                reversed[i] = source[source.Length - i - 1];
            }
            return reversed;
        }

        /// <summary>
        /// Searches RuntimeSettings.PendingRecords in order for the first record whose 25878 entry
        /// equals the code exactly and whose 25890 entry's text equals the integer form of the
        /// number, and returns its 26778 entry; these are the keys SynchronizeCardPeriods puts in
        /// its parameters. Example: "00001234" is compared as "1234". Returns null for empty input,
        /// no match, or an exception such as a non-numeric number.
        /// </summary>
        public string FindLocalValue(string invoiceCode, string invoiceNumber)
        {
            string value = null;
            if (string.IsNullOrEmpty(invoiceCode) || string.IsNullOrEmpty(invoiceNumber))
            {
                return value;
            }
            try
            {
                foreach (Dictionary<string, object> record in RuntimeSettings.PendingRecords)
                {
                    // Converted inside the loop, so with no pending records a non-numeric number
                    // never throws and the method simply returns null.
                    int number = System.Convert.ToInt32(invoiceNumber);
                    if (record[StringTable.GetString(25878)].ToString().Equals(invoiceCode) && record[StringTable.GetString(25890)].ToString().Equals(number.ToString()))
                    {
                        value = record[StringTable.GetString(26778)].ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(55220) + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Returns the alias stored for a code, falling back to the 26954 StringTable entry for an
        /// empty code, a null or empty query result, or a failed query, since alias is only
        /// replaced by the query's return value.
        /// </summary>
        public string GetAliasByCode(string code)
        {
            string alias = StringTable.GetString(26954);
            if (string.IsNullOrEmpty(code))
            {
                return alias;
            }
            FileLogger.LogMessage(StringTable.GetString(55260) + code);
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(StringTable.GetString(26642), code);
                alias = dao.queryValueSQL<string>(StringTable.GetString(55304), parameters);
                if (string.IsNullOrEmpty(alias))
                {
                    FileLogger.LogMessage(StringTable.GetString(55402));
                    alias = StringTable.GetString(26954);
                }
                FileLogger.LogMessage(StringTable.GetString(55260) + alias);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(52736) + ex.ToString());
            }
            return alias;
        }

        /// <summary>
        /// Returns an empty DataTable for an empty code or on exception, otherwise the table from
        /// the query. The guard compares with "" only, so a null code still reaches the query. Only
        /// ex.Message is logged, without the stack trace.
        /// </summary>
        public DataTable QueryDataTable(string code)
        {
            DataTable table = new DataTable();
            if (code == "")
            {
                return table;
            }
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(StringTable.GetString(26642), code);
                table = dao.querySQLDataTable(StringTable.GetString(26656), parameters);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(55462) + ex.Message);
            }
            return table;
        }

        /// <summary>
        /// Calls StaticInitTrigger.EnsureInitialized before obtaining the SQLite DAO; dao is the
        /// only field, and all queries depend on it being set here.
        /// </summary>
        public TaxCardRepository()
        {
            StaticInitTrigger.EnsureInitialized();
            dao = BaseDAOFactory.GetBaseDAOSQLite();
        }
    }
}
