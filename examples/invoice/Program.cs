// Fills a special VAT invoice, checks it, issues it through the tax-card stand-in and reads the
// issued invoices back, with the code the program runs (Alritec.Fwkp.BusinessObject.Invoice).
using System;
using System.Text;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Fwkp.BusinessObject;

public static class Program
{
    public static int Main()
    {
        // The invoice form hands a new Invoice an operation token: "KP" and the time, encrypted
        // with the key Invoice.TypeByte hands out.
        byte[] secret = (byte[])Invoice.TypeByte.Clone();
        byte[] key = new byte[32], iv = new byte[16];
        Array.Copy(secret, 0, key, 0, 32);
        Array.Copy(secret, 32, iv, 0, 16);
        byte[] token = AES_Crypt.Encrypt(Encoding.Unicode.GetBytes("KP" + DateTime.Now.ToString("yyyyMMddHHmmss")), key, iv);

        // Fill: header and one line (HardwareCardMode: rates are not taken from the card's list).
        Invoice invoice = new Invoice(false, false, false, InvoiceType2.ZYFP, token, "");
        invoice.HardwareCardMode = true;
        invoice.BuyerName = "Buyer Co";
        invoice.BuyerTaxId = "134513451345134";
        invoice.SellerTaxId = "531453145314531";
        invoice.SellerName2 = "Test Trading Co.";
        invoice.VersionNumber = DateTime.Now.ToString("yyyy-MM-dd");
        int line = invoice.AddSpxx("Pen", "100", "0", "0.13", "10", "10", false, InvoiceCategory.ZYFP);
        invoice.SetSe(line, "13");
        Console.WriteLine("lines: amount {0}, tax {1}", invoice.GetHjJeNotHs(), invoice.GetHjSe());

        // Check.
        Console.WriteLine("check: {0} {1}", invoice.CheckInvoice(), invoice.GetCode());

        // Build the record and issue it through the tax card.
        InvoiceRecord record = invoice.GetFpData();
        invoice.HardwareCardMode = false;
        if (record == null)
        {
            Console.WriteLine("record: not built, {0} {1}", invoice.GetCode(), string.Join(",", invoice.Params ?? new string[0]));
            return 1;
        }
        bool issued = invoice.IssueInvoice(record);
        Console.WriteLine("issue: {0} {1} {2}", issued, record.fpdm, record.fphm);

        // Read back the program's issued invoices.
        foreach (InvoiceRecord fpxx in InvoiceStore.All())
        {
            Console.WriteLine("stored: {0} {1} {2} {3} {4}", fpxx.fpdm, fpxx.fphm, fpxx.kprq, fpxx.je, fpxx.se);
        }
        return issued ? 0 : 1;
    }
}
