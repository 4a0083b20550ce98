using System;
using System.Text;
using System.Xml;
using Alritec.Framework.MainForm.Wsbg;
using Alritec.FrameWork.MainForm.Wsbg;
using Xunit;

namespace Tests.Wsbg
{
    /// <summary>The server's reply to a change report written to the tax card (WsbgClientAndServer.WriteTaxcard).</summary>
    public class WriteTaxcardTests
    {
        [Fact]
        public void ServerReplyWritesTheChangedCompanyToTheTaxCard()
        {
            // Tax number and new name joined by '|'; the reply carries these bytes in Base64, and
            // the card must return the same bytes.
            byte[] record = Encoding.UTF8.GetBytes("110101200012345678|新名称有限公司");
            XmlDocument reply = new XmlDocument();
            reply.LoadXml("<RESPONSE><RETURNCODE>0000</RETURNCODE><RETURNMSG>OK</RETURNMSG><RESSJSDATA><RES_CSSDATA>"
                + Convert.ToBase64String(record) + "</RES_CSSDATA><ZS_SJS>123456</ZS_SJS><CUS_ID>client</CUS_ID></RESSJSDATA></RESPONSE>");
            try
            {
                // Cleared first, so the assertion below can only pass if WriteTaxcard sets it.
                WsbgInfo.WsbgSucessFlag = false;
                // The program keeps its one card open (another test may have closed it).
                Alritec.Framework.Plugin.Core.TaxCardFactory.CreateTaxCard();
                WsbgClientAndServer.WriteTaxcard(reply);
                Assert.True(WsbgInfo.WsbgSucessFlag);
                Assert.Equal(record, WsbgClientAndServer.taxCard.ReadCompanyInfo());
                Assert.Equal("123456", WsbgClientAndServer.zssjs);
                Assert.Equal("client", WsbgClientAndServer.ClientID);
            }
            finally
            {
                Stubs.Device.TaxDevice.Load(null);
                WsbgInfo.WsbgSucessFlag = false;
                WsbgClientAndServer.zssjs = "";
                WsbgClientAndServer.ClientID = "";
            }
        }
    }
}
