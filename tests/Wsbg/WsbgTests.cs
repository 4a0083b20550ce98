using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Alritec.Framework.MainForm.Wsbg;
using Alritec.FrameWork.MainForm.Wsbg;
using TaxChange;
using Xunit;

namespace Tests.Wsbg
{
    /// <summary>
    /// The certificate jobs (TaxChange.TaxCgUtils as MainForm/Wsbg calls it) against the device and
    /// certificate-driver stand-ins.
    /// </summary>
    public class WsbgTests
    {
        private const string Pin = "88888888";

        /// <summary>Texts of the message boxes closed while a test ran (the driver's refusal is shown once per run).</summary>
        private static readonly List<string> Messages = new List<string>();

        /// <summary>Closes each message box that opens while it runs, noting its text.</summary>
        private sealed class MessageCloser : IDisposable
        {
            private volatile bool stop;
            private readonly Thread thread;

            public MessageCloser()
            {
                thread = new Thread(() =>
                {
                    while (!stop)
                    {
                        try
                        {
                            foreach (Form form in Application.OpenForms)
                            {
                                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                                if (text != null && form.Visible)
                                {
                                    lock (Messages)
                                    {
                                        Messages.Add((string)text.GetValue(form));
                                    }
                                    form.BeginInvoke(new Action(form.Close));
                                }
                            }
                        }
                        catch (InvalidOperationException)
                        {
                        }
                        Thread.Sleep(50);
                    }
                }) { IsBackground = true };
                thread.Start();
            }

            public void Dispose()
            {
                stop = true;
                thread.Join();
            }
        }

        [Fact]
        public void ReadsTheCertificateAndSignsThroughTheDriver()
        {
            using (new MessageCloser())
            {
                TCCertInfo cert = TaxCgUtils.GetCertDetail(Pin, "client", "secret");
                lock (Messages)
                {
                    Assert.Contains(Messages, m => m.StartsWith("接口应用未授权使用："));
                }
                Assert.Equal("110101200012345678", cert.Nsrsbh);
                Assert.Equal("张三", cert.UserName);
                Assert.Equal("ZS0001-620", cert.UserID);
                Assert.Equal("661234567890", cert.DeviceID);
                Assert.Equal(DateTime.UtcNow.AddDays(1825).ToString("yyyyMMdd"), cert.EndDate);

                Assert.Equal(0, TaxCgUtils.ReSignCertData(Pin, 2, cert, "token", "url", "key", out string packed, out string signed));
                Assert.NotEmpty(Convert.FromBase64String(packed));
                Assert.Equal(256, Convert.FromBase64String(signed.Replace("%2B", "+")).Length);

                Assert.NotEqual(0, TaxCgUtils.ReSignCertData("1", 2, cert, "token", "url", "key", out packed, out signed));
                Assert.Equal("", signed);
            }
        }

        [Fact]
        public void CertificateReportIsSignedWithTheCertificatePin()
        {
            using (new MessageCloser())
            {
                WsbgClientAndServer.userPinAgin = Pin;
                try
                {
                    XmlDocument report = WsbgClientAndServer.FormXMLByModel_ZS(new BGXXModel(), new List<FpModel>());
                    Assert.Equal("1", report.GetElementsByTagName("SGKJID")[0].InnerText);
                    Assert.NotEmpty(report.GetElementsByTagName("SGDATA")[0].InnerText);
                    Assert.NotEmpty(report.GetElementsByTagName("ENVELOPE")[0].InnerText);
                }
                finally
                {
                    WsbgClientAndServer.userPinAgin = "";
                }
            }
        }

        /// <summary>The report disk's member number is empty when the disk's number list is not three comma-separated parts.</summary>
        [Fact]
        public void ReportDiskMemberNumberIsEmptyWithoutACommaList()
        {
            Stubs.Device.TaxDevice.Load(null);
            Assert.Equal("", WsbgClientAndServer.getBSPbh());
        }
    }
}
