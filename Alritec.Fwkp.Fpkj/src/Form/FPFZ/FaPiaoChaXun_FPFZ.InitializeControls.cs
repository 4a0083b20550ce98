/*
 * Prepares the form's controls once: a read-only paged grid and a toolbar of buttons and a search
 * box are created, wired to this form's event handlers, then aligned and styled. Nothing happens
 * when the localized flag check returns true.
 */
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Service;
using Alritec.Framework.Plugin.Core.Util;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
namespace Alritec.Fwkp.Fpkj.Form.FPFZ
{
	public partial class FaPiaoChaXun_FPFZ : DockForm
	{
		private void InitializeControls()
		{
			// When CheckFlag(692) returns true, the whole body is skipped, including
			// InitializeComponent, so no controls exist and no handlers are attached.
			if (!LocalizationHelper.LocalizedStrings.CheckFlag(692))
			{
				// This must run first, because every later line uses controls it creates.
				this.InitializeComponent();
				this.PagedDataGrid.xmlPath = LocalizationHelper.LocalizedStrings.GetString(35256);
				this.PagedDataGrid.ReadOnly = true;
				// Users can neither edit nor delete rows, yet a cell-end-edit handler is still
				// subscribed.
				this.PagedDataGrid.DataGrid.AllowUserToDeleteRows = false;
				this.PagedDataGrid.DataGridRowPostPaint += this.DataGrid_RowPostPaint;
				this.PagedDataGrid.DataGridCellPainting += this.DataGrid_CellPainting;
				this.PagedDataGrid.DataGridCellEndEditEvent += this.DataGrid_CellEndEdit;
				this.PagedDataGrid.DataGridRowDbClickEvent += this.DataGrid_RowDoubleClick;
				this.PagedDataGrid.GoToPageEvent += this.DataGrid_GoToPage;
				this.PagedDataGrid.DataGridRowClickEvent += this.DataGrid_RowClick;
				this.PagedDataGrid.DataGridRowSelectionChanged += this.DataGrid_RowSelectionChanged;
				this.FirstButton.Click += this.FirstButton_Click;
				this.SecondButton.Click += this.SecondButton_Click;
				this.ThirdButton.Click += this.ThirdButton_Click;
				this.SixthButton.Click += this.SixthButton_Click;
				this.FourthButton.Click += this.FourthButton_Click;
				this.FifthButton.Click += this.FifthButton_Click;
				this.SearchTextBox.Paint += this.SearchTextBox_Paint;
				// ThirdButton and FourthButton are hidden here even though their click handlers
				// were attached above.
				this.DetailButton.Visible = false;
				this.ThirdButton.Visible = false;
				this.FourthButton.Visible = false;
				// Every item is forced left first; the label and search box are then set right, so
				// this loop must stay before those two lines.
				foreach (ToolStripItem toolStripItem in this.MainToolStrip.Items)
				{
					toolStripItem.Alignment = ToolStripItemAlignment.Left;
				}
				this.RightAlignedLabel.Alignment = ToolStripItemAlignment.Right;
				this.SearchTextBox.Alignment = ToolStripItemAlignment.Right;
				ControlStyleUtil.SetToolStripStyle(this.MainToolStrip);
				// A 20-pixel left margin sets SixthButton apart from the items before it.
				this.SixthButton.Margin = new Padding(20, 1, 0, 2);
				this.SearchTextBox.AutoToolTip = true;
				this.SearchTextBox.ToolTipText = LocalizationHelper.LocalizedStrings.GetString(31822);
				this.SearchTextBox.GotFocus += this.SearchTextBox_GotFocus;
				this.SearchTextBox.LostFocus += this.SearchTextBox_LostFocus;
				this.SearchTextBox.KeyUp += this.SearchTextBox_KeyUp;
				// The search box starts gray and in 9-point italic, with the font family name
				// taken from a localized string.
				this.SearchTextBox.ForeColor = Color.Gray;
				this.SearchTextBox.Font = new Font(LocalizationHelper.LocalizedStrings.GetString(18568), 9f, FontStyle.Italic);
				base.FormClosing += this.FaPiaoChaXun_FPFZ_FormClosing;
			}
		}
	}
}
