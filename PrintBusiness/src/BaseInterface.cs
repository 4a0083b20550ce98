/*
 * Starts a background updater process found in the application base directory, and reports
 * failures through message boxes. CheckUpDate checks that the executable exists and then runs
 * RunUpdate on a new thread. RunUpdate builds a command line ending in the " -q" switch and hands
 * it to CmdExecute, which feeds it to cmd.exe through redirected standard input and waits for the
 * shell to exit. PrintFP returns the value of StringDecoder.StringResources.yWa2Tvsy7f(0).
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace PrintBusiness
{
    public class BaseInterface
    {
        /// <summary>
        /// Created on the first CheckUpDate call and reused after that, but each call still starts
        /// a new Thread.
        /// </summary>
        private static ThreadStart _updateThreadStart;
        public static string PrintFP(string param)
        {
            string result = StringDecoder.StringResources.yWa2Tvsy7f(0);
            return result;
        }
        public static void CheckUpDate()
        {
            string MainexeFile = AppDomain.CurrentDomain.BaseDirectory + "NNPrinterPlgMgt.exe";
            if (System.IO.File.Exists(MainexeFile))
            {
                if (_updateThreadStart == null) _updateThreadStart = new ThreadStart(RunUpdate);
                Thread thread = new Thread(_updateThreadStart);
                // The thread is not joined, so CheckUpDate returns before the update command
                // finishes.
                thread.Start();
            }
            else
            {
                // When the executable is missing, this warning is shown on the calling thread and
                // no thread is started.
                MessageBox.Show("未找到发票小助手，发票升级失败！", "升级提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        private static void RunUpdate()
        {
            // The text from yWa2Tvsy7f(192), the full executable path and " -q" are joined into
            // one line and written to cmd.exe.
            CmdExecute(StringDecoder.StringResources.yWa2Tvsy7f(192) + AppDomain.CurrentDomain.BaseDirectory + @"NNPrinterPlgMgt.exe" + " -q", true);
        }

        /// <summary>
        /// Returns true once cmd.exe has exited, whatever exit code the command produced. It
        /// returns false only when starting or driving the process throws, and then it shows the
        /// command and the exception message. The core flag sets CreateNoWindow directly.
        /// </summary>
        private static bool CmdExecute(string p, bool core = true)
        {
            bool bResult = false;
            try
            {
                using (Process p_Process = new Process())
                {
                    p_Process.StartInfo.FileName = "cmd.exe";
                    p_Process.StartInfo.UseShellExecute = false;
                    p_Process.StartInfo.RedirectStandardInput = true;
                    p_Process.StartInfo.RedirectStandardOutput = true;
                    p_Process.StartInfo.RedirectStandardError = true;
                    p_Process.StartInfo.CreateNoWindow = core;
                    p_Process.Start();
                    p_Process.StandardInput.WriteLine(p);
                    // Writing "exit" after the command makes the shell end once the command
                    // returns, which lets WaitForExit complete.
                    p_Process.StandardInput.WriteLine("exit");
                    p_Process.StandardInput.AutoFlush = true;
                    p_Process.WaitForExit();
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("执行命令：" + p + "出错！失败原因：" + ex.Message, "升级提示", MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
            }
            return bResult;
        }
    }
}
