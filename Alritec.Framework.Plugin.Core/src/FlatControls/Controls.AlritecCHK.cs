/*
 * Makes a check box that draws in popup flat style over a transparent background, both set once at
 * construction.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;

namespace FlatControls
{
    internal class FlatCheckBox : Alritec.Framework.Plugin.Core.Controls.AlritecCHK
    {
        public FlatCheckBox() : base()
        {
            BackColor = Color.Transparent;
            FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        }

    }
}
