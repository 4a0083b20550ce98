using System.Windows.Forms;

namespace Alritec.Framework.MainForm
{
    /// <summary>The upgrade tool's window (升级辅助工具); the program ships no upgrade tool, so it is empty.</summary>
    public class CheckUpdate : Form
    {
        public CheckUpdate()
        {
            Text = "升级辅助工具";
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
