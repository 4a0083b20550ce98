/*
 * Small modal message box with a title label, a message label and one OK button. ShowMsgDialog
 * fills both labels and blocks in ShowDialog until the box is closed. Instance hands out a shared
 * copy, created lazily under a double-checked lock on syncHelper. OnClosing disposes the form and
 * clears that shared copy if it is the one closing, so the next Instance call builds a new form.
 * Callers may also construct their own, as FileDownloadForm does.
 */
using static NPrint.LogHelper;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NPrint
{
    public class MsgForm : Form
    {
        private static MsgForm _Instance = null;

        private static readonly object syncHelper = new object();  

        Label titleLabel;

        Button btnOK;

        Panel pnBottom;

        Label messageLabel;

        private System.ComponentModel.IContainer components = null;

        public MsgForm()
        {
            InitializeComponent();
        }

        public static MsgForm Instance()
        {
            if (_Instance == null)
            {
                lock (syncHelper)
                {
                    // Checked again inside the lock so two threads that both saw null create only
                    // one form.
                    if (_Instance == null)
                    {
                        _Instance = new MsgForm();
                    }
                }
            }
            return _Instance;
        }
        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="titleMsg"></param>
        /// <param name="infoMsg"></param>
        public void ShowMsgDialog(string titleMsg, string infoMsg)
        {
            // titleLabel is hidden in the designer setup, so only infoMsg is visible to the user.
            titleLabel.Text = titleMsg;
            messageLabel.Text = infoMsg;
            this.BringToFront();
            this.Focus();
            this.ShowDialog();
        }        
       

        #region 重写事件
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The form is disposed on every close, so each instance can be shown only once.
            Dispose();
            lock (syncHelper)
            {
                // The comparison keeps the closing of a separately constructed MsgForm from
                // clearing the shared instance.
                if (_Instance == this)
                {
                    _Instance = null;
                }
            }
        }
        #endregion


        /// <summary>
        /// btnOK also carries DialogResult.OK from the designer, so either path ends ShowDialog
        /// with OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;            
        }

        #region 该类的设计器生成的代码
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnBottom = new System.Windows.Forms.Panel();
            this.messageLabel = new System.Windows.Forms.Label();
            this.pnBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.titleLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            this.titleLabel.Location = new System.Drawing.Point(2, 2);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(100, 20);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "服务器消息";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.titleLabel.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(347, 11);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // pnBottom
            // 
            this.pnBottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pnBottom.Controls.Add(this.btnOK);
            this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnBottom.Location = new System.Drawing.Point(0, 149);
            this.pnBottom.Name = "pnBottom";
            this.pnBottom.Size = new System.Drawing.Size(439, 47);
            this.pnBottom.TabIndex = 2;
            // 
            // messageLabel
            // 
            this.messageLabel.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.messageLabel.Location = new System.Drawing.Point(0, 22);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(439, 124);
            this.messageLabel.TabIndex = 3;
            this.messageLabel.Text = "initialized";
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MsgForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(439, 196);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.pnBottom);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MsgForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "提示";
            this.TopMost = true;
            this.pnBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
