using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.MainForm
{
    /// <summary>The one-text windows of the main window: the tips, the service evaluation and the about window.</summary>
    internal static class TextWindow
    {
        /// <summary>
        /// Fills the form with one centred text; with a setting name, the text is a link that
        /// opens the page the setting names.
        /// </summary>
        internal static void Fill(Form form, string text, string urlSetting)
        {
            Label label = urlSetting == null ? new Label() : new LinkLabel();
            // Sized to its text and kept centred (Anchor None): under Mono a link label stretched
            // over the form with its text centred in it draws no text.
            label.AutoSize = true;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = text;
            if (urlSetting != null)
            {
                ((LinkLabel)label).LinkClicked += delegate { Process.Start(PropertyUtil.GetValue(urlSetting, "http://127.0.0.1/")); };
            }
            form.Controls.Add(label);
            label.Location = new Point((form.ClientSize.Width - label.Width) / 2, (form.ClientSize.Height - label.Height) / 2);
            label.Anchor = AnchorStyles.None;
        }

        /// <summary>The small tip window: on top, out of the taskbar, placed by its caller.</summary>
        internal static void Tip(Form form)
        {
            form.Size = new Size(260, 140);
            form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            form.StartPosition = FormStartPosition.Manual;
            form.ShowInTaskbar = false;
            form.TopMost = true;
            form.Text = "提示";
        }
    }
}
