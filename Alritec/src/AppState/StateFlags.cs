namespace AppState
{
    /// <summary>
    /// Status the background jobs leave for the main window: the product name that prefixes
    /// messages, error and display texts, and the results of the system-option check.
    /// </summary>
    internal static class StateFlags
    {
        /// <summary>Product name put before status texts.</summary>
        public static string ProductName = string.Empty;
        public static bool UpdateResultPending;
        public static string UpdateResultText = string.Empty;
        public static bool UpdateResultShown;
        public static bool ServerUrlResultPending;
        public static string ServerUrlResultText = string.Empty;

        public static bool HasError;
        public static string ErrorMessage = string.Empty;
        public static bool IsShow;
        public static string DisplayText = string.Empty;
        public static bool Return17Code;

        public static bool HasUpstream;
        public static string StatusMessage = string.Empty;

        public static bool VerifyFlag;
        public static string VerifyResult = string.Empty;
        public static bool ControlFlag;
        public static string VerifyDetail = string.Empty;
    }
}
