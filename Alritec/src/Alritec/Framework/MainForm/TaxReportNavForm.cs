/*
 * Shows a navigation screen of image buttons, each of which starts a named application function.
 * On load it passes the MDI parent's main menu strip and both string lists to
 * MenuFunctionCollector.GetShowNoticeMenuName, then enables each button only when its key string
 * is in noticePageName. A click passes that same key to ToolUtil.RunFuction, so the key in the
 * enable check and the key in the click handler must stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Alritec.Framework.MainForm.Properties;
using Alritec.Framework.Plugin.Core.Util;
using MenuCollection;

namespace Alritec.Framework.MainForm
{
    //导航菜单窗体
    public class TaxReportNavForm : BaseNavForm
    {
        //显示所有菜单
        List<string> noticePageName = new List<string>();

        List<string> menuPageName = new List<string>();
        private Button billingSceneButton;
        private Button loginFunctionButton;
        private Button operationFlowButton;
        private Button operationGuideButton;
        private Button operationNavigationButton;
        private Button recentOperationsButton;
        private Button searchForInvoiceButton;
        private IContainer components;

        public TaxReportNavForm()
        {
            this.InitializeComponent();
        }

        void TaxReportNavForm_Load(object sender, EventArgs e)
        {
            // MdiParent must be set before the form loads; without one, reading MainMenuStrip
            // throws a NullReferenceException.
            MenuFunctionCollector.GetShowNoticeMenuName(this.MdiParent.MainMenuStrip, this.menuPageName, this.noticePageName);
            this.setButtonEnabled();
        }

        private void setButtonEnabled()
        {
            // A key missing from the list disables its button; for example, if noticePageName
            // lacks "KJCJ", billingSceneButton stays disabled.
            billingSceneButton.Enabled = noticePageName.Contains("KJCJ");
            operationFlowButton.Enabled = noticePageName.Contains("BSZSC");
            operationGuideButton.Enabled = noticePageName.Contains("RKZSC");
            recentOperationsButton.Enabled = noticePageName.Contains("RecentOperations");
            loginFunctionButton.Enabled = noticePageName.Contains("FunctionPage");
            operationNavigationButton.Enabled = noticePageName.Contains("BSZDQ");
            // InitializeComponent hides searchForInvoiceButton, so enabling it here does not make
            // it visible.
            searchForInvoiceButton.Enabled = noticePageName.Contains("SearchInvoice");
        }
        private void toLogPage(string pageName)
        {
            // Every click handler comes through here and passes its key on unchanged.
            ToolUtil.RunFuction(pageName);
        }
        private void billingSceneButton_Click(object sender, EventArgs e)
        {
            this.toLogPage("KJCJ");
        }

        private void operationFlowButton_Click(object sender, EventArgs e)
        {
            this.toLogPage("BSZSC");
        }

        private void operationGuideButton_Click(object sender, EventArgs e)
        {
            this.toLogPage("RKZSC");
        }

        private void operationNavigationButton_Click(object sender, EventArgs e)
        {
            this.toLogPage("BSZDQ");
        }

        private void recentOperationsButton_Click(object sender, EventArgs e)
        {
            this.toLogPage("RecentOperations");
        }

        private void searchForInvoiceButton_Click(object sender, EventArgs e)
        {
            this.toLogPage("SearchInvoice");
        }
        private void loginFunctionButton_Click(object sender, EventArgs e)
        {
            this.toLogPage("FunctionPage");
        }
        /// <summary>
        /// Adds the buttons to the inherited NavPanle over its background image, each sized 0x41 by
        /// 0x4b (65 by 75 pixels), with layout suspended until all are placed.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TaxReportNavForm));
            this.billingSceneButton = new Button();
            this.loginFunctionButton = new Button();
            this.operationFlowButton = new Button();
            this.operationGuideButton = new Button();
            this.operationNavigationButton = new Button();
            this.recentOperationsButton = new Button();
            this.searchForInvoiceButton = new Button();
            this.NavPanle.SuspendLayout();
            base.SuspendLayout();
            this.NavPanle.BackgroundImage = Resources.taxnav;
            this.NavPanle.Controls.Add(this.billingSceneButton);
            this.NavPanle.Controls.Add(this.loginFunctionButton);
            this.NavPanle.Controls.Add(this.operationFlowButton);
            this.NavPanle.Controls.Add(this.operationGuideButton);
            this.NavPanle.Controls.Add(this.operationNavigationButton);
            this.NavPanle.Controls.Add(this.recentOperationsButton);
            this.NavPanle.Controls.Add(this.searchForInvoiceButton);
            this.billingSceneButton.Image = Resources.KJCJ2;
            this.billingSceneButton.Location = new Point(0x260, 0x12d);
            this.billingSceneButton.Name = "billingSceneButton";
            this.billingSceneButton.Size = new Size(0x41, 0x4b);
            this.billingSceneButton.TabIndex = 14;
            this.billingSceneButton.UseVisualStyleBackColor = true;
            this.billingSceneButton.Click += new EventHandler(this.billingSceneButton_Click);
            this.loginFunctionButton.Image = Resources.bsdq2;
            this.loginFunctionButton.Location = new Point(0xa3, 0x95);
            this.loginFunctionButton.Name = "loginFunctionButton";
            this.loginFunctionButton.Size = new Size(0x41, 0x4b);
            this.loginFunctionButton.TabIndex = 15;
            this.loginFunctionButton.UseVisualStyleBackColor = true;
            this.loginFunctionButton.Click += new EventHandler(this.loginFunctionButton_Click);
            this.operationFlowButton.Image = Resources.RKZSC1;
            this.operationFlowButton.Location = new Point(0x260, 0x95);
            this.operationFlowButton.Name = "operationFlowButton";
            this.operationFlowButton.Size = new Size(0x41, 0x4b);
            this.operationFlowButton.TabIndex = 20;
            this.operationFlowButton.UseVisualStyleBackColor = true;
            this.operationFlowButton.Click += new EventHandler(this.operationFlowButton_Click);
            this.operationGuideButton.Image = Resources.RKZSC2;
            this.operationGuideButton.Location = new Point(0x1d8, 0x95);
            this.operationGuideButton.Name = "operationGuideButton";
            this.operationGuideButton.Size = new Size(0x41, 0x4b);
            this.operationGuideButton.TabIndex = 11;
            this.operationGuideButton.UseVisualStyleBackColor = true;
            this.operationGuideButton.Click += new EventHandler(this.operationGuideButton_Click);
            this.operationNavigationButton.Image = Resources.BSZDQ2;
            this.operationNavigationButton.Location = new Point(0x131, 0x130);
            this.operationNavigationButton.Name = "operationNavigationButton";
            this.operationNavigationButton.Size = new Size(0x41, 0x4b);
            this.operationNavigationButton.TabIndex = 0x13;
            this.operationNavigationButton.UseVisualStyleBackColor = true;
            this.operationNavigationButton.Click += new EventHandler(this.operationNavigationButton_Click);
            this.recentOperationsButton.Image = Resources.FZSJC2;
            this.recentOperationsButton.Location = new Point(0x130, 0x95);
            this.recentOperationsButton.Name = "recentOperationsButton";
            this.recentOperationsButton.Size = new Size(0x41, 0x4b);
            this.recentOperationsButton.TabIndex = 12;
            this.recentOperationsButton.UseVisualStyleBackColor = true;
            this.recentOperationsButton.Click += new EventHandler(this.recentOperationsButton_Click);
            this.searchForInvoiceButton.Enabled = false;
            this.searchForInvoiceButton.Image = Resources.FPSC;
            this.searchForInvoiceButton.Location = new Point(0xa2, 0x130);
            this.searchForInvoiceButton.Name = "searchForInvoiceButton";
            this.searchForInvoiceButton.Size = new Size(0x41, 0x4b);
            this.searchForInvoiceButton.TabIndex = 13;
            this.searchForInvoiceButton.UseVisualStyleBackColor = true;
            this.searchForInvoiceButton.Visible = false;
            this.searchForInvoiceButton.Click += new EventHandler(this.searchForInvoiceButton_Click);
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(800, 530);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.Name = "TaxReportNavForm";
            this.Text = "业务导航菜单";
            base.Load += new EventHandler(this.TaxReportNavForm_Load);
            this.NavPanle.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only when disposing is true; the base class then disposes
            // the form itself.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
