using System;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Alritec.Framework.Plugin.Core.Menu
{
    /// <summary>A checkable menu item; a click toggles it and runs its function.</summary>
    public class MenuCheckBox : ToolStripMenuItem
    {
        /// <summary>Raised with the item's text while the mouse is over an item.</summary>
        public static event Action<string> SetStatusTextEvent;

        private readonly Function function;
        private readonly object owner;

        internal MenuCheckBox(Function function, object owner)
        {
            this.function = function;
            this.owner = owner;
            this.Name = function.Id;
            this.Text = function.Text;
            this.CheckOnClick = true;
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
