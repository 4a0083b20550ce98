namespace W
{
    /// <summary>
    /// Pairs a stored dbfpzl value with its Alritec.FTaxBase.InvoiceType counterpart.
    /// </summary>
    public class InvoiceType
    {
        public string dbfpzl;
        public Alritec.FTaxBase.InvoiceType TaxCardfpzl;
    }
}
