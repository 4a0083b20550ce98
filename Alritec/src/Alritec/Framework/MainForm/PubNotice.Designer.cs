namespace Alritec.Framework.MainForm
{
    partial class PubNotice
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView ugd_1;
        private System.Windows.Forms.Panel panel1;

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PubNotice));
            this.label1 = new System.Windows.Forms.Label();
            this.ugd_1 = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.ugd_1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("宋体", 27.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(653, 37);
            this.label1.TabIndex = 1;
            this.label1.Text = "公告";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ugd_1
            // 
            this.ugd_1.AllowUserToAddRows = false;
            this.ugd_1.AllowUserToDeleteRows = false;
            this.ugd_1.AllowUserToResizeColumns = false;
            this.ugd_1.AllowUserToResizeRows = false;
            this.ugd_1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.ugd_1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.ugd_1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ugd_1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.ugd_1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.ugd_1.ColumnHeadersHeight = 30;
            this.ugd_1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.ugd_1.ColumnHeadersVisible = false;
            this.ugd_1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ugd_1.GridColor = System.Drawing.SystemColors.Control;
            this.ugd_1.Location = new System.Drawing.Point(0, 44);
            this.ugd_1.MultiSelect = false;
            this.ugd_1.Name = "ugd_1";
            this.ugd_1.ReadOnly = true;
            this.ugd_1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.ugd_1.RowHeadersVisible = false;
            this.ugd_1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            this.ugd_1.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.ugd_1.RowTemplate.Height = 23;
            this.ugd_1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ugd_1.ShowCellErrors = false;
            this.ugd_1.ShowEditingIcon = false;
            this.ugd_1.ShowRowErrors = false;
            this.ugd_1.Size = new System.Drawing.Size(653, 335);
            this.ugd_1.TabIndex = 2;
            this.ugd_1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ugd_1_CellClick);
            this.ugd_1.MouseLeave += new System.EventHandler(this.ugd_1_MouseLeave);
            this.ugd_1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ugd_1_MouseMove);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 37);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(653, 7);
            this.panel1.TabIndex = 3;
            // 
            // PubNotice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(653, 379);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ugd_1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PubNotice";
            this.TabText = "公告";
            this.Text = "公告";
            this.Load += new System.EventHandler(this.PubNotice_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugd_1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
