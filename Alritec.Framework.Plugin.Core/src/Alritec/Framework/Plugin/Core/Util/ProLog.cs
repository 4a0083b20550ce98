using System;
using System.Diagnostics;
using log4net;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>The program's operation log (log4net logger "ProLog").</summary>
    public static class ProLog
    {
        private static readonly ILog logger = LogManager.GetLogger("ProLog");

        public static void Error(string message)
        {
            logger.Error(message);
        }

        /// <summary>One issued or voided invoice: type, operation, time, submitted, item count.</summary>
        public static void Invoice(string invoiceType, string operation, object time, string submitted, string itemCount)
        {
            logger.Info(string.Join(",", new string[] { invoiceType, operation, Convert.ToString(time), submitted, itemCount }));
        }

        /// <summary>Ends the log at the program's exit.</summary>
        public static void End()
        {
            logger.Info("End");
        }

        /// <summary>Runs a command line through cmd.exe without a window; a failure is logged.</summary>
        public static void ExecuteCmd(string command)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c " + command);
                info.CreateNoWindow = true;
                info.UseShellExecute = false;
                using (Process process = Process.Start(info))
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                logger.Error("Command failed: " + command, ex);
            }
        }
    }
}
