using System;
using log4net;

namespace AppLogger
{
    /// <summary>The device a log line is about.</summary>
    public enum DeviceType
    {
        TaxCard,
        UsbKey2
    }

    /// <summary>The program's log: every line goes to log4net under the logger "TaxCard".</summary>
    public static class Logger
    {
        private static readonly ILog log = LogManager.GetLogger("TaxCard");

        public static void Debug(string message) { log.Debug(message); }

        public static void Info(string message) { log.Info(message); }

        public static void Warn(string message) { log.Warn(message); }

        public static void Error(string message) { log.Error(message); }

        public static void Success(string message) { log.Info(message); }

        public static void WriteLog(string message) { log.Info(message); }

        public static void ShowText(string message) { log.Info(message); }

        public static void Audit(string message) { log.Info("[Audit] " + message); }

        public static void DeviceInfo(string message, DeviceType device) { log.Info("[" + device + "] " + message); }

        public static void DeviceError(string message, DeviceType device) { log.Error("[" + device + "] " + message); }

        /// <summary>Nothing is kept between lines: log4net writes each line as it comes.</summary>
        public static void ClearCache() { }
    }

    /// <summary>The trace log of card commands, under the logger "TaxCardTrace".</summary>
    public static class TraceLog
    {
        private static readonly ILog log = LogManager.GetLogger("TaxCardTrace");

        public static void Debug(string message) { log.Debug(message); }

        public static void Info(string message) { log.Info(message); }

        public static void Warning(string message) { log.Warn(message); }

        public static void Error(string message) { log.Error(message); }

        public static void Write(string message) { log.Info(message); }

        public static void WriteError(string message) { log.Error(message); }
    }
}
