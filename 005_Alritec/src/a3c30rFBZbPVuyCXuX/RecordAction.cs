namespace a3c30rFBZbPVuyCXuX
{
    /// <summary>What InvoiceManager.SaveInvoiceRecord does with a record.</summary>
    internal enum RecordAction
    {
        Insert,
        Update,
        Delete
    }
}
