namespace InvoiceStatusActions
{
    /// <summary>What InvoiceManager.SaveInvoiceRecord does with a record.</summary>
    internal enum RecordAction
    {
        Insert,
        Update,
        Delete
    }
}
