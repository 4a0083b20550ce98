using System;
using System.IO;
using System.Text;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Fwkp.BusinessObject;
using Xunit;

namespace Tests.Business
{
    /// <summary>A temporary invoice store for one test, removed afterwards.</summary>
    public sealed class TempStore : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "business-" + Guid.NewGuid().ToString("N"));

        public TempStore()
        {
            InvoiceStore.Folder = Folder;
        }

        /// <summary>Stores an issued special invoice of code 1100241130, dated by the card's clock.</summary>
        public InvoiceRecord Issued(string fphm)
        {
            InvoiceRecord fpxx = new InvoiceRecord { fplx = InvoiceType2.ZYFP, fpdm = "1100241130", fphm = fphm, kprq = Alritec.Framework.Plugin.Core.TaxCardFactory.CreateTaxCard().GetCardClock().ToString("yyyy-MM-dd HH:mm:ss"), gfmc = "Buyer Co", je = "100", se = "13", sLv = "0.13" };
            InvoiceStore.Save(fpxx);
            return fpxx;
        }

        public void Dispose()
        {
            InvoiceStore.Folder = null;
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }

    public class InvoiceTests : IDisposable
    {
        private Invoice filled;

        /// <summary>HardwareCardMode is shared by all invoices: it is switched off again after each test.</summary>
        public void Dispose()
        {
            if (filled != null)
            {
                filled.HardwareCardMode = false;
            }
        }

        /// <summary>The operation token the invoice form hands to a new Invoice: "KP" and the time, encrypted with the key TypeByte hands out.</summary>
        internal static byte[] Token(string op)
        {
            byte[] secret = (byte[])Invoice.TypeByte.Clone();
            byte[] key = new byte[32];
            byte[] iv = new byte[16];
            Array.Copy(secret, 0, key, 0, 32);
            Array.Copy(secret, 32, iv, 0, 16);
            return AES_Crypt.Encrypt(Encoding.Unicode.GetBytes(op + DateTime.Now.ToString("yyyyMMddHHmmss")), key, iv);
        }

        /// <summary>
        /// A special invoice with one line, filled as the invoice form does. The tax numbers use
        /// only characters of the placeholder alphabet the tax-number check reads (string 15134).
        /// </summary>
        private Invoice Filled(InvoiceType2 kind = InvoiceType2.ZYFP)
        {
            return filled = Fill(kind);
        }

        internal static Invoice Fill(InvoiceType2 kind = InvoiceType2.ZYFP)
        {
            Invoice inv = new Invoice(false, false, false, kind, Token("KP"), "");
            inv.HardwareCardMode = true;
            inv.BuyerName = "Buyer Co";
            inv.BuyerTaxId = "134513451345134";
            inv.SellerTaxId = "531453145314531";
            inv.SellerName2 = "Test Trading Co.";
            int line = inv.AddSpxx("Pen", "100", "0", "0.13", "10", "10", false, InvoiceCategory.ZYFP);
            inv.SetSe(line, "13");
            return inv;
        }

        [Fact]
        public void LinesAndTotals()
        {
            Invoice inv = Filled();
            int second = inv.AddSpxx("Ink", "50", "0", "0.13", "5", "10", false, InvoiceCategory.ZYFP);
            Assert.Equal(1, second);
            Assert.True(inv.SetSe(second, "6.5"), inv.GetCode());
            Assert.Equal("150", inv.GetHjJeNotHs());
            Assert.Equal("19.5", inv.GetHjSe());
            Assert.True(inv.DelSpxx(0));
            Assert.Equal("50", inv.GetHjJeNotHs());
            Assert.False(inv.DelSpxx(5));
        }

        [Fact]
        public void CheckInvoice()
        {
            Invoice inv = Filled(InvoiceType2.ZZSFP);
            Assert.True(inv.CheckInvoice(), inv.GetCode());
            inv.BuyerTaxId = "";
            Assert.False(inv.CheckInvoice());
            Assert.Equal("20030", inv.GetCode());
        }

        /// <summary>
        /// Issuing (KP) takes the buyer name as the invoice form encrypts it, with the form's
        /// timestamp; that timestamp is read with a hidden format, so here the check turns the
        /// invoice into an error (ER) invoice and the issue is refused before the card.
        /// </summary>
        [Fact]
        public void IssueStopsAtTheFormTimestampCheck()
        {
            using (TempStore store = new TempStore())
            {
                Invoice inv = new Invoice(false, false, false, InvoiceType2.ZYFP, Token("KP"), "");
                byte[] md5 = Encoding.Unicode.GetBytes(MD5_Crypt.GetHashStr(ResourceStrings.StringLookup.GetString(7556)));
                byte[] key = new byte[32];
                byte[] iv = new byte[16];
                Array.Copy(md5, 0, key, 0, 32);
                Array.Copy(md5, 32, iv, 0, 16);
                string stamp = Convert.ToBase64String(AES_Crypt.Encrypt(Encoding.Unicode.GetBytes(DateTime.Now.ToString(ResourceStrings.StringLookup.GetString(8884))), key, iv));
                InvoiceRecord rec = new InvoiceRecord { fplx = InvoiceType2.ZYFP, je = "100", se = "13", sLv = "0.13" };
                rec.gfmc = Convert.ToBase64String(AES_Crypt.Encrypt(Encoding.Unicode.GetBytes(stamp + ";Buyer Co"), key, iv));
                Assert.False(inv.IssueInvoice(rec));
                Assert.Equal("", rec.gfmc);
                Assert.Empty(InvoiceStore.All());
            }
        }

        /// <summary>A refused amount or tax leaves the line as it was.</summary>
        [Fact]
        public void RefusedAmountKeepsTheLine()
        {
            Invoice inv = Filled();
            Assert.False(inv.SetJe(0, null));
            Assert.Equal("100", inv.GetHjJeNotHs());
            Assert.Equal("13", inv.GetHjSe());
            // A tax too long for the line is refused and leaves the line without it.
            int second = inv.AddSpxx("Ink", "50", "0", "0.13", "5", "10", false, InvoiceCategory.ZYFP);
            Assert.False(inv.SetSe(second, "1234567890123456789"));
            Assert.Equal("13", inv.GetHjSe());
        }
    }
}
