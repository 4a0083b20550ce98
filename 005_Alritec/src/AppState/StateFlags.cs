namespace AppState
{
    /// <summary>
    /// Status the background jobs leave for the main window: the product name that prefixes
    /// messages, error and display texts, and the results of the system-option check.
    /// </summary>
    internal static class StateFlags
    {
        /// <summary>Product name put before status texts (read as fFB4mIfioW and DisplayPrefix too).</summary>
        public static string fFB4mIfioW = string.Empty;
        public static bool QKd40vEgld;
        public static string qIN4ZcAOn7 = string.Empty;
        public static bool FMV42UqSMA;
        public static bool Fuf4oI8h2u;
        public static string sRV48lBEEq = string.Empty;

        public static bool HasError;
        public static string ErrorMessage = string.Empty;
        public static bool IsShow;
        public static string DisplayText = string.Empty;
        public static string DisplayPrefix = string.Empty;
        public static bool Return17Code;

        public static bool HasUpstream;
        public static string StatusMessage = string.Empty;

        public static string ProductName = string.Empty;
        public static bool VerifyFlag;
        public static string VerifyResult = string.Empty;
        public static bool ControlFlag;
        public static string VerifyDetail = string.Empty;
    }
}
