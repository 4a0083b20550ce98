using System;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;

namespace IrruUgqs9AWwxAq63n
{
    /// <summary>
    /// The menu item of a managed function (Value="Manage"): shown in menus only, run when clicked.
    /// </summary>
    internal sealed class MenuDropDown : ToolStripMenuItem
    {
        private readonly Function function;
        private readonly object owner;

        internal MenuDropDown(Function function, object owner)
        {
            this.function = function;
            this.owner = owner;
            this.Name = function.Id;
            this.Text = function.Text;
        }

        public string FunctionID
        {
            get { return this.function.Id; }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            this.function.Run(this.owner);
        }
    }
}
