using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Fwkp.Fpkj
{
    /// <summary>
    /// The invoice screens' grid: a DataGridView whose columns come from a list of column
    /// descriptions (ColumeHead: header text, name and width under the keys the screens use,
    /// strings 19204, 19238 and 19258), filled a page at a time from rows keyed by column name.
    /// </summary>
    public class PagedDataGrid : UserControl
    {
        private readonly DataGridView grid = new DataGridView();
        private List<Dictionary<string, string>> columeHead = new List<Dictionary<string, string>>();
        private List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        private int page;

        public string xmlPath;
        public int PageSize = 100;

        public event DataGridViewRowPostPaintEventHandler DataGridRowPostPaint;
        public event DataGridViewCellPaintingEventHandler DataGridCellPainting;
        public event DataGridViewCellEventHandler DataGridCellEndEditEvent;
        public event EventHandler DataGridRowDbClickEvent;
        public event EventHandler GoToPageEvent;
        public event EventHandler DataGridRowClickEvent;
        public event EventHandler DataGridRowSelectionChanged;

        public PagedDataGrid()
        {
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.RowPostPaint += (s, e) => DataGridRowPostPaint?.Invoke(this, e);
            grid.CellPainting += (s, e) => DataGridCellPainting?.Invoke(this, e);
            grid.CellEndEdit += (s, e) => DataGridCellEndEditEvent?.Invoke(this, e);
            grid.CellDoubleClick += (s, e) => DataGridRowDbClickEvent?.Invoke(this, EventArgs.Empty);
            grid.CellClick += (s, e) => DataGridRowClickEvent?.Invoke(this, EventArgs.Empty);
            grid.SelectionChanged += (s, e) => DataGridRowSelectionChanged?.Invoke(this, EventArgs.Empty);
            Controls.Add(grid);
        }

        public DataGridView DataGrid
        {
            get { return grid; }
        }

        public DataGridViewColumnCollection Columns
        {
            get { return grid.Columns; }
        }

        public bool ReadOnly
        {
            get { return grid.ReadOnly; }
            set { grid.ReadOnly = value; }
        }

        /// <summary>The column descriptions; setting them rebuilds the columns.</summary>
        public List<Dictionary<string, string>> ColumeHead
        {
            get
            {
                return columeHead;
            }
            set
            {
                columeHead = value ?? new List<Dictionary<string, string>>();
                string headerKey = LocalizationHelper.LocalizedStrings.GetString(19204);
                string nameKey = LocalizationHelper.LocalizedStrings.GetString(19238);
                string widthKey = LocalizationHelper.LocalizedStrings.GetString(19258);
                grid.Columns.Clear();
                foreach (Dictionary<string, string> head in columeHead)
                {
                    string name;
                    if (!head.TryGetValue(nameKey, out name) || grid.Columns.Contains(name))
                    {
                        continue;
                    }
                    string header;
                    head.TryGetValue(headerKey, out header);
                    DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                    column.Name = name;
                    column.DataPropertyName = name;
                    column.HeaderText = header ?? name;
                    string width;
                    int w;
                    if (head.TryGetValue(widthKey, out width) && int.TryParse(width, out w) && w > 0)
                    {
                        column.Width = w;
                    }
                    grid.Columns.Add(column);
                }
                ShowPage(page);
            }
        }

        /// <summary>All rows of the data; the grid shows the current page of them.</summary>
        public List<Dictionary<string, object>> Rows
        {
            get { return rows; }
        }

        public int PageCount
        {
            get { return Math.Max(1, (rows.Count + PageSize - 1) / PageSize); }
        }

        public int CurrentPage
        {
            get { return page; }
        }

        public void SetRows(List<Dictionary<string, object>> data)
        {
            rows = data ?? new List<Dictionary<string, object>>();
            ShowPage(0);
        }

        /// <summary>Shows page index (clamped) and raises GoToPageEvent.</summary>
        public void GoToPage(int index)
        {
            ShowPage(index);
            GoToPageEvent?.Invoke(this, EventArgs.Empty);
        }

        private void ShowPage(int index)
        {
            page = Math.Max(0, Math.Min(index, PageCount - 1));
            grid.Rows.Clear();
            if (grid.Columns.Count == 0)
            {
                return;
            }
            for (int i = page * PageSize; i < rows.Count && i < (page + 1) * PageSize; i++)
            {
                object[] values = new object[grid.Columns.Count];
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    object value;
                    if (rows[i].TryGetValue(column.Name, out value))
                    {
                        values[column.Index] = value;
                    }
                }
                int rowIndex = grid.Rows.Add(values);
                grid.Rows[rowIndex].Tag = rows[i];
            }
        }

        /// <summary>The data row of the selected grid row, or null.</summary>
        public Dictionary<string, object> SelectedRow
        {
            get
            {
                return grid.CurrentRow == null ? null : grid.CurrentRow.Tag as Dictionary<string, object>;
            }
        }
    }

    /// <summary>The screens' tool-strip look.</summary>
    public static class ControlStyleUtil
    {
        public static void SetToolStripStyle(ToolStrip toolStrip)
        {
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.RenderMode = ToolStripRenderMode.System;
            toolStrip.BackColor = SystemColors.Control;
        }
    }
}
