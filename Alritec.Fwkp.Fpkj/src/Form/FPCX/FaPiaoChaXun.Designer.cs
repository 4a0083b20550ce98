using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Fwkp.BusinessObject;

namespace Alritec.Fwkp.Fpkj.Form.FPCX
{
    /// <summary>
    /// Invoice query: the program's issued invoices of one kind and month, with buyer, seller and
    /// amount columns whose headers follow the kind (ConvertColumnName).
    /// </summary>
    public partial class FaPiaoChaXun
    {
        private DataGridView dataGridView;
        private ComboBox kindBox;
        private ComboBox monthBox;
        private Panel topPanel;

        /// <summary>Raised when the month shown changes.</summary>
        public event EventHandler<MonthChangeEventArgs> MonthChanged;

        private static readonly string[] ColumnNames =
        {
            "FPDM", "FPHM", "KPRQ", "GFMC", "GFSBH", "GFDZDH", "GFYHZH", "XFMC", "XFSBH", "XFDZDH", "XFYHZH",
            "HJJE", "HJSE", "JSHJ", "CZJE", "ZFBZ", "SPRQ_CX", "JBR", "SPSJ",
        };

        public FaPiaoChaXun()
        {
            this.InitializeComponent();
            this.LoadData();
        }

        private void InitializeComponent()
        {
            this.dataGridView = new DataGridView();
            this.kindBox = new ComboBox();
            this.monthBox = new ComboBox();
            this.topPanel = new Panel();
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.ReadOnly = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.RowHeadersVisible = false;
            foreach (string name in ColumnNames)
            {
                this.dataGridView.Columns.Add(name, name);
            }
            this.kindBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // By name: the kinds have other spellings of the same value, which ToString may pick.
            this.kindBox.Items.AddRange(new object[] { "ZYFP", "PTFP", "HYFP", "JDCFP", "JSFP", "ESC", "DZFP" });
            this.kindBox.SelectedIndex = 0;
            this.kindBox.SelectedIndexChanged += (s, e) => this.LoadData();
            this.monthBox.DropDownStyle = ComboBoxStyle.DropDownList;
            for (int month = 1; month <= 12; month++)
            {
                this.monthBox.Items.Add(month);
            }
            this.monthBox.SelectedIndex = this.TaxCardInstance.TaxClock.Month - 1;
            this.monthBox.SelectedIndexChanged += (s, e) =>
            {
                this.MonthChanged?.Invoke(this, new MonthChangeEventArgs { Month = this.Month });
                this.LoadData();
            };
            this.kindBox.Location = new Point(4, 4);
            this.monthBox.Location = new Point(140, 4);
            this.topPanel.Height = 30;
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Controls.Add(this.kindBox);
            this.topPanel.Controls.Add(this.monthBox);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.topPanel);
            this.Text = "发票查询";
            this.TabText = this.Text;
            this.ClientSize = new Size(900, 500);
        }

        public InvoiceType2 Kind
        {
            get { return (InvoiceType2)Enum.Parse(typeof(InvoiceType2), (string)this.kindBox.SelectedItem); }
        }

        public int Month
        {
            get { return (int)this.monthBox.SelectedItem; }
            set { this.monthBox.SelectedItem = value; }
        }

        public DataGridView Grid
        {
            get { return this.dataGridView; }
        }

        /// <summary>Shows the stored invoices of the chosen kind issued in the chosen month (any year).</summary>
        public void LoadData()
        {
            this.dataGridView.Rows.Clear();
            foreach (InvoiceRecord fpxx in InvoiceStore.All())
            {
                DateTime kprq;
                if (fpxx.fplx != this.Kind || !DateTime.TryParse(fpxx.kprq, out kprq) || kprq.Month != this.Month)
                {
                    continue;
                }
                decimal je = Common.Tool.ObjectToDecimal(fpxx.je);
                decimal se = Common.Tool.ObjectToDecimal(fpxx.se);
                this.dataGridView.Rows.Add(fpxx.fpdm, fpxx.fphm, fpxx.kprq, fpxx.gfmc, fpxx.gfsh, fpxx.gfdzdh, fpxx.gfyhzh,
                    fpxx.xfmc, fpxx.xfsh, fpxx.xfdzdh, fpxx.xfyhzh, je, se, je + se, "", fpxx.zfbz ? 1 : 0, "", "", "");
            }
            this.ConvertColumnName(this.dataGridView.Columns, ((int)(this.Kind == InvoiceType2.ZYFP ? InvoiceType2.ZZSFP : this.Kind)).ToString());
        }
    }
}
