using System;
using System.Text;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core;
using Alritec.FTaxBase;
using Alritec.Fwkp.BusinessObject;
using Stubs.Device;
using Xunit;

namespace Tests.Business
{
    /// <summary>
    /// The invoice jobs that reach the tax card: issue, red invoice, compare with the card's copy.
    /// Each test starts from a freshly delivered device and leaves one behind.
    /// </summary>
    public class CardTests : IDisposable
    {
        private readonly Invoice filled;

        public CardTests()
        {
            TaxDevice.Load(null);
            filled = InvoiceTests.Fill();
        }

        public void Dispose()
        {
            filled.HardwareCardMode = false;
            TaxCardFactory.CreateTaxCard().TaxCardClose();
            TaxDevice.Load(null);
        }

        /// <summary>
        /// The record build stops where the line nature is formatted with a hidden format
        /// (string 8964): GetFpData reports the last step it reached.
        /// </summary>
        [Fact]
        public void IssueGoesUpToTheLineFormat()
        {
            filled.VersionNumber = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.True(filled.CheckInvoice(), filled.GetCode());
            Assert.Null(filled.GetFpData());
            Assert.Equal("GetFpxxBySystemControl:", filled.GetCode());
            Assert.Equal(new[] { "获取上一版本中的详细数据" }, filled.Params);
        }

        /// <summary>
        /// The red invoice is built with the header of the blue one; its line is refused because
        /// the card gives no authorised rates for special invoices (its quota entries are read
        /// with hidden separators), so the blue invoice names line 1 with the rate error.
        /// </summary>
        [Fact]
        public void BuildsTheRedInvoice()
        {
            Invoice red = filled.GetRedInvoice(false);
            Assert.Equal("Buyer Co", red.BuyerName);
            Assert.Equal("S9814", filled.GetCode());
            Assert.Equal(new[] { "1" }, filled.Params);
            Assert.Equal("0", red.GetHjJeNotHs());
            Assert.Null(red.GetRedInvoice(false));
            Assert.Equal("S8864", red.GetCode());
        }

        /// <summary>An invoice the card holds compares equal, tax numbers included; a different amount does not.</summary>
        [Fact]
        public void ComparesWithTheCardsCopy()
        {
            Alritec.FTaxBase.TaxCard card = TaxCardFactory.CreateTaxCard();
            InvCodeNum code;
            InvoiceResult result = Issue(card, out code);
            InvoiceRecord fpxx = new InvoiceRecord { fplx = InvoiceType2.ZYFP, fpdm = code.InvTypeCode, fphm = code.InvNum, dzsyh = result.InvIndex,
                kpsxh = result.InvSeqNo, kprq = result.InvDate.ToString("yyyy-MM-dd HH:mm:ss"), je = "100", se = "13",
                gfsh = "110108000000001", xfsh = card.TaxCode };
            Assert.Equal(0, filled.CompareFP(fpxx));
            fpxx.je = "101";
            Assert.Equal(-1, filled.CompareFP(fpxx));
        }

        /// <summary>Issues a special invoice of 100 + 13 to buyer 110108000000001 on the card.</summary>
        internal static InvoiceResult Issue(Alritec.FTaxBase.TaxCard card, out InvCodeNum code)
        {
            // CreateInvoice issues only while the program's invoice window is open.
            using (Form window = new Form { Text = AppResources.ResourceStrings.GetString(6710) })
            {
                window.Show();
                Application.DoEvents();
                card.GetCurrentInvCode(InvoiceType.special, 0, out code);
                card.CreateInvCipher("110108000000001", 100.0, 0.13, 13.0, "Buyer Co", code.InvTypeCode, null, InvoiceType.special, null, null);
                return card.CreateInvoice(code.InvNum, 100.0, 0.13, 13.0, "110108000000001", code.InvTypeCode, null,
                    InvoiceType.special, Encoding.UTF8.GetBytes("1|pen|10|10.00"), "pen", "", null, null);
            }
        }
    }
}
