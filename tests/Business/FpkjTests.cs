using System;
using System.Collections.Generic;
using System.IO;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.FTaxBase;
using Alritec.Fwkp.Fpkj.Form.FPCX;
using Alritec.Fwkp.BusinessObject;
using Alritec.Fwkp.Fpkj.DKFPPLXZ;
using Alritec.Fwkp.Fpkj.Form.FPFZ;
using Alritec.Fwkp.Fpkj.Form.FPZF;
using Stubs.Device;
using Xunit;

namespace Tests.Business
{
    public class FpkjTests
    {
        [Fact]
        public void TaxCancelVoidsAnIssuedInvoice()
        {
            using (TempStore store = new TempStore())
            {
                store.Issued("1001");
                TaxCancelCom.TaxCancelCom com = new TaxCancelCom.TaxCancelCom();
                // The arguments are "0", the invoice code, the invoice number and the reason. The
                // result is the text "true", not a bool.
                Assert.Equal("true", com.TaxCancel(new string[] { "0", "1100241130", "1001", "wrong buyer" }));
                Assert.True(InvoiceStore.Find("1100241130", "1001").zfbz);
                // Voiding an invoice that is already voided, or one that is not in the store,
                // answers with text starting "false-".
                Assert.StartsWith("false-", com.TaxCancel(new string[] { "0", "1100241130", "1001", "again" }));
                Assert.StartsWith("false-", com.TaxCancel(new string[] { "0", "1100241130", "9999", "none" }));
            }
        }

        [Fact]
        public void AutoImportStartsAndStops()
        {
            // Alritec.Fwkp.Fptk is loaded into the domain before the auto-import calls are made.
            System.Reflection.Assembly.Load("Alritec.Fwkp.Fptk");
            TaxCancelCom.TaxCancelCom com = new TaxCancelCom.TaxCancelCom();
            Assert.Equal("开启自动导入", com.StartAutoImport("ZYFP"));
            Assert.Equal("停止自动导入", com.ExitAutoImport());
        }

        /// <summary>
        /// The invoice-management page's functions (plug-in XML) open the screens, which list the stored invoices;
        /// the query screen opens on the card clock's month (here not the computer's), with the special invoice's headers.
        /// </summary>
        [Fact]
        public void ScreensShowIssuedInvoices()
        {
            using (TempStore store = new TempStore())
            {
                // The card clock runs six months ahead, and Issued dates records by that clock, so
                // only the card's month can hold them.
                TaxDevice.Load(null).Clock = DateTime.Now.AddMonths(6);
                store.Issued("1001");
                InvoiceRecord voided = store.Issued("1002");
                voided.zfbz = true;
                // The voided flag is saved back, so the store holds one live invoice and one
                // voided one.
                InvoiceStore.Save(voided);
                // The plug-in folder is found three levels above the test binaries.
                PlugIn.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../Alritec/Plugins"));
                using (FaPiaoChaXun query = Assert.IsType<FaPiaoChaXun>(PlugIn.FindFunction("S7724").CreateObject()))
                {
                    Assert.Equal(2, query.Grid.Rows.Count);
                    Assert.Equal("购方名称", query.Grid.Columns["GFMC"].HeaderText);
                }
                using (FaPiaoChaXun_FPFZ list = Assert.IsType<FaPiaoChaXun_FPFZ>(PlugIn.FindFunction("S6628").CreateObject()))
                {
                    // The copy list also counts the voided invoice.
                    Assert.Equal(2, list.GridRows.Count);
                }
                using (FaPiaoZuoFei_YiKai voidForm = Assert.IsType<FaPiaoZuoFei_YiKai>(PlugIn.FindFunction("S6674").CreateObject()))
                {
                    List<Dictionary<string, object>> rows = voidForm.GridRows;
                    Assert.Single(rows);
                    // Only the live invoice 1001 can still be voided. The grid holds its number as
                    // an int, not as the stored text "1001".
                    Assert.Equal(1001, rows[0][LocalizationHelper.LocalizedStrings.GetString(142)]);
                }
                // Reloading gives later tests a device whose clock is no longer moved.
                TaxDevice.Load(null);
                TaxCardFactory.CreateTaxCard().GetCardClock();
            }
        }

        /// <summary>The month's invoices are read back after the card's count of them.</summary>
        [Fact]
        public void BatchDownloadStoresTheCardsInvoices()
        {
            using (TempStore store = new TempStore())
            {
                TaxDevice.Load(null);
                Alritec.FTaxBase.TaxCard card = TaxCardFactory.CreateTaxCard();
                CardTests.Issue(card, out InvCodeNum code);
                // Code holds the second issue's code. The asserts below show that this issue got
                // number 1002.
                CardTests.Issue(card, out code);
                // The command is offered only to a card in server mode; the stand-in card is local.
                Assert.False(new Entry().IsValid());
                // Both issued invoices come down on the first run. A second run stores nothing
                // new, because the invoices are already in the store.
                Assert.Equal(2, new InvoiceDownloader().Download());
                Assert.Equal("1002", InvoiceStore.Find(code.InvTypeCode, "1002").fphm);
                Assert.Equal(0, new InvoiceDownloader().Download());
                TaxDevice.Load(null);
            }
        }
    }
}
