using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core
{
    /// <summary>
    /// The splash / wait window: MsgWait(text) shows it with the text (or changes the text),
    /// MsgWait() closes it. It is painted at once, so it shows while the caller goes on working.
    /// </summary>
    public static class FormSplashHelper
    {
        /// <summary>
        /// There is one window for the whole program, so a second MsgWait(text) reuses it while it
        /// is open.
        /// </summary>
        private static Form waitForm;
        private static Label waitLabel;

        public static void MsgWait(string text)
        {
            // The field is read once so that the checks below all see the same window.
            Form form = waitForm;
            if (form != null && !form.IsDisposed && form.InvokeRequired)
            {
                // A call from another thread is run on the window's thread. With no window, one is
                // made on the calling thread.
                form.Invoke(new Action<string>(MsgWait), text);
                return;
            }
            if (form == null || form.IsDisposed)
            {
                waitForm = form = new Form();
                form.FormBorderStyle = FormBorderStyle.None;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowInTaskbar = false;
                form.TopMost = true;
                form.Size = new Size(360, 80);
                form.BackColor = Color.White;
                waitLabel = new Label();
                waitLabel.Dock = DockStyle.Fill;
                waitLabel.TextAlign = ContentAlignment.MiddleCenter;
                waitLabel.BorderStyle = BorderStyle.FixedSingle;
                form.Controls.Add(waitLabel);
                form.Show();
            }
            waitLabel.Text = text;
            // Paints now, because the caller keeps its thread busy and the message loop would not
            // paint in time.
            form.Refresh();
        }

        public static void MsgWait()
        {
            Form form = waitForm;
            if (form == null || form.IsDisposed)
            {
                return;
            }
            if (form.InvokeRequired)
            {
                form.Invoke(new Action(MsgWait));
                return;
            }
            // Cleared before closing so that a later MsgWait(text) makes a new window.
            waitForm = null;
            form.Close();
            form.Dispose();
        }
    }
}
