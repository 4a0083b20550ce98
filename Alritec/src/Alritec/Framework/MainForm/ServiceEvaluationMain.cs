using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Framework.MainForm
{
    /// <summary>The service evaluation (满意度测评): opens the evaluation page (setting ServiceEvaluationUrl).</summary>
    public class ServiceEvaluationMain : Form
    {
        public ServiceEvaluationMain()
        {
            TextWindow.Fill(this, "满意度测评", "ServiceEvaluationUrl");
            Size = new Size(320, 160);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "服务评价";
        }
    }
}
