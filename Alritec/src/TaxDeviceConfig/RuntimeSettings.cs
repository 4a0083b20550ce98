/*
 * Holds process-wide runtime settings as mutable internal static fields with no locking, so any
 * code in the assembly can read or change them. The static constructor assigns the defaults before
 * the first field access, after the field initializers have created the two string dictionaries.
 * PendingRecords, ProcessedRecords and SessionData get no value here and stay null until assigned,
 * and the four flags declared last start false.
 */
using System.Collections.Generic;
using System.Xml;
namespace TaxDeviceConfig
{
    internal static class RuntimeSettings
    {
        static RuntimeSettings()
        {
            MaxInvoiceTableRows = 10000;
            MaxBatchSize = 50;
            SecondUploadBatchSize = 10;
            UploadBatchSize = 10;
            ReadTimeoutMinutes = 30;
            // int.MaxValue is the largest value the field can hold, so no lower cap is set by
            // default.
            MaxCacheEntries = int.MaxValue;
            PollIntervalSeconds = 30;
            // Debug, offline and sandbox modes start off while logging starts on.
            IsDebugMode = false;
            ServerAddress = string.Empty;
            ProxyAddress = string.Empty;
            IsInitialized = false;
            IsSessionActive = false;
            SessionToken = string.Empty;
            CertificatePath = string.Empty;
            IsCardReady = false;
            OutputFolder = string.Empty;
            // Both documents start empty rather than null, so they can be loaded or queried
            // without a null check.
            RequestXml = new XmlDocument();
            ResponseXml = new XmlDocument();
            DefaultBufferLength = 1000;
            IsOfflineMode = false;
            IsLoggingEnabled = true;
            IsSandboxMode = false;
        }

        internal static int MaxInvoiceTableRows;
        internal static int MaxBatchSize;
        internal static int SecondUploadBatchSize;
        internal static int UploadBatchSize;
        internal static int ReadTimeoutMinutes;
        internal static int MaxCacheEntries;
        internal static int PollIntervalSeconds;
        /// <summary>
        /// Not set by the static constructor, so null until assigned; check before iterating.
        /// </summary>
        internal static List<Dictionary<string, object>> PendingRecords;
        internal static List<Dictionary<string, object>> ProcessedRecords;
        internal static bool IsDebugMode;
        internal static string ServerAddress;
        internal static string ProxyAddress;
        internal static bool IsInitialized;
        internal static bool IsSessionActive;
        internal static string SessionToken;
        internal static string CertificatePath;
        internal static bool IsCardReady;
        /// <summary>
        /// Also null until assigned.
        /// </summary>
        internal static Dictionary<string, object> SessionData;
        internal static string OutputFolder;
        internal static XmlDocument RequestXml;
        internal static XmlDocument ResponseXml;
        internal static int DefaultBufferLength;
        internal static bool IsOfflineMode;
        internal static bool IsLoggingEnabled;
        internal static bool IsSandboxMode;
        /// <summary>Replies of the incremental upload are XOR-decoded before use.</summary>
        internal static bool DecodeXorReply;
        /// <summary>Duplicate-invoice replies are shown with the duplicate message.</summary>
        internal static bool UseDuplicateMessage;
        /// <summary>The missing-invoice report is rebuilt after an upload.</summary>
        internal static bool ShouldReloadInvoiceNumbers;
        /// <summary>Card-period synchronisation shows no dialogs.</summary>
        internal static bool QuietMode;
        /// <summary>Results left for the host when the card is ready (ErrCode, ErrMsg ...).</summary>
        internal static Dictionary<string, string> ResultValues = new Dictionary<string, string>();
        /// <summary>The settings left for the host when the card is ready.</summary>
        internal static Dictionary<string, string> SignatureValues = new Dictionary<string, string>();
    }
}
