using System.Collections.Generic;
using Alritec.Fwkp.BusinessObject;

namespace Alritec.Fwkp.Fpkj.DAL
{
    public partial class XXFP
    {
        /// <summary>The grid rows of the given invoices, one FpxxToDictionary entry each.</summary>
        public List<Dictionary<string, object>> ToRows(IEnumerable<InvoiceRecord> invoices)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (InvoiceRecord fpxx in invoices)
            {
                rows.Add(FpxxToDictionary(fpxx));
            }
            return rows;
        }

        /// <summary>The rows of the program's issued invoices.</summary>
        public static List<Dictionary<string, object>> IssuedInvoiceRows()
        {
            using (XXFP xxfp = new XXFP())
            {
                return xxfp.ToRows(InvoiceStore.All());
            }
        }
    }
}
