using System;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Alritec.Framework.Plugin.Core.Toolbar
{
    /// <summary>A text on the toolbar.</summary>
    public class ToolBarLabel : ToolStripLabel
    {
        /// <summary>Raised with the label's text while the mouse is over a label.</summary>
        public static event Action<string> SetStatusTextEvent;

        internal ToolBarLabel(Function function, object owner)
        {
            this.Name = function.Id;
            this.Text = function.Text;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (SetStatusTextEvent != null)
            {
                SetStatusTextEvent(this.Text);
            }
        }
    }
}
