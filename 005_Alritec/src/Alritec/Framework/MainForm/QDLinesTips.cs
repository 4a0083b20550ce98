using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.MainForm
{
    /// <summary>The notice of the invoice-list (清单) function: a link to its page (setting QDLinesTipsUrl).</summary>
    public class QDLinesTips : Form
    {
        public QDLinesTips()
        {
            LinkLabel link = new LinkLabel();
            link.Dock = DockStyle.Fill;
            link.TextAlign = ContentAlignment.MiddleCenter;
            link.Text = "清单新功能";
            link.LinkClicked += delegate { Process.Start(PropertyUtil.GetValue("QDLinesTipsUrl", "http://127.0.0.1/")); };
            Controls.Add(link);
            Size = new Size(260, 140);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            Text = "提示";
        }
    }
}
