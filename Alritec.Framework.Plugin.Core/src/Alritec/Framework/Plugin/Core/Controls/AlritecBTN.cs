using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>
    /// The framework's button. With ColorDefaultA/B set it paints itself as a vertical gradient
    /// (BackColorActive while the mouse is over it) with its text in FontColor.
    /// </summary>
    public class AlritecBTN : Button
    {
        private bool hover;

        public Color BackColorActive { get; set; }
        public Color ColorDefaultA { get; set; }
        public Color ColorDefaultB { get; set; }
        public Color FontColor { get; set; }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            hover = true;
            base.OnMouseEnter(e);
            // Repaint at once so the hover fill shows.
            Invalidate();
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            hover = false;
            base.OnMouseLeave(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Without ColorDefaultA, or with no area to fill, the button paints as a plain Button.
            if (ColorDefaultA.IsEmpty || Width <= 0 || Height <= 0)
            {
                base.OnPaint(pevent);
                return;
            }
            Rectangle rect = ClientRectangle;
            // Without BackColorActive the gradient stays under the mouse too.
            if (hover && !BackColorActive.IsEmpty)
            {
                using (Brush brush = new SolidBrush(BackColorActive))
                {
                    pevent.Graphics.FillRectangle(brush, rect);
                }
            }
            else
            {
                // With no second colour the gradient runs from ColorDefaultA to itself, a flat
                // fill.
                Color colorB = ColorDefaultB.IsEmpty ? ColorDefaultA : ColorDefaultB;
                using (Brush brush = new LinearGradientBrush(rect, ColorDefaultA, colorB, LinearGradientMode.Vertical))
                {
                    pevent.Graphics.FillRectangle(brush, rect);
                }
            }
            // Disabled text is grey whatever FontColor says; an unset FontColor uses ForeColor.
            Color textColor = FontColor.IsEmpty ? ForeColor : FontColor;
            TextRenderer.DrawText(pevent.Graphics, Text, Font, rect, Enabled ? textColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
