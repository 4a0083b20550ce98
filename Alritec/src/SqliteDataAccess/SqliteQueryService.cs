/*
 * Runs a fixed set of SQLite queries and updates through one DAO, taking each SQL text and log
 * prefix from StringLookup.StringTable.uQBNJOeZxZ entries. Every method catches its own
 * exceptions, logs them through FileLogger.LogSafe and returns a default value instead of
 * throwing. ExecuteUpdates also records its outcome in the shared AppState.StateFlags. Without the
 * silent flag it shows a dialog and marks the result as shown. With the flag it stores the message
 * text and marks it pending for later display.
 */
using Alritec.Framework.Dao;
using System.Collections.Generic;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.MessageDlg;
using System;
using System.Data;

namespace SqliteDataAccess
{
    internal class SqliteQueryService
    {
        /// <summary>
        /// Assigned once in the constructor and used by every method.
        /// </summary>
        private IBaseDAO baseDao;

        public SqliteQueryService()
        {
            baseDao = BaseDAOFactory.GetBaseDAOSQLite();
        }

        public string GetStringValue()
        {
            // Starting from the fallback entry means an exception also yields the fallback, not
            // null.
            string result = StringLookup.StringTable.uQBNJOeZxZ(38948);
            try
            {
                string sql = StringLookup.StringTable.uQBNJOeZxZ(38958);
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                result = baseDao.queryValueSQL<string>(sql, parameters);
                // A null or empty query result is replaced by the same fallback entry, so callers
                // see one value for both "nothing stored" and "query failed".
                if (result == null || result == "")
                {
                    result = StringLookup.StringTable.uQBNJOeZxZ(38948);
                }
            }
            catch (Exception ex)
            {
                App.Logging.FileLogger.LogSafe(StringLookup.StringTable.uQBNJOeZxZ(39050) + ex.ToString());
            }
            return result;
        }

        public bool ExecuteUpdates(List<string> sqlStatements, List<Dictionary<string, object>> parameterSets, bool silent)
        {
            bool result = false;
            // Both lists must be non-null and non-empty. Otherwise only a message is logged, false
            // is returned and no state flags are touched.
            if (sqlStatements != null && sqlStatements.Count >= 1 && parameterSets != null && parameterSets.Count >= 1)
            {
                try
                {
                    // All statements go to updateSQL in one call with the parameter list. Its
                    // single count decides the outcome: 3 gives true, while 0 or a negative count
                    // leaves false.
                    int affected = baseDao.updateSQL(sqlStatements.ToArray(), parameterSets);
                    if (affected > 0)
                    {
                        result = true;
                    }
                    // The four branches cover silent × (affected > 0). Non-silent branches call
                    // MsgWait before the dialog, then set UpdateResultShown true and Pending
                    // false. Silent branches leave UpdateResultShown as it was, set Pending true
                    // and store the text a dialog would have shown.
                    if (!silent && affected > 0)
                    {
                        MessageHelper.MsgWait();
                        App.Dialogs.MessageDialogs.ShowInfoAlert(AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39076) + AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39100));
                        AppState.StateFlags.UpdateResultShown = true;
                        AppState.StateFlags.UpdateResultPending = false;
                        AppState.StateFlags.UpdateResultText = AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39076) + AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39100);
                    }
                    else if (!silent && affected <= 0)
                    {
                        MessageHelper.MsgWait();
                        App.Dialogs.MessageDialogs.ShowErrorMessage(AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39108));
                        AppState.StateFlags.UpdateResultShown = true;
                        AppState.StateFlags.UpdateResultPending = false;
                        AppState.StateFlags.UpdateResultText = AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39108);
                    }
                    else if (silent && affected <= 0)
                    {
                        AppState.StateFlags.UpdateResultPending = true;
                        AppState.StateFlags.UpdateResultText = AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39108);
                    }
                    else
                    {
                        AppState.StateFlags.UpdateResultPending = true;
                        AppState.StateFlags.UpdateResultText = AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39076) + AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(39100);
                    }
                }
                catch (Exception ex)
                {
                    // On an exception the result stays false. The failure text with ex.Message is
                    // stored and Pending is set true even when the dialog was shown, unlike the
                    // non-silent branches above.
                    App.Logging.FileLogger.LogSafe(StringLookup.StringTable.uQBNJOeZxZ(39164) + ex.ToString());
                    if (!silent)
                    {
                        MessageHelper.MsgWait();
                        App.Dialogs.MessageDialogs.ShowErrorMessage(AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(28330) + ex.Message);
                    }
                    AppState.StateFlags.UpdateResultPending = true;
                    AppState.StateFlags.UpdateResultText = AppState.StateFlags.ProductName + StringLookup.StringTable.uQBNJOeZxZ(28330) + ex.Message;
                }
            }
            else
            {
                App.Logging.FileLogger.LogMessage(StringLookup.StringTable.uQBNJOeZxZ(39204));
            }
            return result;
        }

        public DataTable QueryDataTable()
        {
            // If the query throws, this freshly created empty table is what the caller gets back.
            DataTable result = new DataTable();
            try
            {
                string sql = StringLookup.StringTable.uQBNJOeZxZ(39240);
                result = baseDao.querySQLDataTable(sql);
            }
            catch (Exception ex)
            {
                App.Logging.FileLogger.LogSafe(StringLookup.StringTable.uQBNJOeZxZ(39292) + ex.ToString());
            }
            return result;
        }

        public int UpdateValue(string value)
        {
            int num = 0;
            // The value is logged before the empty check, so even rejected calls leave a log line.
            App.Logging.FileLogger.LogMessage(StringLookup.StringTable.uQBNJOeZxZ(39312) + value);
            // Only the empty string returns early. A null value still goes on to the update.
            if (value == "")
            {
                return num;
            }
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(StringLookup.StringTable.uQBNJOeZxZ(39358), value);
                string sql = StringLookup.StringTable.uQBNJOeZxZ(39376);
                // This is the affected-row count from updateSQL. It stays 0 when an exception is
                // caught, so a return of 0 means either nothing changed or the update failed.
                num = baseDao.updateSQL(sql, parameters);
                App.Logging.FileLogger.LogMessage(StringLookup.StringTable.uQBNJOeZxZ(39476) + num);
            }
            catch (Exception ex)
            {
                App.Logging.FileLogger.LogSafe(StringLookup.StringTable.uQBNJOeZxZ(39526) + ex.ToString());
            }
            return num;
        }

        public int GetCount()
        {
            int result = 0;
            try
            {
                string sql = StringLookup.StringTable.uQBNJOeZxZ(39556);
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // The count stays 0 when the query throws, so a failure cannot be told apart from
                // a real count of zero.
                result = baseDao.queryValueSQL<int>(sql, parameters);
            }
            catch (Exception ex)
            {
                App.Logging.FileLogger.LogSafe(StringLookup.StringTable.uQBNJOeZxZ(39526) + ex.ToString());
            }
            return result;
        }
    }
}
