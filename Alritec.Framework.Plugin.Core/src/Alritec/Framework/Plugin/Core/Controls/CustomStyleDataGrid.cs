using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>Line styles of CustomStyleDataGrid.</summary>
    public enum CustomStyle
    {
        /// <summary>The grid's own lines.</summary>
        Default,
        /// <summary>Dotted gray cell lines.</summary>
        DotGray
    }

    /// <summary>
    /// The framework's data grid: draws its cell lines in GridStyle unless AborCellPainting is
    /// set, and shows column headers as AllowColumnHeadersVisible says.
    /// </summary>
    public class CustomStyleDataGrid : DataGridView
    {
        public bool AborCellPainting { get; set; }

        public CustomStyle GridStyle { get; set; }

        public bool AllowColumnHeadersVisible
        {
            get { return ColumnHeadersVisible; }
            set { ColumnHeadersVisible = value; }
        }

        /// <summary>Height of the column headers; a height under the grid's least (4) gives the least.</summary>
        public new int ColumnHeadersHeight
        {
            get { return base.ColumnHeadersHeight; }
            set { base.ColumnHeadersHeight = System.Math.Max(value, 4); }
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (AborCellPainting || GridStyle != CustomStyle.DotGray || e.Handled || e.RowIndex < 0)
            {
                return;
            }
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.Border);
            using (Pen pen = new Pen(Color.Gray))
            {
                pen.DashStyle = DashStyle.Dot;
                Rectangle r = e.CellBounds;
                e.Graphics.DrawLine(pen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
                e.Graphics.DrawLine(pen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
            }
            e.Handled = true;
        }
    }
}
