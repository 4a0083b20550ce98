/*
 * Shows a panel of four image buttons, each of which runs one named function through
 * ToolUtil.RunFuction. On Load, MenuFunctionCollector.Collect gets the MDI parent's main menu
 * strip, the four names in menuNames, and the empty userPermits list. RefreshButtonState then
 * enables each button only if its name ended up in userPermits. The click handlers pass the same
 * four names, so a button runs the function its enabled state was judged by.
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
    /// <summary>
    /// Navigation page whose buttons are gated by what the main menu offers.
    /// </summary>
    public class SysModifyNavForm : BaseNavForm
    {
        public SysModifyNavForm()
        {
            // Starts empty, so after Load a button stays enabled only if Collect added its name.
            this.userPermits = new List<string>();
            // The functions of this page's buttons, looked for in the main menu.
            this.menuNames = new List<string> { StringLookup.StringTable.GetString(18892), StringLookup.StringTable.GetString(18966), StringLookup.StringTable.GetString(19038), StringLookup.StringTable.GetString(19150) };
            // This also wires the Load handler, so collection and button refresh happen only once
            // the form is loaded.
            this.InitializeComponent();
        }

        /// <summary>
        /// A missing name disables its button. Duplicates make no difference because Contains is
        /// used. Each name here must match the one in that button's click handler: button2 checks
        /// 18892 and runs AlritecMenuID001_Click, which also uses 18892.
        /// </summary>
        private void RefreshButtonState()
        {
            this.button2.Enabled = this.userPermits.Contains(StringLookup.StringTable.GetString(18892));
            this.button1.Enabled = this.userPermits.Contains(StringLookup.StringTable.GetString(18966));
            this.button3.Enabled = this.userPermits.Contains(StringLookup.StringTable.GetString(19038));
            this.button4.Enabled = this.userPermits.Contains(StringLookup.StringTable.GetString(19150));
        }

        private void RunFunction(string name)
        {
			Alritec.Framework.Plugin.Core.Util.ToolUtil.RunFuction(name);
        }

        private void AlritecMenuID001_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(18892));
        }

        private void AlritecMenuID002_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(18966));
        }

        private void AlritecMenuID003_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(19038));
        }

        private void AlritecMenuID004_Click(object sender, EventArgs e)
        {
            this.RunFunction(StringLookup.StringTable.GetString(19150));
        }

        private void InitializeComponent()
        {
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(SysModifyNavForm));
			this.button1 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.NavPanle.SuspendLayout();
			this.SuspendLayout();
			// 
			// NavPanle
			// 
			this.NavPanle.BackgroundImage = global::Alritec.Framework.MainForm.Properties.Resources.SysModifyNavBackground();
			this.NavPanle.Controls.Add(this.button1);
			this.NavPanle.Controls.Add(this.button4);
			this.NavPanle.Controls.Add(this.button3);
			this.NavPanle.Controls.Add(this.button2);
			// 
			// button1
			// 
			this.button1.Image = global::Alritec.Framework.MainForm.Properties.Resources.SysModifyButton1Image();
			this.button1.Location = new System.Drawing.Point(243, 133);
			this.button1.Name = StringLookup.StringTable.GetString(19192);
			this.button1.Size = new System.Drawing.Size(65, 75);
			this.button1.TabIndex = 20;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.AlritecMenuID002_Click);
			// 
			// button4
			// 
			this.button4.Image = global::Alritec.Framework.MainForm.Properties.Resources.SysModifyButton4Image();
			this.button4.Location = new System.Drawing.Point(480, 321);
			this.button4.Name = StringLookup.StringTable.GetString(19210);
			this.button4.Size = new System.Drawing.Size(65, 75);
			this.button4.TabIndex = 21;
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.AlritecMenuID004_Click);
			// 
			// button3
			// 
			this.button3.Image = global::Alritec.Framework.MainForm.Properties.Resources.SysModifyButton3Image();
			this.button3.Location = new System.Drawing.Point(243, 321);
			this.button3.Name = StringLookup.StringTable.GetString(19228);
			this.button3.Size = new System.Drawing.Size(65, 75);
			this.button3.TabIndex = 18;
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.AlritecMenuID003_Click);
			// 
			// button2
			// 
			this.button2.Image = global::Alritec.Framework.MainForm.Properties.Resources.SysModifyButton2Image();
			this.button2.Location = new System.Drawing.Point(480, 133);
			this.button2.Name = StringLookup.StringTable.GetString(19246);
			this.button2.Size = new System.Drawing.Size(65, 75);
			this.button2.TabIndex = 19;
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.AlritecMenuID001_Click);
			// 
			// SysModifyNavForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 530);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringLookup.StringTable.GetString(1274))));
			this.Name = StringLookup.StringTable.GetString(19264);
			this.Text = StringLookup.StringTable.GetString(13722);
			this.Load += new System.EventHandler(this.SysModifyNavForm_Load);
			this.NavPanle.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        private System.Collections.Generic.List<string> userPermits;

        private System.Collections.Generic.List<string> menuNames;

        private System.Windows.Forms.Button button1;

        private System.Windows.Forms.Button button4;

        private System.Windows.Forms.Button button3;

        private System.Windows.Forms.Button button2;
        protected override void Dispose(bool disposing)
        {
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Reads MdiParent, so this works only when the form is shown as an MDI child of a form
        /// with MainMenuStrip set.
        /// </summary>
        private void SysModifyNavForm_Load(object e,EventArgs m)
        {
			MenuFunctionCollector.Collect(MdiParent.MainMenuStrip, this.menuNames, this.userPermits);
            this.RefreshButtonState();
        }
    }
}
