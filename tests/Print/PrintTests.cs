using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;
using Newtonsoft.Json;
using PrintBusiness;
using Stubs.Printing;
using Xunit;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;

namespace Tests.Print
{
    public class PrintTests : IDisposable
    {
        private readonly string outFolder = Path.Combine(Path.GetTempPath(), "PrintOut" + Guid.NewGuid().ToString("N"));
        private readonly string savedFolder = ImagePrinter.OutputFolder;

        public PrintTests()
        {
            ImagePrinter.OutputFolder = outFolder;
        }

        public void Dispose()
        {
            ImagePrinter.OutputFolder = savedFolder;
            if (Directory.Exists(outFolder)) Directory.Delete(outFolder, true);
        }

        internal static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void PrintFP_PrintsTheInvoicesOfTheRequest()
        {
            string request = JsonConvert.SerializeObject(new CloudFpxx
            {
                batchFlag = "1",
                type = "Print_FP",
                content = new[]
                {
                    new InvoiceData { fpdm = "044031900111", fphm = "00000001", buyerName = "A", detail = new List<detail> { new detail { goodsName = "pen", number = 2, price = 1.5m } } },
                    new InvoiceData { fpdm = "044031900111", fphm = "00000002", buyerName = "B" },
                },
            });

            NPrint.PrintResult result = JsonConvert.DeserializeObject<NPrint.PrintResult>(NPrint.BaseInterface.PrintFP(request));

            Assert.True(result.Result, result.ResultMsg);
            Assert.Equal(2, Directory.GetFiles(outFolder, "Print_FP_044031900111_00000001_*.png").Length);
        }

        [Theory]
        [InlineData("{\"type\":\"Print_FP\",\"content\":[{\"fphm\":", "打印失败")]
        [InlineData("{\"type\":\"Print_XX\",\"content\":[{\"fphm\":\"1\"}]}", "打印类型错误")]
        [InlineData("{\"type\":\"Print_FP\",\"content\":[]}", "没有要打印的发票")]
        public void PrintFP_ReportsABadRequest(string request, string message)
        {
            NPrint.PrintResult result = JsonConvert.DeserializeObject<NPrint.PrintResult>(NPrint.BaseInterface.PrintFP(request));

            Assert.False(result.Result);
            Assert.StartsWith(message, result.ResultMsg);
            Assert.False(Directory.Exists(outFolder));
        }

        [Theory]
        [InlineData("10", "Preview_FP_10_000_1.png")]
        [InlineData("15", "Preview_FP_15_003_1.png")]
        [InlineData("99", "Preview_QD_10_000_1.png")]
        [InlineData("94", "Preview_HZFPSQD_pl_1.png")]
        [InlineData("77", null)]
        public void CreateIP_PreviewsByInvoiceType(string tag, string page)
        {
            new PrintModel().create_IP(tag, "header", "line1\nline2");

            Assert.Equal(page, Directory.Exists(outFolder) ? Path.GetFileName(Directory.GetFiles(outFolder).Single()) : null);
        }

        [Fact]
        public void CreateIP_ShowsNoPreviewInTheZzsnsrEdition()
        {
            POSTAX.BaseDataConfig.MakeInvoiceVersion = POSTAX.POSInvoicePublic2.XTVERSIONTAG.ZZSNSR_VERSIONTAG;
            try
            {
                new PrintModel().create_IP("10", "header", "data");
            }
            finally
            {
                POSTAX.BaseDataConfig.MakeInvoiceVersion = POSTAX.POSInvoicePublic2.XTVERSIONTAG.NONE;
            }
            Assert.False(Directory.Exists(outFolder));
        }

        [Fact]
        public void SetFont_ChoosesAnInstalledFontAndDotMatrixOutput()
        {
            ClassSet.SetFont();

            Assert.Contains(FontFamily.Families, f => f.Name == FontSetupUtil.FontName);
            Assert.Equal(TextRenderingHint.SingleBitPerPixelGridFit, FontSetupUtil.TextHint);
        }

        [Fact]
        public void DesAndAesHelpers_DecryptWhatTheyEncrypt()
        {
            Assert.Equal("开票 123", PrintBusiness.DESEncryptHelper.Decrypt(PrintBusiness.DESEncryptHelper.Encrypt("开票 123")));
            Assert.Equal("NO", PrintBusiness.DESEncryptHelper.Encrypt(""));
            Assert.Equal("{\"key\":\"k1\"}", EncryptClassKey.AesDecrypt(EncryptClassKey.AesEncrypt("{\"key\":\"k1\"}", "0123456789abcdef"), "0123456789abcdef"));
            Assert.Equal("k1", EncryptClassKey.AesDecryptForJson(EncryptClassKey.AesEncrypt("{\"key\":\"k1\"}", "0123456789abcdef"), "0123456789abcdef"));
            Assert.Equal("abc", LogEncryptAndDecrypt.DESEncryptHelper.Decrypt(LogEncryptAndDecrypt.DESEncryptHelper.Encrypt("abc")));
        }

        [Fact]
        public void LogDes_KeepsItsKeyAfterLogout()
        {
            string cipher = LogEncryptAndDecrypt.DESEncryptHelper.Encrypt("abc");
            MainEntry.bLoginOut = true;
            try
            {
                Assert.Equal("abc", LogEncryptAndDecrypt.DESEncryptHelper.Decrypt(cipher));
                Assert.Equal("abc", LogEncryptAndDecrypt.DESEncryptHelper.Decrypt(cipher));
            }
            finally
            {
                MainEntry.bLoginOut = false;
            }
        }

        [Fact]
        public void RestfulPost_SendsJsonAndReturnsTheReply()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                listener.BeginGetContext(ar =>
                {
                    HttpListenerContext c = listener.EndGetContext(ar);
                    string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                    byte[] reply = Encoding.UTF8.GetBytes(c.Request.ContentType + "|" + body);
                    c.Response.OutputStream.Write(reply, 0, reply.Length);
                    c.Response.Close();
                }, null);

                Assert.Equal("application/json;charset=UTF-8|{\"a\":1}", PrintBusiness.RestfulManage.Post(url + "x", "{\"a\":1}"));
            }
            Assert.NotEqual("", PrintBusiness.RestfulManage.Post(url + "x", "{}"));
        }

        [Theory]
        [InlineData(false, "安装最新版本发生异常")]
        [InlineData(true, "安装包校验失败")]
        public void CheckUpdate_DownloadsTheNewVersionAndChecksItsMd5(bool spoilMd5, string logged)
        {
            string settings = Path.Combine(Application.StartupPath, "NPrintLocal.config");
            string saved = File.ReadAllText(settings);
            string package = Path.Combine(Application.StartupPath, "update");
            MemoryAppender log = new MemoryAppender();
            using (UpdateServer server = new UpdateServer(FreePort(), "9.9.9.9", Encoding.UTF8.GetBytes("package")))
            using (NPrint.FileDownloadForm form = new NPrint.FileDownloadForm())
            using (System.Windows.Forms.Timer clickOk = new System.Windows.Forms.Timer { Interval = 100 })
            {
                try
                {
                    File.WriteAllText(settings, saved.Replace("http://127.0.0.1:8070", server.Url));
                    if (spoilMd5) server.Md5sum = "0123456789abcdef0123456789abcdef";
                    NPrint.LogHelper.LogManage.Info("update test");
                    ((Hierarchy)LogManager.GetRepository()).Root.AddAppender(log);
                    clickOk.Tick += (s, e) => { foreach (Form f in Application.OpenForms.OfType<NPrint.MsgForm>().ToList()) f.DialogResult = DialogResult.OK; };
                    clickOk.Start();
                    IntPtr handle = form.Handle;

                    form.CheckUpdate();
                    for (int i = 0; i < 1500 && !log.GetEvents().Any(e => e.RenderedMessage.StartsWith(logged)); i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }

                    Assert.Contains(log.GetEvents(), e => e.RenderedMessage.StartsWith(logged));
                    Assert.Equal("package", File.ReadAllText(Path.Combine(package, "NPrintSetup.msi")));
                }
                finally
                {
                    ((Hierarchy)LogManager.GetRepository()).Root.RemoveAppender(log);
                    File.WriteAllText(settings, saved);
                    if (Directory.Exists(package)) Directory.Delete(package, true);
                }
            }
        }

        [Fact]
        public void CheckUpdate_SurvivesAVersionReplyThatIsNotJson()
        {
            string settings = Path.Combine(Application.StartupPath, "NPrintLocal.config");
            string saved = File.ReadAllText(settings);
            string url = "http://127.0.0.1:" + FreePort();
            MemoryAppender log = new MemoryAppender();
            using (HttpListener listener = new HttpListener())
            using (NPrint.FileDownloadForm form = new NPrint.FileDownloadForm())
            {
                listener.Prefixes.Add(url + "/");
                listener.Start();
                listener.BeginGetContext(ar =>
                {
                    HttpListenerContext c = listener.EndGetContext(ar);
                    byte[] reply = Encoding.UTF8.GetBytes("<html>busy</html>");
                    c.Response.OutputStream.Write(reply, 0, reply.Length);
                    c.Response.Close();
                }, null);
                try
                {
                    File.WriteAllText(settings, saved.Replace("http://127.0.0.1:8070", url));
                    NPrint.LogHelper.LogManage.Info("update test");
                    ((Hierarchy)LogManager.GetRepository()).Root.AddAppender(log);

                    form.CheckUpdate();
                    for (int i = 0; i < 1000 && !log.GetEvents().Any(e => e.RenderedMessage == "获取版本为null"); i++)
                    {
                        Thread.Sleep(10);
                    }

                    Assert.Contains(log.GetEvents(), e => e.RenderedMessage == "获取版本为null");
                }
                finally
                {
                    ((Hierarchy)LogManager.GetRepository()).Root.RemoveAppender(log);
                    File.WriteAllText(settings, saved);
                }
            }
        }

        /// <summary>The installer is started (here it is missing, which is logged) only after a whole download.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PrintCheckUpdate_DownloadsTheUpdateAndClosesItsWindow(bool served)
        {
            string settings = Path.Combine(Application.StartupPath, "HttpServer.exe.config");
            string saved = File.ReadAllText(settings);
            string folder = Path.Combine(Application.StartupPath, "Update");
            MemoryAppender log = new MemoryAppender();
            using (UpdateServer server = new UpdateServer(FreePort(), "9.9.9.9", Encoding.UTF8.GetBytes("package")))
            using (System.Windows.Forms.Timer clickOk = new System.Windows.Forms.Timer { Interval = 100 })
            {
                try
                {
                    File.WriteAllText(settings, saved.Replace("http://127.0.0.1:8070", server.Url));
                    if (!served) server.Package = null;
                    global::Print.LogHelper.LogManage.Info("update test");
                    ((Hierarchy)LogManager.GetRepository()).Root.AddAppender(log);
                    global::Print.FileDownloadForm form = new global::Print.FileDownloadForm();
                    IntPtr handle = form.Handle;
                    clickOk.Tick += (s, e) => { foreach (Form f in Application.OpenForms.OfType<global::Print.MsgForm>().ToList()) f.DialogResult = DialogResult.OK; };
                    clickOk.Start();

                    form.CheckUpdate();
                    for (int i = 0; i < 1000 && !form.IsDisposed; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }

                    Assert.True(form.IsDisposed);
                    Assert.Equal(served, log.GetEvents().Any(e => e.RenderedMessage.StartsWith("update exception")));
                    if (served) Assert.Equal("package", File.ReadAllText(Path.Combine(folder, "update.rar")));
                }
                finally
                {
                    ((Hierarchy)LogManager.GetRepository()).Root.RemoveAppender(log);
                    File.WriteAllText(settings, saved);
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void CloudReport_GetsAKeyAndReportsStatus()
        {
            using (ReportServer server = new ReportServer(FreePort(), "0123456789abcdef"))
            {
                PrintBusiness.Config.SecretKey = server.Url + "/key";
                PrintBusiness.Config.report = server.Url;
                string sskey = PrintBusiness.RestfulManage.PostKey("guid-1", "0123456789abcdef", "server-1");

                Assert.Equal(16, sskey.Length);
                Assert.Equal("", PrintBusiness.RestfulManage.ReportId(sskey, "guid-1", new Rdata { clientVersion = "1.0", onlineStatus = "1", imid = "m1" }));
                Assert.Equal("1", PrintBusiness.RestfulManage.ReportResult(sskey, "guid-1", new List<Rsdata> { new Rsdata { invoiceId = "i1", printStatus = "2" } }));
                Assert.StartsWith("上报失败", PrintBusiness.RestfulManage.ReportId(sskey, "guid-2", new Rdata()));
                Assert.Contains("\"printStatus\":\"2\"", server.Reports[1]);
            }
        }
    }
}
