/*
 * Checks the registration files read from the tax card for expiry and lists the problems in a
 * small grid that appears at the bottom right of the screen. Init first loads a version lookup
 * table from the SQLite database. It then sorts each registration file by comparing its stop date
 * with the card's clock, filling two lists: near-expiry entries with a remaining day count, and
 * expired entries with only a version name. The form's Load handler turns those lists into a
 * DataTable for the grid, so Init must run before the form is shown or the grid stays empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Alritec.FTaxBase;
using Alritec.Framework.Dao;
using Alritec.Framework.Plugin.Core.Registry;
using log4net;


namespace Alritec.Framework.MainForm
{
    partial class CheckRegFileOutDate
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Near-expiry entries, each holding a version name and the days left as text, under keys
        /// taken from the string table.
        /// </summary>
        private List<Dictionary<string, string>> listHasMessage;
        /// <summary>
        /// Version names of files whose stop date is already before the card's current date.
        /// </summary>
        private List<string> listOnlyVer;
        private TaxCard taxCard;
        private ILog log;
        private bool checkNearExpiry;
        private bool checkExpired;
        private int warnDays;
        private DataTable versionTable;

        public CheckRegFileOutDate()
        {
            listHasMessage = new List<Dictionary<string, string>>();
            listOnlyVer = new List<string>();
            taxCard = Alritec.Framework.Plugin.Core.TaxCardFactory.CreateTaxCard();
            log = Alritec.Framework.Plugin.Core.Util.LogUtil.GetLogger<CheckRegFileOutDate>();
            // Both checks are on by default; switching one off skips it both when sorting files
            // and when building grid rows.
            checkNearExpiry = true;
            checkExpired = true;
            // Days ahead of the stop date at which a warning starts, read from settings with 30 as
            // the default; a non-numeric setting makes int.Parse throw, so the constructor fails.
            warnDays = int.Parse(Alritec.Framework.Plugin.Core.Util.PropertyUtil.GetValue("RegFileWarnDays", "30"));
            InitializeComponent();
        }

        public void Init()
        {
            // The version table must be loaded first, because GetVersionName reads it while the
            // files are sorted.
            LoadVersionTable();
            CheckRegFiles();
        }

        private void CheckRegFiles()
        {
            try
            {
                RegFileSetupResult result = RegisterManager.SetupRegFile(taxCard);
                // A null result or one with no files leaves both lists empty, so the form later
                // shows a grid with no columns.
                if (result == null || result.NormalRegFiles.Count + result.OutOfDateRegFiles.Count < 1)
                {
                    return;
                }
                DateTime cardClock = taxCard.GetCardClock();
                // Drops the time of day so that stop dates are compared by calendar day only.
                DateTime today = new DateTime(cardClock.Year, cardClock.Month, cardClock.Day);
                foreach (RegFileInfo regFile in result.NormalRegFiles)
                {
                    string stopDateText = "";
                    foreach (char c in regFile.FileContent.StopDate)
                    {
                        stopDateText = stopDateText + c;
                    }
                    // The format comes from the string table; text that does not match throws, and
                    // the catch below ends the whole check, keeping the entries already added.
                    DateTime stopDate = DateTime.ParseExact(stopDateText, StringLookup.StringTable.GetString(2036), null);
                    // With warnDays 30, a stop date 10 days after today is not past, and today+30
                    // >= stop, so a message with "10" is added; a stop date equal to today gives
                    // "0"; a stop date one day back goes to listOnlyVer.
                    if (checkExpired && stopDate < today)
                    {
                        listOnlyVer.Add(GetVersionName(regFile.VerFlag));
                    }
                    else if (checkNearExpiry && today.AddDays(warnDays) >= stopDate)
                    {
                        var message = new Dictionary<string, string>();
                        message.Add(StringLookup.StringTable.GetString(2056), GetVersionName(regFile.VerFlag));
                        message.Add(StringLookup.StringTable.GetString(2064), (stopDate - today).Days.ToString());
                        listHasMessage.Add(message);
                    }
                }
                // Files reported as out of date go through the same test, so only the stop date
                // against the card date decides which list they join.
                foreach (RegFileInfo regFile in result.OutOfDateRegFiles)
                {
                    string stopDateText = "";
                    foreach (char c in regFile.FileContent.StopDate)
                    {
                        stopDateText = stopDateText + c;
                    }
                    DateTime stopDate = DateTime.ParseExact(stopDateText, StringLookup.StringTable.GetString(2036), null);
                    if (checkExpired && stopDate < today)
                    {
                        listOnlyVer.Add(GetVersionName(regFile.VerFlag));
                    }
                    else if (checkNearExpiry && today.AddDays(warnDays) >= stopDate)
                    {
                        var message = new Dictionary<string, string>();
                        message.Add(StringLookup.StringTable.GetString(2056), GetVersionName(regFile.VerFlag));
                        message.Add(StringLookup.StringTable.GetString(2064), (stopDate - today).Days.ToString());
                        listHasMessage.Add(message);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(StringLookup.StringTable.GetString(2076) + ex.ToString());
            }
        }

        private void BindGrid()
        {
            try
            {
                DataTable table = new DataTable();
                // Columns are added only when there is something to show.
                if (listHasMessage.Count + listOnlyVer.Count > 0)
                {
                    table.Columns.Add(StringLookup.StringTable.GetString(2116));
                    table.Columns.Add(StringLookup.StringTable.GetString(2124));
                    table.AcceptChanges();
                }
                if (checkNearExpiry && listHasMessage.Count > 0)
                {
                    foreach (Dictionary<string, string> message in listHasMessage)
                    {
                        DataRow row = table.NewRow();
                        row[StringLookup.StringTable.GetString(2116)] = message[StringLookup.StringTable.GetString(2056)];
                        // A day count equal to this looked-up string gets a fixed text instead of
                        // the text composed around the number.
                        if (message[StringLookup.StringTable.GetString(2064)].ToString() == StringLookup.StringTable.GetString(2132))
                        {
                            row[StringLookup.StringTable.GetString(2124)] = StringLookup.StringTable.GetString(2138);
                        }
                        else
                        {
                            row[StringLookup.StringTable.GetString(2124)] = StringLookup.StringTable.GetString(2150) + message[StringLookup.StringTable.GetString(2064)].ToString() + StringLookup.StringTable.GetString(2166);
                        }
                        table.Rows.Add(row);
                        table.AcceptChanges();
                    }
                }
                // Expired rows follow all near-expiry rows in the grid.
                if (checkExpired && listOnlyVer.Count > 0)
                {
                    foreach (string versionName in listOnlyVer)
                    {
                        DataRow row = table.NewRow();
                        row[StringLookup.StringTable.GetString(2116)] = versionName;
                        row[StringLookup.StringTable.GetString(2124)] = StringLookup.StringTable.GetString(2172);
                        table.Rows.Add(row);
                        table.AcceptChanges();
                    }
                }
                table.AcceptChanges();
                dataGridTable.DataSource = table;
            }
            catch (Exception ex)
            {
                log.Error(StringLookup.StringTable.GetString(2182) + ex.ToString());
            }
        }

        private void LoadVersionTable()
        {
            try
            {
                IBaseDAO dao = BaseDAOFactory.GetBaseDAOSQLite();
                string sql = StringLookup.StringTable.GetString(2212);
                versionTable = dao.querySQLDataTable(sql);
            }
            catch (Exception ex)
            {
                log.Error(StringLookup.StringTable.GetString(2256) + ex.ToString());
            }
        }

        private string GetVersionName(string verFlag)
        {
            string versionName = "";
            try
            {
                // Doubles single quotes, the escape for a quoted literal inside a DataTable filter
                // expression.
                string safeVerFlag = verFlag == null ? null : verFlag.Replace("'", "''");
                DataRow[] rows = versionTable.Select(StringLookup.StringTable.GetString(2300) + safeVerFlag + StringLookup.StringTable.GetString(2316));
                // No match leaves the name empty; if the version table failed to load, Select
                // throws on null and the catch also returns an empty name.
                if (rows != null && rows.Length > 0)
                {
                    versionName = rows[0][StringLookup.StringTable.GetString(2056)].ToString();
                }
            }
            catch (Exception ex)
            {
                log.Error(StringLookup.StringTable.GetString(2322) + ex.ToString());
            }
            return versionName;
        }

        private void MoveToBottomRight()
        {
            // Places the form 10 pixels in from the right and bottom edges of the primary screen's
            // working area.
            int x = Screen.PrimaryScreen.WorkingArea.Size.Width - this.Width - 10;
            int y = Screen.PrimaryScreen.WorkingArea.Size.Height - this.Height - 10;
            this.SetDesktopLocation(x, y);
        }

        private void CheckRegFileOutDate_Load(object sender, EventArgs e)
        {
            BindGrid();
            // Keeps the notice above other windows once it is filled and placed.
            this.TopMost = true;
            MoveToBottomRight();
        }
    }
}
