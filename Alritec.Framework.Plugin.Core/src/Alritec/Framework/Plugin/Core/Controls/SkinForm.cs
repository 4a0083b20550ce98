using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>Base of the framework's settings dialogs: a fixed dialog on a white ground.</summary>
    public class SkinForm : Form
    {
        public SkinForm()
        {
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
        }
    }
}
