using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using PrintBusiness;
using Stubs.Printing;

namespace PrintExample
{
    /// <summary>
    /// The print client's part, against local stand-ins at the addresses of the shipped settings:
    /// PrintFP with a request built here, the version check and download against the stand-in update
    /// server on 127.0.0.1:8070 (NPrintLocal.config, HttpServer.exe.config), and the cloud report calls
    /// against the stand-in report server on 127.0.0.1:8071 (NNPrinter.exe.Config).
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms expects its UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            string request = JsonConvert.SerializeObject(new CloudFpxx
            {
                batchFlag = "0",
                type = "Print_FP",
                content = new[]
                {
                    new InvoiceData
                    {
                        fpdm = "044031900111", fphm = "00000001", kprq = "2026-12-13", buyerName = "Buyer", saleName = "Seller",
                        detail = new List<detail> { new detail { goodsName = "pen", unit = "pcs", number = 2, price = 1.5m, taxFreeAmount = "3.00", taxRate = "0.13", tax = "0.39" } },
                        f_bhtaxtotal_calc = "3.00", f_taxtotal_calc = "0.39", f_ordertotal_calc = "3.39",
                    },
                },
            });
            Console.WriteLine("PrintFP: " + NPrint.BaseInterface.PrintFP(request) + " (pages in " + ImagePrinter.OutputFolder + ")");
            // The truncated request shows what PrintFP answers to JSON that cannot be parsed.
            Console.WriteLine("PrintFP, bad request: " + NPrint.BaseInterface.PrintFP("{\"type\":"));

            using (UpdateServer server = new UpdateServer(8070, "9.9.9.9", Encoding.UTF8.GetBytes("new version")))
            using (System.Windows.Forms.Timer confirm = new System.Windows.Forms.Timer { Interval = 200 })
            {
                // Answers the update prompts as the user would.
                confirm.Tick += (s, e) =>
                {
                    // ToList copies OpenForms first, because that collection changes when a form
                    // closes.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f is NPrint.MsgForm || f is Print.MsgForm).ToList())
                    {
                        // This is posted to the form's own thread. Setting DialogResult on a
                        // modally shown form closes it.
                        form.BeginInvoke((MethodInvoker)(() => form.DialogResult = DialogResult.OK));
                    }
                };
                confirm.Start();
                NPrint.FileDownloadForm nprint = new NPrint.FileDownloadForm();
                // Reading Handle creates the window handle without showing the form. Invoke and
                // BeginInvoke on a control throw until a handle exists.
                IntPtr handle = nprint.Handle;
                nprint.CheckUpdate();
                WaitFor(() => nprint.IsDisposed);
                Console.WriteLine("NPrint update downloaded: " + File.Exists(Path.Combine(Application.StartupPath, "update", "NPrintSetup.msi")));
                // Removes any update.rar left behind, because the check below takes the first
                // match found in any subfolder.
                foreach (string stale in Directory.GetFiles(Application.StartupPath, "update.rar", SearchOption.AllDirectories)) File.Delete(stale);
                Print.FileDownloadForm print = new Print.FileDownloadForm();
                handle = print.Handle;
                print.CheckUpdate();
                WaitFor(() => print.IsDisposed);
                // Update\update.rar; on a case-sensitive file system it may share the folder "update" with NPrint's.
                string[] rar = Directory.GetFiles(Application.StartupPath, "update.rar", SearchOption.AllDirectories);
                Console.WriteLine("Print update downloaded: " + (rar.Length > 0 && File.ReadAllBytes(rar[0]).SequenceEqual(server.Package)));
            }

            using (ReportServer server = new ReportServer(8071, "0123456789abcdef"))
            {
                string sskey = RestfulManage.PostKey("guid-1", "0123456789abcdef", "server-1");
                Console.WriteLine("PostKey: " + sskey);
                Console.WriteLine("ReportId: \"" + RestfulManage.ReportId(sskey, "guid-1", new Rdata { clientVersion = "1.0", onlineStatus = "1", imid = "m1" }) + "\"");
                Console.WriteLine("ReportResult: " + RestfulManage.ReportResult(sskey, "guid-1", new List<Rsdata> { new Rsdata { invoiceId = "i1", printStatus = "1", msg = "ok" } }));
                Console.WriteLine("Server received: " + string.Join(" ", server.Reports));
            }
        }

        /// <summary>
        /// Pumps messages for at most 3000 rounds of 10 ms (about 30 s plus handling time) and
        /// returns silently on timeout. Callers check the outcome themselves.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 3000 && !done(); i++)
            {
                // Forms timer ticks and the forms' own events run only while messages are pumped
                // here.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
