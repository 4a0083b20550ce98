using System;
using System.Collections;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Alritec.Framework.Plugin.Core.Menu
{
    /// <summary>A menu that holds the items of its function's children.</summary>
    public class MenuLabel : ToolStripMenuItem
    {
        /// <summary>Raised with the menu's text while the mouse is over a menu.</summary>
        public static event Action<string> SetStatusTextEvent;

        /// <summary>
        /// Kept only for FunctionID; clicking a MenuLabel runs nothing.
        /// </summary>
        private readonly Function function;

        /// <summary>
        /// items are the children already built. Entries that are not ToolStripItems, such as null
        /// from a function with no factory, are skipped.
        /// </summary>
        internal MenuLabel(Function function, object owner, ArrayList items)
        {
            this.function = function;
            this.Name = function.Id;
            this.Text = function.Text;
            if (items != null)
            {
                foreach (object item in items)
                {
                    if (item is ToolStripItem)
                    {
                        this.DropDownItems.Add((ToolStripItem)item);
                    }
                }
            }
        }

        public string FunctionID
        {
            get { return this.function.Id; }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // The event is static and shared by every MenuLabel, separate from the item classes'
            // events.
            if (SetStatusTextEvent != null)
            {
                SetStatusTextEvent(this.Text);
            }
        }
    }
}
