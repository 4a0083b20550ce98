using Alritec.Framework.MainForm.Properties;
using StringTable = StringLookup.StringTable;

namespace Alritec.Framework.MainForm
{
	partial class MainMenuForm
	{
		private System.Windows.Forms.Button btnFPGuanLi;

		private System.Windows.Forms.Button btnFPkj;

		private System.Windows.Forms.Button btnxxyha;

		private System.Windows.Forms.Button btnmssz;

		private System.Windows.Forms.Button btnljci;

		private System.Windows.Forms.Button btnszwh;

		private System.Windows.Forms.Button btnqkcx;

		private System.Windows.Forms.Button btnbbgl;

		private System.Windows.Forms.Button btnCState;

		private System.Windows.Forms.ContextMenuStrip fpkjcd;

		private System.Windows.Forms.ContextMenuStrip fpgl;

		private System.Windows.Forms.ToolStripMenuItem fpgl_hztjd;

		private System.Windows.Forms.ToolStripMenuItem fpgl_xfqd;

		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem6;

		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem1;

		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem4;

		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem7;

		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem17;

		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			if (StringTable.Check(0x94))
			{
				this.components = new System.ComponentModel.Container();
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainMenuForm));
				this.btnFPGuanLi = new System.Windows.Forms.Button();
				this.btnFPkj = new System.Windows.Forms.Button();
				this.btnxxyha = new System.Windows.Forms.Button();
				this.btnmssz = new System.Windows.Forms.Button();
				this.btnljci = new System.Windows.Forms.Button();
				this.btnszwh = new System.Windows.Forms.Button();
				this.btnqkcx = new System.Windows.Forms.Button();
				this.btnbbgl = new System.Windows.Forms.Button();
				this.btnCState = new System.Windows.Forms.Button();
				this.fpkjcd = new System.Windows.Forms.ContextMenuStrip(components);
				this.ToolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
				this.ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
				this.ToolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
				this.ToolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
				this.fpgl = new System.Windows.Forms.ContextMenuStrip(components);
				this.fpgl_hztjd = new System.Windows.Forms.ToolStripMenuItem();
				this.fpgl_xfqd = new System.Windows.Forms.ToolStripMenuItem();
				this.ToolStripMenuItem17 = new System.Windows.Forms.ToolStripMenuItem();
				base.NavPanle.SuspendLayout();
				this.fpkjcd.SuspendLayout();
				this.fpgl.SuspendLayout();
				base.SuspendLayout();
				base.NavPanle.BackgroundImage = (System.Drawing.Image)Resources.NavBackground();
				base.NavPanle.Controls.Add(this.btnFPGuanLi);
				base.NavPanle.Controls.Add(this.btnFPkj);
				base.NavPanle.Controls.Add(this.btnxxyha);
				base.NavPanle.Controls.Add(this.btnmssz);
				base.NavPanle.Controls.Add(this.btnljci);
				base.NavPanle.Controls.Add(this.btnszwh);
				base.NavPanle.Controls.Add(this.btnqkcx);
				base.NavPanle.Controls.Add(this.btnbbgl);
				base.NavPanle.Controls.Add(this.btnCState);
				this.btnFPGuanLi.Image = (System.Drawing.Image)Resources.FPGuanLiImage();
				this.btnFPGuanLi.Location = new System.Drawing.Point(679, 325);
				this.btnFPGuanLi.Name = StringTable.Get(6936);
				this.btnFPGuanLi.Size = new System.Drawing.Size(65, 75);
				this.btnFPGuanLi.TabIndex = 9;
				this.btnFPGuanLi.UseVisualStyleBackColor = true;
				this.btnFPGuanLi.Click += new System.EventHandler(btnFPGuanLi_Click);
				this.btnFPkj.Image = (System.Drawing.Image)Resources.FPkjImage();
				this.btnFPkj.Location = new System.Drawing.Point(396, 228);
				this.btnFPkj.Name = StringTable.Get(6956);
				this.btnFPkj.Size = new System.Drawing.Size(65, 75);
				this.btnFPkj.TabIndex = 12;
				this.btnFPkj.UseVisualStyleBackColor = true;
				this.btnFPkj.Click += new System.EventHandler(btnFPkj_Click);
				this.btnxxyha.Image = (System.Drawing.Image)Resources.XxyhaImage();
				this.btnxxyha.Location = new System.Drawing.Point(679, 128);
				this.btnxxyha.Name = StringTable.Get(6974);
				this.btnxxyha.Size = new System.Drawing.Size(65, 75);
				this.btnxxyha.TabIndex = 11;
				this.btnxxyha.UseVisualStyleBackColor = true;
				this.btnxxyha.Click += new System.EventHandler(btnxxyha_Click);
				this.btnmssz.Image = (System.Drawing.Image)Resources.MsszImage();
				this.btnmssz.Location = new System.Drawing.Point(217, 398);
				this.btnmssz.Name = StringTable.Get(6992);
				this.btnmssz.Size = new System.Drawing.Size(65, 75);
				this.btnmssz.TabIndex = 13;
				this.btnmssz.UseVisualStyleBackColor = true;
				this.btnmssz.Click += new System.EventHandler(btnmssz_Click);
				this.btnljci.Image = Resources.发票作废;
				this.btnljci.Location = new System.Drawing.Point(545, 325);
				this.btnljci.Name = StringTable.Get(7010);
				this.btnljci.Size = new System.Drawing.Size(65, 75);
				this.btnljci.TabIndex = 10;
				this.btnljci.UseVisualStyleBackColor = true;
				this.btnljci.Click += new System.EventHandler(btnljci_Click);
				this.btnszwh.Image = (System.Drawing.Image)Resources.SzwhImage();
				this.btnszwh.Location = new System.Drawing.Point(217, 228);
				this.btnszwh.Name = StringTable.Get(7028);
				this.btnszwh.Size = new System.Drawing.Size(65, 75);
				this.btnszwh.TabIndex = 14;
				this.btnszwh.UseVisualStyleBackColor = true;
				this.btnszwh.Click += new System.EventHandler(btnszwh_Click);
				this.btnqkcx.Image = (System.Drawing.Image)Resources.QkcxImage();
				this.btnqkcx.Location = new System.Drawing.Point(545, 128);
				this.btnqkcx.Name = StringTable.Get(7046);
				this.btnqkcx.Size = new System.Drawing.Size(65, 75);
				this.btnqkcx.TabIndex = 7;
				this.btnqkcx.UseVisualStyleBackColor = true;
				this.btnqkcx.Click += new System.EventHandler(btnqkcx_Click);
				this.btnbbgl.Image = (System.Drawing.Image)Resources.BbglImage();
				this.btnbbgl.Location = new System.Drawing.Point(217, 58);
				this.btnbbgl.Name = StringTable.Get(7064);
				this.btnbbgl.Size = new System.Drawing.Size(65, 75);
				this.btnbbgl.TabIndex = 6;
				this.btnbbgl.UseVisualStyleBackColor = true;
				this.btnbbgl.Click += new System.EventHandler(btnbbgl_Click);
				this.btnCState.Image = (System.Drawing.Image)Resources.CStateImage();
				this.btnCState.Location = new System.Drawing.Point(50, 228);
				this.btnCState.Name = StringTable.Get(7082);
				this.btnCState.Size = new System.Drawing.Size(65, 75);
				this.btnCState.TabIndex = 8;
				this.btnCState.UseVisualStyleBackColor = true;
				this.btnCState.Click += new System.EventHandler(btnCState_Click);
				this.fpkjcd.Items.AddRange(new System.Windows.Forms.ToolStripItem[4]
				{
					this.ToolStripMenuItem6,
					this.ToolStripMenuItem1,
					this.ToolStripMenuItem4,
					this.ToolStripMenuItem7
				});
				this.fpkjcd.Name = StringTable.Get(7100);
				this.fpkjcd.Size = new System.Drawing.Size(261, 92);
				this.ToolStripMenuItem6.Name = StringTable.Get(7118);
				this.ToolStripMenuItem6.Size = new System.Drawing.Size(260, 22);
				this.ToolStripMenuItem6.Text = StringTable.Get(7154);
				this.ToolStripMenuItem6.Click += new System.EventHandler(ToolStripMenuItem6_Click);
				this.ToolStripMenuItem1.Name = StringTable.Get(7186);
				this.ToolStripMenuItem1.Size = new System.Drawing.Size(260, 22);
				this.ToolStripMenuItem1.Text = StringTable.Get(7222);
				this.ToolStripMenuItem1.Click += new System.EventHandler(ToolStripMenuItem1_Click);
				this.ToolStripMenuItem4.Name = StringTable.Get(7254);
				this.ToolStripMenuItem4.Size = new System.Drawing.Size(260, 22);
				this.ToolStripMenuItem4.Text = StringTable.Get(7290);
				this.ToolStripMenuItem4.Click += new System.EventHandler(ToolStripMenuItem4_Click);
				this.ToolStripMenuItem7.Name = StringTable.Get(7330);
				this.ToolStripMenuItem7.Size = new System.Drawing.Size(260, 22);
				this.ToolStripMenuItem7.Text = StringTable.Get(7366);
				this.ToolStripMenuItem7.Click += new System.EventHandler(ToolStripMenuItem7_Click);
				this.fpgl.Items.AddRange(new System.Windows.Forms.ToolStripItem[3]
				{
					this.fpgl_hztjd,
					this.fpgl_xfqd,
					this.ToolStripMenuItem17
				});
				this.fpgl.Name = StringTable.Get(7402);
				this.fpgl.Size = new System.Drawing.Size(269, 92);
				this.fpgl_hztjd.Name = StringTable.Get(7422);
				this.fpgl_hztjd.Size = new System.Drawing.Size(268, 22);
				this.fpgl_hztjd.Text = StringTable.Get(7452);
				this.fpgl_hztjd.Click += new System.EventHandler(fpgl_hztjd_Click);
				this.fpgl_xfqd.Name = StringTable.Get(7484);
				this.fpgl_xfqd.Size = new System.Drawing.Size(268, 22);
				this.fpgl_xfqd.Text = StringTable.Get(7520);
				this.fpgl_xfqd.Click += new System.EventHandler(fpgl_xfqd_Click);
				this.ToolStripMenuItem17.Name = StringTable.Get(7556);
				this.ToolStripMenuItem17.Size = new System.Drawing.Size(268, 22);
				this.ToolStripMenuItem17.Text = StringTable.Get(7586);
				this.ToolStripMenuItem17.Click += new System.EventHandler(ToolStripMenuItem17_Click);
				base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
				base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				base.ClientSize = new System.Drawing.Size(800, 530);
				base.Icon = (System.Drawing.Icon)resources.GetObject(StringTable.Get(1274));
				base.Name = StringTable.Get(7622);
				this.Text = StringTable.Get(7662);
				base.Load += new System.EventHandler(MainMenuForm_Load);
				base.Controls.SetChildIndex(base.NavPanle, 0);
				base.NavPanle.ResumeLayout(false);
				this.fpkjcd.ResumeLayout(false);
				this.fpgl.ResumeLayout(false);
				base.ResumeLayout(false);
			}
		}

		protected override void Dispose(bool disposing)
		{
			bool num = !disposing || components == null;
			if (!num)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
