namespace TaxInvoiceSync
{
    /// <summary>Invoice states written into the status table by name.</summary>
    internal enum Fpztbs
    {
        /// <summary>Code and number returned by the server.</summary>
        FPZT_FPDMFH,
        /// <summary>Usable.</summary>
        FPZT_KYJ
    }
}
