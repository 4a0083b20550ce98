using System.Windows.Forms;

namespace Alritec.Framework.MainForm
{
    /// <summary>The notice of the invoice-list (清单) function: a link to its page (setting QDLinesTipsUrl).</summary>
    public class QDLinesTips : Form
    {
        public QDLinesTips()
        {
            TextWindow.Fill(this, "清单新功能", "QDLinesTipsUrl");
            TextWindow.Tip(this);
        }
    }
}
