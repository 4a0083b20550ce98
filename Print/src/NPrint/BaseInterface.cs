using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Threading;
using Alritec.Framework.Plugin.Core.Util;
using log4net;
using Alritec.Framework.Plugin.Core;

namespace NPrint
{
    /// <summary>
    /// Static entry points for printing and for starting the updater.
    /// </summary>
    public class BaseInterface
    {
        /// <summary>
        /// Cached so every update thread reuses the same delegate.
        /// </summary>
        private static ThreadStart updateThreadStart;

        public static string PrintFP(string param)
        {
            // Overwritten straight away by the form's result; "0" is only the starting value.
            string result = 0.ToString();
            PrintForm printForm = new PrintForm();
            result = printForm.AnalysisData4Dll(param);
            return result;
        }

        /// <summary>
        /// Starts the updater only when NPrinterUSTC.dll sits beside the executable; otherwise it
        /// shows a warning box with empty text.
        /// </summary>
        public static void CheckUpDate()
        {
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "NPrinterUSTC.dll"))
            {
                if (updateThreadStart == null)
                    updateThreadStart = new ThreadStart(BaseInterface.RunUpdate);
                // Each call starts another thread. It is a foreground thread, so the process does
                // not exit until the update command finishes.
                Thread thread = new Thread(updateThreadStart);
                thread.Start();
            }
            else
                MessageBox.Show("", Encoding.Default.GetString(new byte[]
                {
                    238,
                    144,
                    202,
                    238,
                    144,
                    204,
                    238,
                    144,
                    200,
                    238,
                    144,
                    207,
                    238,
                    144,
                    204,
                    238,
                    144,
                    204,
                    238,
                    144,
                    205,
                    238,
                    144,
                    203,
                    238,
                    144,
                    204,
                    238,
                    144,
                    203,
                    238,
                    144,
                    202,
                    238,
                    144,
                    204
                }).ToString(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Returns true once cmd.exe has started and exited, whatever the command's own outcome; it
        /// returns false only when an exception is thrown.
        /// </summary>
        private static bool RunCommand(string command, bool createNoWindow = true)
        {
            bool result = false;
            bool flag = true;
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = createNoWindow;
                    process.Start();

                    // The command goes in through standard input. The trailing "exit" ends the
                    // shell so that WaitForExit can return.
                    process.StandardInput.WriteLine(command);
                    process.StandardInput.WriteLine("exit");
                    process.StandardInput.AutoFlush = flag;
                    process.WaitForExit();
                    result = flag;
                }
            }
            catch (Exception ex)
            {
                // On failure, the command text and the exception message are shown to the user,
                // and false is returned.
                MessageBox.Show(Encoding.Default.GetString(new byte[]
                {
                    237,
                    144,
                    200,
                    232,
                    144,
                    203,
                    237,
                    144,
                    200,
                    182,
                    181,
                    181,
                    237,
                    144,
                    205,
                    237,
                    144,
                    203,
                    237,
                    144,
                    205,
                    237,
                    144,
                    203,
                    135,
                    33,
                    127,
                    60,
                    127,
                    106,
                    77,
                    13,
                    10,
                    227,
                    229,
                    229,
                    238,
                    114,
                    196,
                    227,
                    200,
                    115,
                    196,
                    189,
                    196,
                    237,
                    144,
                    200,
                    237,
                    144,
                    202,
                    237,
                    144,
                    200,
                    237,
                    144,
                    204,
                    237,
                    144,
                    200,
                    237,
                    144,
                    203,
                    237,
                    144,
                    205,
                    237,
                    144,
                    203,
                    181
                }).ToString() + command + Encoding.Default.GetString(new byte[]
                {
                    196,
                    146,
                    144,
                    144,
                    200,
                    144,
                    204,
                    144,
                    206,
                    144,
                    204,
                    144,
                    205,
                    144,
                    203,
                    144,
                    204,
                    144,
                    202,
                    144,
                    204
                }).ToString() + ex.Message, Encoding.Default.GetString(new byte[]
                {
                    238,
                    144,
                    202,
                    238,
                    144,
                    204,
                    238,
                    144,
                    200,
                    238,
                    144,
                    207,
                    238,
                    144,
                    204,
                    238,
                    144,
                    204,
                    238,
                    144,
                    205,
                    238,
                    144,
                    203,
                    238,
                    144,
                    204,
                    238,
                    144,
                    203,
                    238,
                    144,
                    202,
                    238,
                    144,
                    204
                }).ToString(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return result;
        }

        /// <summary>
        /// The command is an encoded prefix, then the application base directory, then an encoded
        /// suffix, run with no window. It blocks the update thread until cmd exits.
        /// </summary>
        private static void RunUpdate()
        {
            RunCommand(Encoding.Default.GetString(new byte[]
            {
                196,
                197,
                214,
                144,
                214,
                155,
                196,
                205,
                196,
                206,
                144,
                191,
                243,
                214,
                214,
                144,
                184,
                141,
                208,
                161,
                228,
                238,
                210,
                206,
                220,
                210,
                146,
                227,
                228,
                238,
                212,
                215,
                235,
                206,
                196,
                200,
                192
            }).ToString() + AppDomain.CurrentDomain.BaseDirectory + Encoding.Default.GetString(new byte[]
            {
                234,
                218,
                156,
                238,
                211,
                206,
                203,
                237,
                213,
                196,
                234,
                240,
                156,
                156,
                225,
                238,
                209,
                214,
                193,
                203,
                237,
                212,
                196,
                234,
                240,
                156,
                156,
                229,
                225,
                235,
                234
            }).ToString(), true);
        }
    }
}
