using System;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Controls;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// 检查注册文件是否过期
    /// </summary>
    public partial class CheckRegFileOutDate : BaseForm
    {
        /// <summary>
        /// 总注册文件数
        /// </summary>
        public int iTotalRegFiles
        {
            get
            {
                return this.listHasMessage.Count + this.listOnlyVer.Count;
            }
        }
        /// <summary>
        /// 资源释放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            #region 原有代码

            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new DataGridViewCellStyle();
            var dataGridViewCellStyle3 = new DataGridViewCellStyle();
            var dataGridViewCellStyle4 = new DataGridViewCellStyle();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckRegFileOutDate));
            this.dataGridTable = new CustomStyleDataGrid();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridTable)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridTable
            // 
            this.dataGridTable.AborCellPainting = false;
            this.dataGridTable.AllowColumnHeadersVisible = true;
            this.dataGridTable.AllowUserToAddRows = false;
            this.dataGridTable.AllowUserToDeleteRows = false;
            this.dataGridTable.AllowUserToResizeColumns = false;
            this.dataGridTable.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(255, 250, 240);
            this.dataGridTable.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridTable.BackgroundColor = SystemColors.ButtonFace;
            this.dataGridTable.BorderStyle = BorderStyle.None;
            this.dataGridTable.CellBorderStyle = DataGridViewCellBorderStyle.SingleVertical;
            this.dataGridTable.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(0, 144, 217);
            dataGridViewCellStyle2.Font = new Font(StringLookup.StringTable.GetString(430), 10F, FontStyle.Bold);
            dataGridViewCellStyle2.ForeColor = Color.White;
            this.dataGridTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridTable.ColumnHeadersHeight = 0;
            this.dataGridTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = Color.FromArgb(238, 250, 255);
            dataGridViewCellStyle3.Font = new Font(StringLookup.StringTable.GetString(754), 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle3.ForeColor = Color.FromArgb(77, 76, 74);
            dataGridViewCellStyle3.SelectionBackColor = Color.FromArgb(115, 148, 179);
            dataGridViewCellStyle3.SelectionForeColor = Color.White;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
            this.dataGridTable.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridTable.Dock = DockStyle.Fill;
            this.dataGridTable.EnableHeadersVisualStyles = false;
            this.dataGridTable.GridColor = Color.Gray;
            this.dataGridTable.GridStyle = CustomStyle.DotGray;
            this.dataGridTable.Location = new Point(0, 0);
            this.dataGridTable.Name = StringLookup.StringTable.GetString(2344);
            this.dataGridTable.ReadOnly = true;
            this.dataGridTable.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = Color.White;
            dataGridViewCellStyle4.SelectionBackColor = Color.SlateGray;
            this.dataGridTable.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridTable.RowTemplate.Height = 23;
            this.dataGridTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridTable.Size = new Size(320, 175);
            this.dataGridTable.TabIndex = 9;
            // 
            // CheckRegFileOutDate
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new Size(320, 175);
            this.Controls.Add(this.dataGridTable);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject(StringLookup.StringTable.GetString(1274))));
            this.MaximizeBox = false;
            this.Name = StringLookup.StringTable.GetString(2400);
            this.Text = StringLookup.StringTable.GetString(2442);
            this.Load += (new EventHandler(this.CheckRegFileOutDate_Load));
            ((System.ComponentModel.ISupportInitialize)(this.dataGridTable)).EndInit();
            this.ResumeLayout(false);

            #endregion
        }
        #endregion

        private Alritec.Framework.Plugin.Core.Controls.CustomStyleDataGrid dataGridTable;
    }
}
