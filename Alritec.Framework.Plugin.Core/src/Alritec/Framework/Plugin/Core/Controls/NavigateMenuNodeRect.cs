using System.Drawing;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>Where a menu node's row was drawn, for hit tests.</summary>
    internal class NavigateMenuNodeRect
    {
        public NavigateMenuNodeRect(NavigateMenuNode node, Rectangle rect)
        {
            Node = node;
            Rect = rect;
        }

        public NavigateMenuNode Node { get; private set; }

        public Rectangle Rect { get; private set; }
    }
}
