using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.MessageDlg.Model;
using TaxErrorReport;
using Xunit;

namespace Tests.Pieces
{
    public class TaxErrorPanelTests
    {
        [Fact]
        public void ErrorReportXmlOfAnError()
        {
            // OpSystem has padding on both sides, and the OS element must hold it trimmed.
            Fwsk_ErrInfo info = new Fwsk_ErrInfo
            {
                OpSystem = " Linux ",
                ErrCode = "09D103",
                FuncCode = "0",
                ErrDesride = "发票号码不连续",
                Reason = "卷票用完",
                Step = "重新领购",
                Name = "张三",
                MachCount = "1",
            };
            TaxErrorPanel panel = new TaxErrorPanel();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(panel.BuildErrorXml(info));

                Assert.Equal("Linux", doc.SelectSingleNode("/XmlRoot/STARTUP_ENVIRONMENT/OS").InnerText);
                Assert.Equal("DSK", doc.SelectSingleNode("/XmlRoot/ELEMENT_PLUGIN/TERMINAL_TYPE").InnerText);
                // Building the XML also sets MachineInfo on the info object it was given.
                Assert.Equal("DSK", info.MachineInfo);
                Assert.Equal("09D103", doc.SelectSingleNode("/XmlRoot/ERROR_INFO/ERROR_NUMBER").InnerText);
                // FuncCode "0" leaves the FUNCTION element out; "12" below puts it in.
                Assert.Null(doc.SelectSingleNode("/XmlRoot/ERROR_INFO/FUNCTION"));
                Assert.Equal("卷票用完", doc.SelectSingleNode("/XmlRoot/ERROR_INFO/ERROR_REASON").InnerText);
                Assert.Equal("张三", doc.SelectSingleNode("/XmlRoot/PROCESSING_RESULT/FEEDBACK_INFORMATION/CONTACT").InnerText);
                string taxCode = TaxCardFactory.CreateTaxCard().TaxCode;
                Assert.NotEmpty(taxCode);
                // The signature is MD5 over the tax code plus a fixed suffix in Encoding.Default,
                // as uppercase hex without dashes: "0A-1B" becomes "0A1B".
                string md5 = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.Default.GetBytes(taxCode + "<SIGNATURE_SALT>"))).Replace("-", "");
                Assert.Equal(md5, doc.SelectSingleNode("/XmlRoot/SIGNATURE/MD5").InnerText);

                info.FuncCode = "12";
                doc.LoadXml(panel.BuildErrorXml(info));
                Assert.Equal("12", doc.SelectSingleNode("/XmlRoot/ERROR_INFO/FUNCTION").InnerText);

                // A field left null fails the build; the error is handled and nothing is returned.
                info.Reason = null;
                Assert.Equal(string.Empty, panel.BuildErrorXml(info));
            }
            finally
            {
                panel.Dispose();
                // Closes the card that the panel and this test opened through the factory.
                TaxCardFactory.CreateTaxCard().TaxCardClose();
            }
        }
    }
}
