/*
 * Shows a panel of seven image buttons, each of which runs one named function through
 * ToolUtil.RunFuction. On Load, MenuFunctionCollector.Collect receives the MDI parent's main menu
 * strip, the seven names in menuNames, and the empty userPermits list. RefreshButtonState then
 * enables or disables each button according to whether its name is in that list. The handler names
 * do not follow the button names, so the pairing must be read from the Click wiring in
 * InitializeComponent.
 */
using Alritec.Framework.MainForm.Properties;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using StringLookup;
using MenuCollection;

namespace Alritec.Framework.MainForm
{
	public class SystemSettingNavForm : BaseNavForm
	{
		public SystemSettingNavForm()
		{
			// Empty until Load. Before Load runs, every button keeps its default enabled state.
			this.userPermits = new List<string>();
			// The functions of this page's buttons, looked for in the main menu.
			this.menuNames = new List<string> { StringLookup.StringTable.GetString(19300), StringLookup.StringTable.GetString(19342), StringLookup.StringTable.GetString(19390), StringLookup.StringTable.GetString(19418), StringLookup.StringTable.GetString(19446), StringLookup.StringTable.GetString(19478), StringLookup.StringTable.GetString(19506) };
			this.InitializeComponent();
			// The Load handler is hooked here, after the controls exist, rather than inside
			// InitializeComponent.
			this.Load += new EventHandler(this.SystemSettingNavForm_Load);
		}

		private void SystemSettingNavForm_Load(object e, EventArgs m)
        {
			// MdiParent must be set before Load, or this dereference throws.
			MenuFunctionCollector.Collect(MdiParent.MainMenuStrip, this.menuNames, this.userPermits);
            this.RefreshButtonState();
        }

        /// <summary>
        /// Each button is matched to the name its click handler runs. For example, menuButton4
        /// checks 19300 and is wired to menuButton1_Click, which runs 19300. VERIFYCODE checks
        /// 19418 and is wired to menuButton4_Click. An empty userPermits leaves all seven buttons
        /// disabled.
        /// </summary>
        private void RefreshButtonState()
        {
			if (this.userPermits.Contains(StringLookup.StringTable.GetString(19300)))
			{
				this.menuButton4.Enabled = true;
			}
			else
			{
				this.menuButton4.Enabled = false;
			}
			if (this.userPermits.Contains(StringLookup.StringTable.GetString(19342)))
			{
				this.menuButton3.Enabled = true;
			}
			else
			{
				this.menuButton3.Enabled = false;
			}
			if (this.userPermits.Contains(StringLookup.StringTable.GetString(19390)))
			{
				this.menuButton5.Enabled = true;
			}
			else
			{
				this.menuButton5.Enabled = false;
			}
			if (this.userPermits.Contains(StringLookup.StringTable.GetString(19418)))
			{
				this.VERIFYCODE.Enabled = true;
			}
			else
			{
				this.VERIFYCODE.Enabled = false;
			}
			if (this.userPermits.Contains(StringLookup.StringTable.GetString(19446)))
			{
				this.menuButton6.Enabled = true;
			}
			else
			{
				this.menuButton6.Enabled = false;
			}
			if (this.userPermits.Contains(StringLookup.StringTable.GetString(19478)))
			{
				this.INVOICECODE.Enabled = true;
			}
			else
			{
				this.INVOICECODE.Enabled = false;
			}
			if (this.userPermits.Contains(StringLookup.StringTable.GetString(19506)))
			{
				this.menuButton7.Enabled = true;
			}
			else
			{
				this.menuButton7.Enabled = false;
			}
		}

        private void RunFunction(string name)
        {
            Alritec.Framework.Plugin.Core.Util.ToolUtil.RunFuction(name);
        }

        /// <summary>
        /// Wired to menuButton4, not menuButton1.
        /// </summary>
        private void menuButton1_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(19300));
        }

        /// <summary>
        /// Wired to menuButton3.
        /// </summary>
        private void menuButton2_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(19342));
        }

        /// <summary>
        /// Wired to menuButton5.
        /// </summary>
        private void menuButton3_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(19390));
        }

        /// <summary>
        /// Wired to VERIFYCODE.
        /// </summary>
        private void menuButton4_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(19418));
        }

        /// <summary>
        /// Wired to menuButton6.
        /// </summary>
        private void AlritecTCPSettingsID_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(19446));
        }

		/// <summary>
		/// Wired to INVOICECODE.
		/// </summary>
		private void AlritecMenuID009_Click(object sender, EventArgs e)
		{
			this.RunFunction(StringLookup.StringTable.GetString(19478));
		}

		/// <summary>
		/// Wired to menuButton7.
		/// </summary>
		private void AlritecMenuID_Click(object sender, EventArgs e)
		{
			this.RunFunction(StringLookup.StringTable.GetString(19506));
		}

		/// <summary>
		/// When adding a button, give it a field, an image, a position, a Click handler, a
		/// menuNames entry and a RefreshButtonState check, all using the same name.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemSettingNavForm));
			this.menuButton3 = new System.Windows.Forms.Button();
			this.menuButton4 = new System.Windows.Forms.Button();
			this.INVOICECODE = new System.Windows.Forms.Button();
			this.menuButton6 = new System.Windows.Forms.Button();
			this.VERIFYCODE = new System.Windows.Forms.Button();
			this.menuButton5 = new System.Windows.Forms.Button();
			this.menuButton7 = new System.Windows.Forms.Button();
			this.NavPanle.SuspendLayout();
			this.SuspendLayout();
			// 
			// NavPanle
			// 
			this.NavPanle.BackgroundImage = global::Alritec.Framework.MainForm.Properties.Resources.SystemSettingNavBackground();
			this.NavPanle.Controls.Add(this.menuButton7);
			this.NavPanle.Controls.Add(this.menuButton3);
			this.NavPanle.Controls.Add(this.menuButton4);
			this.NavPanle.Controls.Add(this.INVOICECODE);
			this.NavPanle.Controls.Add(this.menuButton6);
			this.NavPanle.Controls.Add(this.VERIFYCODE);
			this.NavPanle.Controls.Add(this.menuButton5);
			// 
			// menuButton3
			// 
			this.menuButton3.Image = global::Alritec.Framework.MainForm.Properties.Resources.SystemSettingButton3Image();
			this.menuButton3.Location = new System.Drawing.Point(225, 219);
			this.menuButton3.Name = StringLookup.StringTable.GetString(19538);
			this.menuButton3.Size = new System.Drawing.Size(65, 75);
			this.menuButton3.TabIndex = 15;
			this.menuButton3.UseVisualStyleBackColor = true;
			this.menuButton3.Click += new System.EventHandler(this.menuButton2_Click);
			// 
			// menuButton4
			// 
			this.menuButton4.Image = global::Alritec.Framework.MainForm.Properties.Resources.SystemSettingButton4Image();
			this.menuButton4.Location = new System.Drawing.Point(83, 219);
			this.menuButton4.Name = StringLookup.StringTable.GetString(19556);
			this.menuButton4.Size = new System.Drawing.Size(65, 75);
			this.menuButton4.TabIndex = 14;
			this.menuButton4.UseVisualStyleBackColor = true;
			this.menuButton4.Click += new System.EventHandler(this.menuButton1_Click);
			// 
			// INVOICECODE
			// 
			this.INVOICECODE.Image = global::Alritec.Framework.MainForm.Properties.Resources.InvoiceCodeButtonImage();
			this.INVOICECODE.Location = new System.Drawing.Point(619, 219);
			this.INVOICECODE.Name = StringLookup.StringTable.GetString(19572);
			this.INVOICECODE.Size = new System.Drawing.Size(65, 75);
			this.INVOICECODE.TabIndex = 17;
			this.INVOICECODE.UseVisualStyleBackColor = true;
			this.INVOICECODE.Click += new System.EventHandler(this.AlritecMenuID009_Click);
			// 
			// menuButton6
			// 
			this.menuButton6.Image = global::Alritec.Framework.MainForm.Properties.Resources.SystemSettingButton6Image();
			this.menuButton6.Location = new System.Drawing.Point(432, 219);
			this.menuButton6.Name = StringLookup.StringTable.GetString(19590);
			this.menuButton6.Size = new System.Drawing.Size(65, 75);
			this.menuButton6.TabIndex = 16;
			this.menuButton6.UseVisualStyleBackColor = true;
			this.menuButton6.Click += new System.EventHandler(this.AlritecTCPSettingsID_Click);
			// 
			// VERIFYCODE
			// 
			this.VERIFYCODE.Image = global::Alritec.Framework.MainForm.Properties.Resources.VerifyCodeButtonImage();
			this.VERIFYCODE.Location = new System.Drawing.Point(619, 56);
			this.VERIFYCODE.Name = StringLookup.StringTable.GetString(19608);
			this.VERIFYCODE.Size = new System.Drawing.Size(65, 75);
			this.VERIFYCODE.TabIndex = 10;
			this.VERIFYCODE.UseVisualStyleBackColor = true;
			this.VERIFYCODE.Click += new System.EventHandler(this.menuButton4_Click);
			// 
			// menuButton5
			// 
			this.menuButton5.Image = global::Alritec.Framework.MainForm.Properties.Resources.SystemSettingButton5Image();
			this.menuButton5.Location = new System.Drawing.Point(432, 56);
			this.menuButton5.Name = StringLookup.StringTable.GetString(19626);
			this.menuButton5.Size = new System.Drawing.Size(65, 75);
			this.menuButton5.TabIndex = 12;
			this.menuButton5.UseVisualStyleBackColor = true;
			this.menuButton5.Click += new System.EventHandler(this.menuButton3_Click);
			// 
			// menuButton7
			// 
			this.menuButton7.Image = global::Alritec.Framework.MainForm.Properties.Resources.SystemSettingButton7Image();
			this.menuButton7.Location = new System.Drawing.Point(432, 381);
			this.menuButton7.Name = StringLookup.StringTable.GetString(19644);
			this.menuButton7.Size = new System.Drawing.Size(65, 75);
			this.menuButton7.TabIndex = 18;
			this.menuButton7.UseVisualStyleBackColor = true;
			this.menuButton7.Click += new System.EventHandler(this.AlritecMenuID_Click);
			// 
			// SystemSettingNavForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 530);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringLookup.StringTable.GetString(1274))));
			this.Name = StringLookup.StringTable.GetString(19662);
			this.Text = StringLookup.StringTable.GetString(13580);
			this.NavPanle.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        private System.Collections.Generic.List<string> userPermits;

        private System.Collections.Generic.List<string> menuNames;

        private System.Windows.Forms.Button menuButton3;

        private System.Windows.Forms.Button menuButton4;

        private System.Windows.Forms.Button INVOICECODE;

        private System.Windows.Forms.Button menuButton6;

        private System.Windows.Forms.Button VERIFYCODE;

        private System.Windows.Forms.Button menuButton5;

        private System.Windows.Forms.Button menuButton7;
		/// <summary>
		/// The components container is disposed only on an explicit dispose, and only if it was
		/// created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
        private System.ComponentModel.IContainer components;
	}
}
