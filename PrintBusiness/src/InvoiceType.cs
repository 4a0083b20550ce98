/*
 * Pairs an invoice type code string with a tax-card invoice type value.
 */
namespace PrintBusiness
{
    public class InvoiceType
    {
        public string InvoiceTypeCode;
        public Alritec.FTaxBase.InvoiceType TaxCardInvoiceType;
    }
}
