using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Fwkp.BusinessObject;
using Xunit;

namespace Tests.Services
{
    public class InvoiceUploadTests : BackEndFixture
    {
        [Fact]
        public void AForcedUploadRunsOnlyWhenTheServerAnswers()
        {
            // As on closing: UploadIfOnline(true, false). The pending count then comes from a
            // hidden SQL statement, so the run finds nothing to send and ends completed.
            PropertyUtil.SetValue("TaxServerUrl", "http://127.0.0.1:9/");
            var offline = new InvoiceUpload.InvoiceUploader();
            offline.UploadIfOnline(true, false);
            Assert.False(offline.HasFailed());

            StartServer(true);
            var online = new InvoiceUpload.InvoiceUploader();
            online.UploadIfOnline(true, false);
            Assert.True(online.HasFailed());
            Assert.Empty(Server.Received);
        }

        [Fact]
        public void AnInvoiceWithoutPayeeStillGetsItsDetailNode()
        {
            // The detail batches (BuildDetailXml) take one node per invoice from BuildInvoiceNode.
            var builder = new InvoiceXml.InvoiceXmlHandler();
            object[] args = { new Alritec.Fwkp.BusinessObject.InvoiceRecord { skr = null }, new XmlDocument() };
            var node = (XmlNode)builder.GetType().GetMethod("BuildInvoiceNode", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(builder, args);
            Assert.Equal("", node["PH"].InnerText);
        }

        [Fact]
        public void AnInvoiceBatchThatCannotBeBuiltIsNotHandedOnHalfBuilt()
        {
            // The invoice batches (BuildInvoiceXml) of ReconcileInvoices: an invoice without
            // detail lines fails its batch, which ends the run with false.
            var builder = new InvoiceXml.InvoiceXmlHandler();
            var invoices = new List<InvoiceRecord> { new InvoiceRecord { fpdm = "1100241130", fphm = "00001001", Mxxx = null } };
            var build = builder.GetType().GetMethod("BuildInvoiceXml", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(List<InvoiceRecord>) }, null);
            Assert.Throws<TargetInvocationException>(() => build.Invoke(builder, new object[] { invoices }));
        }
    }
}
