using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.MainForm
{
    /// <summary>The service evaluation (满意度测评): opens the evaluation page (setting ServiceEvaluationUrl).</summary>
    public class ServiceEvaluationMain : Form
    {
        public ServiceEvaluationMain()
        {
            LinkLabel link = new LinkLabel();
            link.Dock = DockStyle.Fill;
            link.TextAlign = ContentAlignment.MiddleCenter;
            link.Text = "满意度测评";
            link.LinkClicked += delegate { Process.Start(PropertyUtil.GetValue("ServiceEvaluationUrl", "http://127.0.0.1/")); };
            Controls.Add(link);
            Size = new Size(320, 160);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "服务评价";
        }
    }
}
