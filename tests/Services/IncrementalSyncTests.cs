using System.Linq;
using InvoiceStatusRecords;
using TaxDeviceConfig;
using Xunit;

namespace Tests.Services
{
    public class IncrementalSyncTests : BackEndFixture
    {
        private void AddPending(string slh)
        {
            new TaxInvoiceSync.InvoiceManager().SaveInvoiceRecord(new InvoiceRecord
            {
                FPNO = "00001001", FPDM = "1100241130", Fplx = "0", FPSLH = slh, FPStatus = "00",
                FpUploadTime = "", FPSQHRecieveTime = "", FpKPJH = "0", FpNSRSBH = "", FpSBBH = "", DZSYH = ""
            }, InvoiceStatusActions.RecordAction.Insert);
        }

        [Fact]
        public void PendingAcceptNumbersAreSentAndARefusalIsRecorded()
        {
            // The server does not know the taxpayer, so the upload is refused.
            StartServer(false);
            AddPending("SLH0001");
            new XmlUpload.XmlUploader().UploadAll();

            // Single requires exactly one message, sent for the one pending record.
            var sent = Server.Received.Single();
            Assert.Equal("InvoiceUpLoad", sent.Key);
            Assert.Contains("<j3rrtnc64r>SLH0001</j3rrtnc64r>", sent.Value);
            // The refusal is recorded in CertificatePath as its message text, with nothing after
            // the colon.
            Assert.Equal("金税盘服务器接受失败，返回码为：", RuntimeSettings.CertificatePath);
        }
    }
}
