using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Tests.Print
{
    /// <summary>
    /// The print code reads its settings from Application.StartupPath, which under the xunit runner
    /// is the runner's folder: the shipped settings files are put there for the tests and removed
    /// afterwards, with the logs the code writes there. Nothing is done when it is the test folder.
    /// </summary>
    public sealed class StartupFolder : IDisposable
    {
        private static readonly string[] Files = { "NPrintLocal.config", "NPrinter.config", "HttpServer.exe.config", "NNPrinter.exe.Config", "NNPrinterLog4Net.config", "Config/env.xml", "log4net.config", "log.config" };
        private readonly List<string> made = new List<string>();

        public StartupFolder()
        {
            string from = AppDomain.CurrentDomain.BaseDirectory;
            if (Path.GetFullPath(from).TrimEnd('/') == Path.GetFullPath(Application.StartupPath).TrimEnd('/'))
            {
                return;
            }
            foreach (string file in Files)
            {
                string target = Path.Combine(Application.StartupPath, file);
                if (!File.Exists(target))
                {
                    made.Add(target);
                    if (File.Exists(Path.Combine(from, file)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(Path.Combine(from, file), target);
                    }
                }
            }
        }

        public void Dispose()
        {
            foreach (string file in made)
            {
                File.Delete(file);
            }
            string config = Path.Combine(Application.StartupPath, "Config");
            if (made.Count > 0 && Directory.Exists(config) && Directory.GetFileSystemEntries(config).Length == 0)
            {
                Directory.Delete(config);
            }
        }
    }
}
