namespace Alritec.FTaxBase
{
    /// <summary>The kinds of invoice the tax card issues.</summary>
    public enum InvoiceType
    {
        special = 0,
        common = 2,
        transportation = 11,
        vehiclesales = 12,
        volticket = 41,
        Electronic = 51,
        secondhandcar = 42,
        bk1 = 99,
    }
}
