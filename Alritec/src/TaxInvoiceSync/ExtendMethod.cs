namespace TaxInvoiceSync
{
    /// <summary>Column names of the invoice status table (DataStore.InvoiceTable).</summary>
    internal static class ExtendMethod
    {
        /// <summary>
        /// SJH holds the invoice number and FPDM the code. InvoiceManager writes SJH, FPDM and FPLX
        /// literally in its Select filters, so none of these three names may change alone.
        /// </summary>
        public static string GetSJtest() { return "SJH"; }
        public static string GetfpdmDJ() { return "FPDM"; }
        public static string GetFplxDataTable() { return "FPLX"; }
        public static string GetSvrFPSLH() { return "SvrFPSLH"; }
        public static string GetSvrFPSQHRecieveTime() { return "SvrFPSQHRecieveTime"; }
        public static string GetSvrFPStatus() { return "SvrFPStatus"; }
        public static string GetNsrsbh() { return "Nsrsbh"; }
        public static string GetFpUploadTime() { return "FpUploadTime"; }
        public static string GetFpKpjh() { return "FpKpjh"; }
        public static string GetFpsbbh() { return "Fpsbbh"; }
        public static string GetIsFpUpFailedFalg() { return "IsFpUpFailed"; }
        public static string GetIsFpDownFailedFlag() { return "IsFpDownFailed"; }
        public static string GetIsSpzdataTableFlag() { return "IsSpz"; }
        public static string GetIsFpzfFlag() { return "IsFpzf"; }
        public static string GetFpdzsyh() { return "Fpdzsyh"; }
    }
}
