using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>Base of the framework's dialogs.</summary>
    public class BaseForm : Form
    {
    }
}
