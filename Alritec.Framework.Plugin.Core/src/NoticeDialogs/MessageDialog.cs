/*
 * Shows a fixed-size, always-on-top message window, centred on screen, with a read-only scrolling
 * text area, a picture box and two buttons. The constructor that takes text builds the controls
 * through InitializeComponent before filling the text box. The button handlers set DialogResult to
 * Ignore for OK and to Cancel for cancel, then call Close. The control box is hidden, so there is
 * no title-bar close button.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using Alritec.Framework.Plugin.Core.Controls;
namespace NoticeDialogs {
    /// <summary>
    /// 数据导入对话框
    /// </summary>
    internal class MessageDialog : Form {
        private Alritec.Framework.Plugin.Core.Controls.AlritecBTN cancelButton;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components =
            null;
        private Alritec.Framework.Plugin.Core.Controls.AlritecTXT messageTextBox;
        private Alritec.Framework.Plugin.Core.Controls.AlritecBTN okButton;
        private Alritec.Framework.Plugin.Core.Controls.AlritecPIC pictureBoxImage;

        /// <summary>
        /// 数据导入对话框构造函数
        /// </summary>
        internal MessageDialog () {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent ();
        }

        /// <summary>
        /// 数据导入对话框构造函数(带初始化信息显示)
        /// </summary>
        /// <param name="txt">信息信息</param>
        internal MessageDialog (string txt) {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent ();
            // messageTextBox exists only after InitializeComponent has run, so assigning the text
            // any earlier would dereference null.
            messageTextBox.Text = txt;
        }


        /// <summary>
        /// 取消操作处理事件
        /// 设置操作返回值，并关闭对话框
        /// </summary>
        /// <param name="sender">指示事件源</param>
        /// <param name="e">指示事件属性</param>
        private void CancelButton_Click (object sender, System.EventArgs e) {
            // The Esc key also reaches this handler, because the form's CancelButton is this
            // button.
            DialogResult = DialogResult.Cancel;
            Close ();
        }

        /// <summary>
        /// 清除所有正在使用的资源。
        /// </summary>
        protected override void Dispose (bool disposing) {
            // components is disposed only on explicit disposal (disposing true) and only when it
            // is not null; base.Dispose runs in every case.
            bool skip = !disposing || components == null;
            if (!skip) {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent () {
            
            // Controls are created first, then configured between BeginInit/SuspendLayout and
            // EndInit/ResumeLayout, so property changes do not trigger layout until PerformLayout
            // at the end.
            okButton = new Alritec.Framework.Plugin.Core.Controls.AlritecBTN ();
            pictureBoxImage = new Alritec.Framework.Plugin.Core.Controls.AlritecPIC ();
            messageTextBox = new Alritec.Framework.Plugin.Core.Controls.AlritecTXT ();
            cancelButton = new Alritec.Framework.Plugin.Core.Controls.AlritecBTN ();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxImage)).BeginInit ();
            this.SuspendLayout ();
            // 
            // bok
            // 
            okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            // The designer gives okButton DialogResult.Cancel, but OkButton_Click assigns Ignore
            // and then closes, so OK ends with Ignore.
            okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            okButton.Location = new System.Drawing.Point (86, 139);
            okButton.Name = "bok";
            okButton.Size = new System.Drawing.Size (75, 23);
            okButton.TabIndex = 0;
            okButton.Text = "确定(&O)";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler (OkButton_Click);
            // 
            // pictureBoxImage
            // 
            pictureBoxImage.Location = new System.Drawing.Point (2, 12);
            pictureBoxImage.Name = "pictureBoxImage";
            pictureBoxImage.Size = new System.Drawing.Size (112, 113);
            pictureBoxImage.TabIndex = 1;
            pictureBoxImage.TabStop = false;
            // 
            // textBoxImportInformation
            // 
            messageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            messageTextBox.BackColor = System.Drawing.SystemColors.MenuBar;
            messageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            messageTextBox.Location = new System.Drawing.Point (120, 12);
            messageTextBox.Multiline = true;
            messageTextBox.Name = "textBoxImportInformation";
            messageTextBox.ReadOnly = true;
            messageTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            messageTextBox.Size = new System.Drawing.Size (296, 113);
            messageTextBox.TabIndex = 3;
            // 
            // bcancel
            // 
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point (268, 139);
            cancelButton.Name = "bcancel";
            cancelButton.Size = new System.Drawing.Size (75, 23);
            cancelButton.TabIndex = 4;
            cancelButton.Text = "取消(&C)";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler (CancelButton_Click);
            // 
            // ImpResultForm
            // 
            AcceptButton = (System.Windows.Forms.IButtonControl)okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = (System.Windows.Forms.IButtonControl)cancelButton;
            this.CausesValidation = false;
            ClientSize = new System.Drawing.Size (428, 171);
            // With ControlBox false the title bar has no close button, so the window is meant to
            // be closed with the two buttons.
            ControlBox = false;
            this.Controls.Add (cancelButton);
            this.Controls.Add (messageTextBox);
            this.Controls.Add (pictureBoxImage);
            this.Controls.Add (okButton);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "ImpResultForm";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "数据导入结果消息对话框";
            TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(pictureBoxImage)).EndInit ();
            this.ResumeLayout (false);
            this.PerformLayout ();
        }
        #endregion

        /// <summary>
        /// 确定操作处理事件
        /// 设置操作返回值，并关闭对话框
        /// </summary>
        /// <param name="sender">指示事件源</param>
        /// <param name="e">指示事件属性</param>
        private void OkButton_Click (object sender, System.EventArgs e) {
            // The result is Ignore, not OK, so a caller comparing the dialog result with
            // DialogResult.OK will not see a match.
            DialogResult = DialogResult.Ignore;
            Close ();
        }
    }
}
