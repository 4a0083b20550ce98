using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Fwkp.BusinessObject;
using Alritec.Fwkp.Fpkj.Common;
using Alritec.Fwkp.Fpkj.DAL;

namespace Alritec.Fwkp.Fpkj.Form.FPZF
{
    /// <summary>
    /// Voiding issued invoices: the program's issued invoices that are not void yet, and a
    /// button that voids the selected one through the void service.
    /// </summary>
    public partial class FaPiaoZuoFei_YiKai
    {
        private PagedDataGrid dataGridView;
        private ToolStrip toolStrip;
        private ToolStripButton voidButton;
        private ToolStripButton refreshButton;

        public FaPiaoZuoFei_YiKai()
        {
            this.InitializeComponent();
            this.InitColumnHead();
            this.LoadData();
        }

        private void InitializeComponent()
        {
            this.dataGridView = new PagedDataGrid();
            this.toolStrip = new ToolStrip();
            this.refreshButton = new ToolStripButton("刷新");
            this.voidButton = new ToolStripButton("作废");
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.refreshButton, this.voidButton });
            this.refreshButton.Click += (s, e) => this.LoadData();
            this.voidButton.Click += (s, e) => this.VoidSelected();
            this.dataGridView.ReadOnly = true;
            this.dataGridView.Dock = DockStyle.Fill;
            this.toolStrip.Dock = DockStyle.Top;
            ControlStyleUtil.SetToolStripStyle(this.toolStrip);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.toolStrip);
            this.Text = "已开发票作废";
            this.TabText = this.Text;
            this.ClientSize = new Size(900, 500);
        }

        /// <summary>The issued invoices that are not void.</summary>
        public void LoadData()
        {
            List<InvoiceRecord> open = InvoiceStore.All().FindAll(fpxx => !fpxx.zfbz);
            using (XXFP xxfp = new XXFP())
            {
                this.dataGridView.SetRows(xxfp.ToRows(open));
            }
        }

        public List<Dictionary<string, object>> GridRows
        {
            get { return this.dataGridView.Rows; }
        }

        /// <summary>Voids the selected invoice; false (with the reason shown) when the service refuses.</summary>
        public bool VoidSelected()
        {
            Dictionary<string, object> row = this.dataGridView.SelectedRow;
            if (row == null)
            {
                return false;
            }
            string fpdm = Convert.ToString(row[Res(154)]);
            int fphm = Tool.ObjectToInt(row[Res(142)]);
            InvoiceRecord fpxx = FPYiKaiZuoFeiWenBenJieKouShareMethods.Find(fpdm, fphm);
            object[] result = Alritec.Framework.Plugin.Core.Service.ServiceFactory.InvokePubService(
                typeof(FPYiKaiZuoFeiWenBenJieKouShareMethods).FullName,
                new object[] { fpxx == null ? "0" : Invoice.FPLX2Str(fpxx.fplx), fpdm, fphm, "" });
            bool ok = result != null && Convert.ToString(result[0]) == "true";
            if (!ok)
            {
                MessageBox.Show(result != null && result.Length > 1 ? Convert.ToString(result[1]) : "", this.Text);
            }
            this.LoadData();
            return ok;
        }
    }
}
