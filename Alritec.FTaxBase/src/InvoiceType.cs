namespace Alritec.FTaxBase
{
    /// <summary>The kinds of invoice the tax card issues.</summary>
    /// <remarks>
    /// Values are the card's invoice type codes (TaxCard.cs reads statistics for 0, 2, 11, 12,
    /// 41, 42 and 51). bk1 lies below 12 and Serialization between 12 and 41, as the comparisons
    /// in TaxCard.Invoicing.cs and TaxCard.InvoiceQueries.cs need. The other names are the ones callers in Alritec.Fwkp.BusinessObject and Alritec use for the same kinds.
    /// </remarks>
    public enum InvoiceType
    {
        special = 0,
        bk1 = 1,
        common = 2,
        transportation = 11,
        vehiclesales = 12,
        Serialization = 13,
        volticket = 41,
        secondhandcar = 42,
        Electronic = 51,

        ZYFP = special,
        ZY_SPECIAL = special,
        PTFP = common,
        ZY_NORMAL_COMMON = common,
        HYFP = transportation,
        ZY_VEHICLENO = transportation,
        JDCFP = vehiclesales,
        JDCJZFP = vehiclesales,
        ZY_JDC = vehiclesales,
        ZY_VOLLTAX = volticket,
        ZY_ESC = secondhandcar,
        DZFAPIAO = Electronic,
        PTFPDZ = Electronic,
        Special = special,
        Normal = common,
        Invoice = transportation,
        Vehicle = vehiclesales,
        Ticket = volticket,
        Es = secondhandcar,
        Edi = Electronic,
    }
}
