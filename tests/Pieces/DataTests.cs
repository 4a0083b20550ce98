using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Util;
using CurrencyText;
using Exceptions;
using SQLiteData;
using TextSearch;
using Xunit;

namespace Tests.Pieces
{
    public class DataTests
    {
        [Fact]
        public void DesCryptRoundTrips()
        {
            const string key = "0123456789abcdefABCDEF01";
            byte[] ecb = DES_Crypt.EncryptString("发票 No.42", key);
            Assert.Equal("发票 No.42", Encoding.UTF8.GetString(DES_Crypt.DecryptBase64String(Convert.ToBase64String(ecb), key)));

            byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            byte[] cbc = DES_Crypt.EncryptBytes(data, key, CipherMode.CBC, "abcdefgh");
            Assert.Equal(data, DES_Crypt.DecryptBytes(cbc, key, CipherMode.CBC, "abcdefgh"));
            Assert.Null(DES_Crypt.DecryptBytes(cbc, "short key"));
        }

        [Fact]
        public void CharIndexFindsRowsBestFirst()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Code");
            table.Rows.Add("上海钢铁公司", "310");
            table.Rows.Add("北京商贸公司", "110");
            table.Rows.Add("北京钢铁集团", "111");

            DataTable found = new CharIndex(table).Search("北京钢铁");

            Assert.Equal(new[] { "北京钢铁集团", "北京商贸公司", "上海钢铁公司" }, RowNames(found));
            Assert.Equal(new[] { "北京商贸公司", "北京钢铁集团" }, RowNames(new CharIndex(table).Search("贸团")));
            Assert.Equal(3, new CharIndex(table).Search("").Rows.Count);
        }

        private static string[] RowNames(DataTable table)
        {
            List<string> names = new List<string>();
            foreach (DataRow row in table.Rows)
            {
                names.Add((string)row["Name"]);
            }
            return names.ToArray();
        }

        [Fact]
        public void CurrencyTextOfAnAmountAndRefusalPastTheLimit()
        {
            // Digit and unit characters are hidden strings; the stand-in answers "S<id>", so the
            // digits come from "S76258" and the place units from "S76282".
            Assert.Equal("776S764662S763525S76472", ChineseCurrencyConverter.ToChineseCurrency(12.34m));
            Assert.Equal("S76358" + "7S76466" + "S11412" + "8S76478", ChineseCurrencyConverter.ToChineseCurrency("-1.5"));
            Assert.Equal("S76336", ChineseCurrencyConverter.ToChineseCurrency(0));
            // A culture that writes a decimal comma gives the same text.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal("776S764662S763525S76472", ChineseCurrencyConverter.ToChineseCurrency(12.34m));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Throws<CurrencyConversionException>(() => ChineseCurrencyConverter.ToChineseCurrency(ChineseCurrencyConverter.GetMaximumAmount() + 0.01m));
            Assert.Throws<CurrencyConversionException>(() => ChineseCurrencyConverter.ToChineseCurrency(ChineseCurrencyConverter.GetMinimumAmount() - 0.01m));
            Assert.Throws<CurrencyConversionException>(() => ChineseCurrencyConverter.ToChineseCurrency("12,3x"));
        }

        /// <summary>A log past 20 MB is moved aside, and the next lines go to a new log.</summary>
        [Fact]
        public void ALogPastItsSizeIsMovedAsideAndWritingGoesOn()
        {
            string saved = App.Logging.FileLogger.LogFilePath;
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            App.Logging.FileLogger.LogFilePath = Path.Combine(folder, "Alritec.exe_PbLog.txt");
            try
            {
                using (FileStream log = File.Create(App.Logging.FileLogger.LogFilePath))
                {
                    log.SetLength(20 * 1024 * 1024 + 1);
                }
                App.Logging.FileLogger.WriteEntry("first");
                App.Logging.FileLogger.WriteEntry("second");
                Assert.Equal(2, Directory.GetFiles(folder).Length);
                Assert.EndsWith("second\r\n", File.ReadAllText(App.Logging.FileLogger.LogFilePath));
            }
            finally
            {
                App.Logging.FileLogger.LogFilePath = saved;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SQLiteDatabaseGoesUpToItsHiddenConnectionString()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                PropertyUtil.SetValue("S28626", dir);
                DateBaseException error = Assert.Throws<DateBaseException>(() => SQLiteDatabase.ExecuteNonQueryWithParameters("CREATE TABLE t (a)", new Dictionary<string, object>()));
                Assert.IsType<ArgumentException>(error.InnerException);
                Assert.Throws<DateBaseException>(() => SQLiteDatabase.Query("SELECT 1"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
