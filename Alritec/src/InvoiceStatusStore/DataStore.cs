using System.Data;

namespace InvoiceStatusStore
{
    /// <summary>The program's in-memory invoice status table, shared by all jobs (lock it).</summary>
    internal static class DataStore
    {
        public static DataTable InvoiceTable = new DataTable("InvoiceTable");
    }
}
