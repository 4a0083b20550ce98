using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>A flat button filled with BackColorNormal, and BackColorActive under the mouse.</summary>
    public class ButtonPw : Button
    {
        private Color backColorNormal;

        public Color BackColorActive { get; set; }

        public Color BackColorNormal
        {
            get { return backColorNormal; }
            set
            {
                backColorNormal = value;
                // Setting the normal colour also paints the button now, so BackColor need not be
                // set separately.
                BackColor = value;
            }
        }

        public ButtonPw()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            if (!BackColorActive.IsEmpty)
            {
                BackColor = BackColorActive;
            }
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            // With BackColorNormal unset, the hover colour stays after the mouse leaves.
            if (!backColorNormal.IsEmpty)
            {
                BackColor = backColorNormal;
            }
            base.OnMouseLeave(e);
        }
    }
}
