using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Fwkp.Fpkj.DAL;

namespace Alritec.Fwkp.Fpkj.Form.FPFZ
{
    /// <summary>
    /// The invoice list of the invoice-management page: the program's issued invoices in a
    /// paged grid, with refresh, detail, paging and a search box.
    /// </summary>
    public partial class FaPiaoChaXun_FPFZ
    {
        private PagedDataGrid PagedDataGrid;
        private ToolStrip MainToolStrip;
        private ToolStripButton FirstButton;
        private ToolStripButton SecondButton;
        private ToolStripButton ThirdButton;
        private ToolStripButton FourthButton;
        private ToolStripButton FifthButton;
        private ToolStripButton SixthButton;
        private ToolStripButton DetailButton;
        private ToolStripLabel RightAlignedLabel;
        private ToolStripTextBox SearchTextBox;
        private List<Dictionary<string, object>> allRows = new List<Dictionary<string, object>>();

        public FaPiaoChaXun_FPFZ()
        {
            this.InitializeControls();
            this.BuildInvoiceGrid();
            this.LoadData();
        }

        private void InitializeComponent()
        {
            this.PagedDataGrid = new PagedDataGrid();
            this.MainToolStrip = new ToolStrip();
            this.FirstButton = new ToolStripButton("刷新");
            this.SecondButton = new ToolStripButton("查看");
            this.ThirdButton = new ToolStripButton("首页");
            this.FourthButton = new ToolStripButton("末页");
            this.FifthButton = new ToolStripButton("上一页");
            this.SixthButton = new ToolStripButton("下一页");
            this.DetailButton = new ToolStripButton("明细");
            this.RightAlignedLabel = new ToolStripLabel();
            this.SearchTextBox = new ToolStripTextBox();
            this.MainToolStrip.Items.AddRange(new ToolStripItem[] { this.FirstButton, this.SecondButton, this.DetailButton, this.ThirdButton, this.FourthButton, this.FifthButton, this.SixthButton, this.RightAlignedLabel, this.SearchTextBox });
            this.PagedDataGrid.Dock = DockStyle.Fill;
            this.MainToolStrip.Dock = DockStyle.Top;
            this.Controls.Add(this.PagedDataGrid);
            this.Controls.Add(this.MainToolStrip);
            this.Text = "发票查询";
            this.TabText = this.Text;
            this.ClientSize = new Size(900, 500);
        }

        /// <summary>Reads the issued invoices into the grid, keeping the search filter.</summary>
        public void LoadData()
        {
            this.allRows = XXFP.IssuedInvoiceRows();
            this.ApplyFilter();
        }

        /// <summary>The rows the grid holds.</summary>
        public List<Dictionary<string, object>> GridRows
        {
            get { return this.PagedDataGrid.Rows; }
        }

        private string SearchText
        {
            get { return this.SearchTextBox.ForeColor == Color.Gray ? "" : this.SearchTextBox.Text.Trim(); }
        }

        private void ApplyFilter()
        {
            string text = this.SearchText;
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (Dictionary<string, object> row in this.allRows)
            {
                bool match = text.Length == 0;
                foreach (object value in row.Values)
                {
                    if (!match && value != null && value.ToString().Contains(text))
                    {
                        match = true;
                    }
                }
                if (match)
                {
                    rows.Add(row);
                }
            }
            this.PagedDataGrid.SetRows(rows);
            this.ShowPageText();
        }

        private void ShowPageText()
        {
            this.RightAlignedLabel.Text = (this.PagedDataGrid.CurrentPage + 1) + "/" + this.PagedDataGrid.PageCount;
        }

        private void FirstButton_Click(object sender, EventArgs e)
        {
            this.LoadData();
        }

        private void SecondButton_Click(object sender, EventArgs e)
        {
            Dictionary<string, object> row = this.PagedDataGrid.SelectedRow;
            if (row == null)
            {
                return;
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (DataGridViewColumn column in this.PagedDataGrid.Columns)
            {
                object value;
                if (column.Visible && row.TryGetValue(column.Name, out value))
                {
                    sb.Append(column.HeaderText).Append(": ").Append(value).AppendLine();
                }
            }
            MessageBox.Show(sb.ToString(), this.Text);
        }

        private void ThirdButton_Click(object sender, EventArgs e)
        {
            this.PagedDataGrid.GoToPage(0);
        }

        private void FourthButton_Click(object sender, EventArgs e)
        {
            this.PagedDataGrid.GoToPage(this.PagedDataGrid.PageCount - 1);
        }

        private void FifthButton_Click(object sender, EventArgs e)
        {
            this.PagedDataGrid.GoToPage(this.PagedDataGrid.CurrentPage - 1);
        }

        private void SixthButton_Click(object sender, EventArgs e)
        {
            this.PagedDataGrid.GoToPage(this.PagedDataGrid.CurrentPage + 1);
        }

        private void DataGrid_GoToPage(object sender, EventArgs e)
        {
            this.ShowPageText();
        }

        private void DataGrid_RowClick(object sender, EventArgs e)
        {
            this.SecondButton.Enabled = this.PagedDataGrid.SelectedRow != null;
        }

        private void DataGrid_RowSelectionChanged(object sender, EventArgs e)
        {
            this.SecondButton.Enabled = this.PagedDataGrid.SelectedRow != null;
        }

        private void DataGrid_RowDoubleClick(object sender, EventArgs e)
        {
            this.SecondButton_Click(sender, e);
        }

        /// <summary>Void invoices (column 11292 = 1) are drawn in grey.</summary>
        private void DataGrid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            DataGridViewRow row = this.PagedDataGrid.DataGrid.Rows[e.RowIndex];
            Dictionary<string, object> data = row.Tag as Dictionary<string, object>;
            object zfbz;
            if (data != null && data.TryGetValue(LocalizationHelper.LocalizedStrings.GetString(11292), out zfbz) && Equals(zfbz, 1))
            {
                row.DefaultCellStyle.ForeColor = Color.Gray;
            }
        }

        private void DataGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
        }

        private void DataGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void SearchTextBox_Paint(object sender, PaintEventArgs e)
        {
        }

        private void SearchTextBox_GotFocus(object sender, EventArgs e)
        {
            if (this.SearchTextBox.ForeColor == Color.Gray)
            {
                this.SearchTextBox.Text = "";
                this.SearchTextBox.ForeColor = Color.Black;
                this.SearchTextBox.Font = new Font(this.SearchTextBox.Font, FontStyle.Regular);
            }
        }

        private void SearchTextBox_LostFocus(object sender, EventArgs e)
        {
            if (this.SearchTextBox.Text.Length == 0)
            {
                this.SearchTextBox.ForeColor = Color.Gray;
                this.SearchTextBox.Font = new Font(this.SearchTextBox.Font, FontStyle.Italic);
            }
        }

        private void SearchTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.ApplyFilter();
            }
        }

        private void FaPiaoChaXun_FPFZ_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.allRows.Clear();
        }
    }
}
