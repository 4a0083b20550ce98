using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core;
using Alritec.FTaxBase;
using Stubs.Device;
using Xunit;

namespace Tests.TaxCard
{
    /// <summary>The tax-card jobs through TaxCard as the program calls it, against the device stand-in.</summary>
    public class TaxCardTests : IDisposable
    {
        private readonly TaxDevice device;
        private readonly Alritec.FTaxBase.TaxCard card;

        public TaxCardTests()
        {
            device = TaxDevice.Load(null);
            card = TaxCardFactory.CreateTaxCard();
        }

        public void Dispose()
        {
            card.TaxCardClose();
        }

        /// <summary>The login reads the card information with its segment block and invoice-type records.</summary>
        [Fact]
        public void OpenReadsTheCardAndCloseEndsTheSession()
        {
            Assert.Equal(DrvState.dsOpen, card.GetDriverState());
            Assert.Equal(0, card.RetCode);
            Assert.Equal(5, card.StateInfo.InvTypeInfo.Count);
            Assert.True(card.TaxCardClose());
            Assert.Equal(DrvState.dsClose, card.GetDriverState());
        }

        [Fact]
        public void ReadsStateClockTaxpayerAndQuota()
        {
            TaxStateInfo state = card.GetStateInfo(false);
            Assert.Equal(5, state.InvTypeInfo.Count);
            Assert.Equal(1, state.IsRepReached);
            Assert.Equal(device.Clock, card.GetCardClock());
            Assert.Equal("110101200012345678", card.TaxCode);
            Assert.StartsWith("1101000000", card.RegionCode);
            Assert.Equal("Test Trading Co.", card.Corporation);
            Assert.Equal(0, card.Machine);
            Assert.Equal(100000, card.StateInfo.InvLimit);
            Assert.Equal("1", card.SQInfo.NSRXZ);
            Assert.Equal(72u, card.SQInfo.LXKPTIME);
        }

        [Fact]
        public void ReadsTheCurrentInvoiceCodeAndNumber()
        {
            card.GetCurrentInvCode(InvoiceType.special, 0, out InvCodeNum code);
            Assert.Equal("1100241130", code.InvTypeCode);
            Assert.Equal("00001001", code.InvNum);
            Assert.Equal("1050", code.EndNum);
            card.GetCurrentInvCode(InvoiceType.common, 0, out code);
            Assert.Equal("1100241160", code.InvTypeCode);
        }

        [Fact]
        public void ReadsReturnsAndAllotsInvoiceStock()
        {
            Assert.Equal(2, card.GetInvStock().Count);
            Assert.True(card.InvReturn(1, AppResources.Strings.tPlKJsqhDr(5036)));
            Assert.Single(card.GetInvStock());
            Assert.True(card.InvAllot(0, "1100241131", 5001, ""));
            List<InvVolumeApp> stock = card.GetInvStock();
            Assert.Equal("1100241131", stock[1].TypeCode);
            Assert.Equal(25u, stock[1].Number);
        }

        /// <summary>The common invoice's limit, once read, is still known when its stock is gone.</summary>
        [Fact]
        public void CommonInvoiceLimitIsTheOneReadForIt()
        {
            card.GetCurrentInvCode(InvoiceType.special);
            card.GetCurrentInvCode(InvoiceType.common);
            Assert.True(card.InvReturn(1, AppResources.Strings.tPlKJsqhDr(5036)));
            Assert.Equal(100000, card.GetInvLimit(InvoiceType.common));
        }

        [Fact]
        public void IssuesAnInvoiceAndReadsItBack()
        {
            // CreateInvoice issues only while the program's invoice window is open.
            using (Form window = new Form { Text = AppResources.ResourceStrings.GetString(6710) })
            {
                window.Show();
                Application.DoEvents();
                IssueAndReadBack();
            }
        }

        [Fact]
        public void IssuesAnInvoiceWithoutDetail()
        {
            using (Form window = new Form { Text = AppResources.ResourceStrings.GetString(6710) })
            {
                window.Show();
                Application.DoEvents();
                card.GetCurrentInvCode(InvoiceType.special, 0, out InvCodeNum code);
                card.CreateInvoice(code.InvNum, 100.0, 0.13, 13.0, "110108000000001", code.InvTypeCode, null,
                    InvoiceType.special, null, "pen", "", null, null);
                Assert.Equal(0, card.RetCode);
            }
        }

        private void IssueAndReadBack()
        {
            card.GetCurrentInvCode(InvoiceType.special, 0, out InvCodeNum code);
            string cipher = card.CreateInvCipher("110108000000001", 100.0, 0.13, 13.0, "Buyer Ltd.", code.InvTypeCode, null, InvoiceType.special, null, null);
            InvoiceResult result = card.CreateInvoice(code.InvNum, 100.0, 0.13, 13.0, "110108000000001", code.InvTypeCode, null,
                InvoiceType.special, Encoding.UTF8.GetBytes("1|pen|10|10.00"), "pen", "", null, null);
            Assert.Equal(0, card.RetCode);
            Assert.Equal(cipher, result.InvCipher);
            Assert.Equal("1", result.InvIndex);

            InvDetail detail = card.QueryInvInfo(code.InvTypeCode, 1001, result.InvIndex, result.InvSeqNo, result.InvDate);
            Assert.Equal(100.0, detail.Amount);
            Assert.Equal(13.0, detail.Tax);
            Assert.Equal(result.InvVerify, Encoding.ASCII.GetString(detail.SignBuffer));
            Assert.Equal(1, card.GetInvCount(result.InvDate.Year, result.InvDate.Month));
            Assert.Equal(1001u, card.GetInvDetail(0).InvNo);
            Assert.True(TaxCardManager.GetInstance(card).VerifyDeviceRecord(code.InvTypeCode, code.InvNum, 0, 1));
        }

        [Fact]
        public void ReportsAndTotalsTheTaxPeriod()
        {
            Assert.Equal(RepResult.rrSuccess, card.TaxReport(0, 0, 0, "", out TaxReportResult report));
            Assert.Equal("20240315", report.ReportDate);
            Assert.Equal("2024-04-15", card.GetCSDate(0)[1]);
            Assert.Equal(RepResult.rrSuccess, card.TaxTotal());
        }

        [Fact]
        public void SetsTheClockAndThePasswordButNotWithAWrongOldOne()
        {
            Assert.Equal(SetPWResult.oldPwError, card.SetCardPassword("9999", "1234"));
            Assert.Equal("", device.Data.Password);
            DateTime clock = new DateTime(2024, 3, 16, 10, 0, 0);
            card.SetCardClock(clock);
            Assert.Equal(clock, card.GetCardClock());
            Assert.Equal(SetPWResult.success, card.SetCardPassword("", "1234"));
            Assert.Equal("1234", device.Data.Password);
        }

        [Fact]
        public void MovesOilStockToTheReportDisk()
        {
            card.ReturnOilInventoryToBSP(new List<OilInventoryItem> { new OilInventoryItem("1001", "20.5") });
            Assert.Equal(0, card.RetCode);
            Assert.Equal(100m, card.SearchOilInventory()["1001"].Value);
            Assert.Equal(20.5m, card.SearchOilFromBSP()["1001"].Value);
        }

        [Fact]
        public void RefusesANegativeReturnLargerThanTheStock()
        {
            card.ReturnOilInventoryToBSP(new List<OilInventoryItem> { new OilInventoryItem("1001", "-200") });
            Assert.Equal(12014, card.RetCode);
            Assert.Equal(120.5m, card.SearchOilInventory()["1001"].Value);
        }
    }
}
