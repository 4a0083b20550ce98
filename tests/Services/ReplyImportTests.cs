using System.Linq;
using System.Xml;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Https;
using Alritec.Framework.Plugin.Core.Util;
using InvoiceStatusStore;
using TaxDeviceConfig;
using Xunit;

namespace Tests.Services
{
    public class ReplyImportTests : BackEndFixture
    {
        [Fact]
        public void InvoicesTheServerAcceptedEnterTheStatusTableUnderItsAcceptNumber()
        {
            StartServer(true);
            XmlDocument request = new XmlDocument();
            request.LoadXml("<business><Head><nsrsbh>" + TaxCardFactory.CreateTaxCard().TaxCode + "</nsrsbh><Fpsjxx>"
                + "<fpdm>1100241130</fpdm><fphm>00001001</fphm><fplx>0</fplx></Fpsjxx>"
                + "<Fpsjxx><fpdm>1100241130</fpdm><fphm>00001002</fphm><fplx>0</fplx></Fpsjxx></Head></business>");
            string text;
            Assert.Equal(0, HttpsSender.SendMsg(StringLookup.StringTable.Get(36096), request.InnerXml, out text));
            XmlDocument reply = new XmlDocument();
            reply.LoadXml(text);
            // The second invoice's list gives its number first.
            XmlNode second = reply.GetElementsByTagName("platformFpXXlist")[1];
            second.PrependChild(second.LastChild);

            Assert.True(new TaxInvoiceSync.InvoiceManager().ImportTaxCardXml(reply, request));
            var row = DataStore.InvoiceTable.Select("SJH = '00001001' and FPDM = '1100241130'").Single();
            Assert.Equal(RuntimeSettings.ProxyAddress, row["SvrFPSLH"]);
            Assert.Equal("invoice_back", row["SvrFPStatus"]);
            Assert.Single(DataStore.InvoiceTable.Select("SJH = '00001002' and FPDM = '1100241130'"));
        }

        [Fact]
        public void AnEncodedReplyKeepsItsTransportInvoiceAsThePlainOneDoes()
        {
            // The reply of the second upload path (ImportTaxCardXmlFallback): the list in Base64.
            string list = "<r><siteTransactionMsg><platformFpXXlist><platformFphm>00001003</platformFphm>"
                + "<platformFplx>11</platformFplx><platformFpDM>1100241130</platformFpDM></platformFpXXlist></siteTransactionMsg></r>";
            XmlDocument reply = new XmlDocument();
            reply.LoadXml("<r><CDATASection>" + ToolUtil.ToBase64String(ToolUtil.GetBytes(list)) + "</CDATASection></r>");

            new InvoiceXml.InvoiceXmlHandler().ImportEncodedInvoices(reply, "A1");
            Assert.Single(DataStore.InvoiceTable.Select("SJH = '00001003' and FPDM = '1100241130'"));
        }
    }
}
