using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>
    /// The tabbed main window's tab control: tabs are drawn as gradients (ColorActivateA/B for the
    /// selected tab, ColorDefaultA/B for the others) framed in ColorLine.
    /// </summary>
    public class TabControlEx : TabControl
    {
        public Color ColorActivateA { get; set; }
        public Color ColorActivateB { get; set; }
        public Color ColorDefaultA { get; set; }
        public Color ColorDefaultB { get; set; }
        public Color ColorLine { get; set; }

        public TabControlEx()
        {
            // OwnerDrawFixed makes the control call OnDrawItem for each tab; without it the
            // colours are never used.
            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Rectangle rect = GetTabRect(e.Index);
            // A gradient brush cannot be built over an empty rectangle, so tabs with no area are
            // skipped.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            bool selected = e.Index == SelectedIndex;
            Color a = selected ? ColorActivateA : ColorDefaultA;
            Color b = selected ? ColorActivateB : ColorDefaultB;
            using (Brush brush = new LinearGradientBrush(rect, a, b, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
            using (Pen pen = new Pen(ColorLine))
            {
                // DrawRectangle covers Width+1 by Height+1 pixels, so the right and bottom frame
                // lines fall just outside the fill.
                e.Graphics.DrawRectangle(pen, rect);
            }
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, rect, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
