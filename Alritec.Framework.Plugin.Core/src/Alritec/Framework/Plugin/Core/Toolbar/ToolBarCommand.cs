using System;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Alritec.Framework.Plugin.Core.Toolbar
{
    /// <summary>A toolbar button that runs its function when clicked.</summary>
    public class ToolBarCommand : ToolStripButton
    {
        /// <summary>Raised with the button's text while the mouse is over a button.</summary>
        public static event Action<string> SetStatusTextEvent;

        private readonly Function function;
        private readonly object owner;

        internal ToolBarCommand(Function function, object owner)
        {
            this.function = function;
            this.owner = owner;
            this.Name = function.Id;
            this.Text = function.Text;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            this.function.Run(this.owner);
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
