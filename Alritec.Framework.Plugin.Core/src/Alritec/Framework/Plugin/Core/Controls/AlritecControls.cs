using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>The framework's label.</summary>
    public class AlritecLBL : Label
    {
    }

    /// <summary>The framework's panel.</summary>
    public class AlritecPNL : Panel
    {
    }

    /// <summary>The framework's radio button.</summary>
    public class AlritecRDO : RadioButton
    {
    }

    /// <summary>The framework's check box.</summary>
    public class AlritecCHK : CheckBox
    {
    }

    /// <summary>The framework's picture box.</summary>
    public class AlritecPIC : PictureBox
    {
    }

    /// <summary>The framework's group box.</summary>
    public class AlritecGRP : GroupBox
    {
    }

    /// <summary>The framework's text box.</summary>
    public class AlritecTXT : TextBox
    {
    }

    /// <summary>The tree the framework fills from plug-in XML (TreeLoader).</summary>
    public class LastTree : TreeView
    {
        /// <summary>With an owner-drawn mode the nodes are drawn the default way.</summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawNode(e);
        }
    }
}
