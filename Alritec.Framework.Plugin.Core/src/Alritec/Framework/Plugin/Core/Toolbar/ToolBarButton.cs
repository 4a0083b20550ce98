using System;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Alritec.Framework.Plugin.Core.Toolbar
{
    /// <summary>A toolbar button shown with its text under its image; runs its function when clicked.</summary>
    public class ToolBarButton : ToolStripButton
    {
        private readonly Function function;
        private readonly object owner;

        internal ToolBarButton(Function function, object owner)
        {
            this.function = function;
            this.owner = owner;
            this.Name = function.Id;
            this.Text = function.Text;
            this.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            // Without ImageAboveText the text would sit beside the image.
            this.TextImageRelation = TextImageRelation.ImageAboveText;
        }

        protected override void OnClick(EventArgs e)
        {
            // base.OnClick raises Click to its handlers first. The function then runs with the
            // owner given at construction.
            base.OnClick(e);
            this.function.Run(this.owner);
        }
    }
}
