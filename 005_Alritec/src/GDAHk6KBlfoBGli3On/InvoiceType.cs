namespace GDAHk6KBlfoBGli3On
{
    /// <summary>
    /// Invoice kinds of the server's reply (platformFplx), as the tax card's invoice type codes.
    /// </summary>
    internal enum InvoiceType
    {
        Special = 0,
        Normal = 2,
        Invoice = 11,
        Vehicle = 12,
        Ticket = 41,
        Es = 42,
        Edi = 51
    }
}
