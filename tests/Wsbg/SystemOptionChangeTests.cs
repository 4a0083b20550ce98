using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Alritec.Framework.MainForm.UpDown;
using Alritec.Framework.MainForm.Wsbg;
using Alritec.Framework.Plugin.Core.Https;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.FrameWork.MainForm.Wsbg;
using Stubs.TaxServer;
using Xunit;

namespace Tests.Wsbg
{
    /// <summary>
    /// The system-option download (SystemOption's worker) with the change list of the server's reply:
    /// parsed by WsbgClientAndServer.AnalyzeFromServer_BGXX_QYCSTB and shown in WsbgStartForm.
    /// </summary>
    public class SystemOptionChangeTests : IDisposable
    {
        /// <summary>A new company name and two invoice limits.</summary>
        private const string Changes = "<BD><SYNCNSRMC>新名称有限公司</SYNCNSRMC><NSRMC_OLD>Test Trading Co.</NSRMC_OLD>"
            + "<FPXX><FPZL><FPZLDM>012</FPZLDM><DZZGKPED>10000</DZZGKPED><LXKPSX>72</LXKPSX><LXKPLJED>50000</LXKPLJED></FPZL>"
            + "<FPZL><FPZLDM>004</FPZLDM><DZZGKPED>2000.5</DZZGKPED><LXKPSX>24</LXKPSX><LXKPLJED></LXKPLJED></FPZL></FPXX></BD>";

        private readonly string data = Path.GetTempFileName();
        private readonly string serverUrl = PropertyUtil.GetValue(HttpsSender.ServerUrlKey);
        private readonly string functions = PropertyUtil.GetValue("extendedInvoicingFunction");
        private readonly string saved = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)), "WXQFile");

        public void Dispose()
        {
            Stubs.Device.TaxDevice.Load(null);
            PropertyUtil.SetValue(HttpsSender.ServerUrlKey, serverUrl);
            PropertyUtil.SetValue("extendedInvoicingFunction", functions);
            File.Delete(data);
            File.Delete(Path.Combine(saved, "SystemOption" + DateTime.Now.ToString("yyyyMMdd") + ".txt"));
            if (Directory.Exists(saved) && !Directory.EnumerateFileSystemEntries(saved).Any())
            {
                Directory.Delete(saved);
            }
        }

        /// <summary>
        /// Runs SystemOption's download worker on an STA thread, as UpdateSystemOption does, against the
        /// tax-server stand-in answering with the given change list; onForm sees the start form if it opens.
        /// (UpdateSystemOption's own request is built from hidden strings and comes out empty, which stops
        /// the worker before it sends: the test hands the worker a request.)
        /// </summary>
        private void Download(string changeList, Action<WsbgStartForm> onForm)
        {
            File.WriteAllText(data, "<TaxServer><Taxpayers/><SystemOption><SystemOptionResult><BBH>33.0</BBH>"
                + changeList + "</SystemOptionResult></SystemOption></TaxServer>");
            // The card allows the tax office to reset it remotely, which the start form needs.
            Stubs.Device.TaxDevice.Current.Data.RemoteReset = true;
            using (TaxServer server = new TaxServer(data))
            {
                server.Start();
                PropertyUtil.SetValue(HttpsSender.ServerUrlKey, server.Url);
                SystemOption option = new SystemOption();
                typeof(SystemOption).GetField("baseXML", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(option, "<business><REQUEST/></business>");
                MethodInfo work = typeof(SystemOption).GetMethod("dowork", BindingFlags.NonPublic | BindingFlags.Instance);
                // The program's UI thread sets up WinForms before any worker shows a form (under Mono,
                // the first thread to do so is the one that runs every later posted callback).
                new WindowsFormsSynchronizationContext().Dispose();
                Thread worker = new Thread(() => work.Invoke(option, null));
                worker.SetApartmentState(ApartmentState.STA);
                worker.Start();
                while (!worker.Join(50))
                {
                    WsbgStartForm form = Application.OpenForms.OfType<WsbgStartForm>().FirstOrDefault(f => f.Visible);
                    if (form != null)
                    {
                        form.Invoke(new Action(() => onForm(form)));
                    }
                }
                Assert.Equal(1, server.Received.Count(r => r.Key == "SystemOption"));
            }
        }

        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void ChangeListOfTheOptionsIsShownInTheStartFormUntilOk()
        {
            List<string> company = null, limits = null;
            Download(Changes, form =>
            {
                company = Field<DataGridView>(form, "dataGridViewQYXX").Rows.Cast<DataGridViewRow>()
                    .SelectMany(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value))).ToList();
                limits = Field<DataGridView>(form, "dataGridViewPZSQ").Rows.Cast<DataGridViewRow>()
                    .SelectMany(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value))).ToList();
                Field<Button>(form, "btn_ok").PerformClick();
            });
            Assert.Equal(new[] { BGXX_NAME.nsrmc_name, "Test Trading Co.", "新名称有限公司" }, company);
            Assert.Equal(new[] { "初始化领用的增值税专用发票", "10000.00", "72", "50000.00", "手工购买的增值税普通发票", "2000.50", "24", "" }, limits);
        }

        /// <summary>The refined-oil flag's change keeps its new value apart from its old one.</summary>
        [Fact]
        public void RefinedOilFlagChangeKeepsTheNewValueApartFromTheOld()
        {
            XmlDocument reply = new XmlDocument();
            reply.LoadXml("<BD><CPYQYBZXX>Y</CPYQYBZXX><CPYQYBZXX_OLD>N</CPYQYBZXX_OLD></BD>");
            BGXXModel change = new BGXXModel();
            List<FpModel> limits = new List<FpModel>();
            WsbgClientAndServer.AnalyzeFromServer_BGXX_QYCSTB(reply, ref change, ref limits);
            Assert.Equal("Y", change.RefinedOilEnterpriseFlag);
            Assert.Equal("是", change.RefinedOilEnterpriseFlagDisplay);
            Assert.Equal("否", change.Cpyqybz_show_old);
            Assert.Equal(1, WsbgClientAndServer.bgxx_nmuber_qycstb);
        }

        [Fact]
        public void OptionsWithoutChangeShowNoStartForm()
        {
            bool shown = false;
            Download("<BD/>", form =>
            {
                shown = true;
                form.Close();
            });
            Assert.False(shown);
            Assert.Equal(0, WsbgClientAndServer.bgxx_nmuber_qycstb);
        }
    }
}
