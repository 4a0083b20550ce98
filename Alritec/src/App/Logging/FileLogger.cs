/*
 * Appends timestamped lines to a text file named after the executing assembly's location plus
 * "_PbLog.txt". The static constructor sets LogFilePath and creates the file. LogMessage and
 * LogSafe drop empty input and hand off to WriteEntry, which rotates the file through
 * LogFileRotator, then appends under SyncRoot. Each step first asks the tax disk TaxCard for its
 * SoftVersion and does nothing when it is "1.0", in which case LogFilePath stays null. Failures
 * are swallowed.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using App.Maintenance;

namespace App.Logging
{
    /// <summary>
    /// 打印控件日志输出类
    /// </summary>
    static class FileLogger
    {
        internal static object SyncRoot = new object();
        /// <summary>
        /// Checked only by LogMessage; LogSafe and WriteEntry write regardless of it.
        /// </summary>
        internal static bool IsEnabled = true;
        public static string LogFilePath = null;
        static FileLogger()
        {
            Alritec.FTaxBase.TaxCard TaxCard = Alritec.FTaxBase.TaxCard.CreateInstance(Alritec.FTaxBase.CTaxCardType.TaxDisk);
            if (TaxCard == default || TaxCard.SoftVersion != "1.0")
            {
                try
                {
                    // E.g. an assembly at C:\App\Main.exe logs to C:\App\Main.exe_PbLog.txt; if
                    // creation throws, the path stays set and FileMode.Append in WriteEntry
                    // creates the file later.
                    LogFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location + "_PbLog.txt";
                    if (!System.IO.File.Exists(LogFilePath))
                    {
                        System.IO.File.Create(LogFilePath).Close();
                    }
                }
                catch { }
            }
        }

        internal static void LogMessage(string strinfo)
        {
            Alritec.FTaxBase.TaxCard TaxCard = Alritec.FTaxBase.TaxCard.CreateInstance(Alritec.FTaxBase.CTaxCardType.TaxDisk);
            if (TaxCard != default && "1.0" == TaxCard.SoftVersion)
            {
                return;
            }

            if (!IsEnabled)
            {
                return;
            }
            try
            {
                if (!string.IsNullOrEmpty(strinfo))
                {
                    WriteEntry(strinfo);
                }
            }
            catch (System.Exception exp)
            {

            }

        }
        internal static void LogSafe(string strinfo)
        {
            try
            {
                Alritec.FTaxBase.TaxCard TaxCard = Alritec.FTaxBase.TaxCard.CreateInstance(Alritec.FTaxBase.CTaxCardType.TaxDisk);
                if (TaxCard != default && "1.0" == TaxCard.SoftVersion)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(strinfo))
                {
                    WriteEntry(strinfo);
                }
            }
            catch (System.Exception exp)
            {

            }
        }
        internal static void WriteEntry(string strinfo)
        {
            try
            {
                Alritec.FTaxBase.TaxCard TaxCard = Alritec.FTaxBase.TaxCard.CreateInstance(Alritec.FTaxBase.CTaxCardType.TaxDisk);
                if (TaxCard != default && "1.0" == TaxCard.SoftVersion)
                {
                    return;
                }

                // Rotation runs before the lock, so an oversize file is renamed and replaced
                // before this entry is appended.
                LogFileRotator c = new LogFileRotator();
                c.RotateLogIfLarge();
                // DateTime.Now.ToString() uses the current culture, so the timestamp layout
                // depends on machine settings.
                string logMessage = System.DateTime.Now.ToString() + " " + strinfo + "\r\n";

                lock (SyncRoot)
                {
                    using (FileStream fs = new FileStream(LogFilePath, FileMode.Append))
                    using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        sw.Write(logMessage);
                        sw.Flush();
                        sw.Close();
                        sw.Dispose();
                    }
                }
            }
            catch (System.Exception exp)
            {
            }
        }
    }
}
