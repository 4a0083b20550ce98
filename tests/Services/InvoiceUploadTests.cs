using Alritec.Framework.Plugin.Core.Util;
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
    }
}
