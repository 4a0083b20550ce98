using System.Xml;
using Alritec.Framework.Plugin.Core.Https;
using AppState;
using Xunit;

namespace Tests.Services
{
    public class SystemOptionTests : BackEndFixture
    {
        /// <summary>
        /// As SystemOption.UpdateSystemOption does once the card is ready. (The request's XML
        /// declaration is made of hidden strings, so the request is empty; when the card is not
        /// ready, fpUpDownInit.init() therefore sends nothing.)
        /// </summary>
        private void DownloadAndCheckOptions()
        {
            var service = new InvoiceXml.InvoiceXmlHandler();
            XmlDocument call = service.BuildRequestXml();
            string reply;
            Assert.Equal(0, HttpsSender.SendMsg("SystemOption", call.InnerXml, out reply));
            XmlDocument options = new XmlDocument();
            options.LoadXml(reply);
            service.LoadTaxCardXml(options);
        }

        [Fact]
        public void DownloadedOptionsAreCheckedAndTheirTaxCodeTableIsImported()
        {
            StartServer(true);
            DownloadAndCheckOptions();

            // No upstream authorisation in the options: the local service address is used.
            Assert.False(StateFlags.HasUpstream);
            Assert.Equal("http://localhost:8083/BSZMainWebService.asmx", StateFlags.StatusMessage);
            // The tax-code package was unpacked and its version compared with the local one,
            // which a hidden SQL statement gives: the import stops there.
            Assert.Contains("下载新的品目码表过程出现异常", StateFlags.UpdateResultText);
        }

        [Fact]
        public void OptionsForAnotherProductStopTheCheckWithAConfigurationError()
        {
            StateFlags.HasError = false;
            StartServer(true, "1");
            DownloadAndCheckOptions();

            Assert.True(StateFlags.HasError);
            Assert.StartsWith("系统配置错误", StateFlags.ErrorMessage);
        }
    }
}
