/*
 * A small modal dialog that shows a message and an OK button, with an optional shared instance
 * from Instance(). Callers such as FileDownloadForm create their own and read DialogResult after
 * ShowMsgDialog returns. Closing disposes the form and clears the shared instance, so the next
 * Instance() call builds a new one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Print
{
    public class MsgForm : Form
    {
        public MsgForm()
        {
            InitializeComponent();
        }

        private static MsgForm m_uniqueInstance = null; //唯一实例
        private static readonly object _Locker = new object();//锁 

        /// <summary>
        /// Double-checked locking creates the shared instance at most once, until that instance
        /// closes.
        /// </summary>
        public static MsgForm Instance()
        {
            if (m_uniqueInstance == null)
            {
                lock (_Locker)
                {
                    if (m_uniqueInstance == null)
                    {
                        m_uniqueInstance = new MsgForm();
                    }
                }
            }
            return m_uniqueInstance;

        }
        #region 成员
        private Label lbl_title;
        private Button btn_ok;
        private Panel panel_bottom;
        private System.ComponentModel.IContainer components = null;
        private Label lbl_info;
        #endregion
        #region 方法 
        public void ShowMsgDialog(string titleMsg, string infoMsg)
        {
            lbl_title.Text = titleMsg;
            lbl_info.Text = infoMsg;
            this.BringToFront();
            this.Focus();
            // Blocks until the dialog closes; the title label is hidden, so titleMsg is stored but
            // not displayed.
            ShowDialog();
        }

        //窗体清理
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            Dispose();
            if (m_uniqueInstance == this) m_uniqueInstance = null;
        }
        //确认按钮
        private void OnBtnOKClick(object sender, EventArgs e)
        {
            // btn_ok already carries DialogResult.OK, so either setting ends the modal loop with
            // OK; closing with the window's X gives Cancel.
            DialogResult = DialogResult.OK;
        }
        //清理所有正在使用的资源
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.lbl_title = new System.Windows.Forms.Label();
            this.btn_ok = new System.Windows.Forms.Button();
            this.panel_bottom = new System.Windows.Forms.Panel();
            this.lbl_info = new System.Windows.Forms.Label();
            this.panel_bottom.SuspendLayout();
            this.SuspendLayout();

            this.lbl_title.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lbl_title.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            this.lbl_title.Location = new System.Drawing.Point(2,2);
            this.lbl_title.Name = "lbl_title";
            this.lbl_title.Size = new System.Drawing.Size(100,20);
            this.lbl_title.TabIndex = 0;
            this.lbl_title.Text = "标题";
            this.lbl_title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbl_title.Visible = false;

            this.btn_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_ok.Location = new System.Drawing.Point(347, 11);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75,25);
            this.btn_ok.TabIndex = 1;
            this.btn_ok.Text = "确认";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.OnBtnOKClick);

            this.panel_bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.panel_bottom.Controls.Add(this.btn_ok);
            this.panel_bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_bottom.Location = new System.Drawing.Point(0, 149);
            this.panel_bottom.Name = "panel_bottom";
            this.panel_bottom.Size = new System.Drawing.Size(439,47);
            this.panel_bottom.TabIndex = 2;

            this.lbl_info.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.lbl_info.Location = new System.Drawing.Point(0, 22);
            this.lbl_info.Name = "lbl_info";
            this.lbl_info.Size = new System.Drawing.Size(439,124);
            this.lbl_info.TabIndex = 3;
            this.lbl_info.Text = "详细内容";
            this.lbl_info.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(439, 196);
            this.Controls.Add(this.lbl_info);
            this.Controls.Add(this.panel_bottom);
            this.Controls.Add(this.lbl_title);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "客户端进度窗体";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "消息提示";
            this.TopMost = true;
            this.panel_bottom.ResumeLayout(false);
            this.ResumeLayout(false);

        } 
        #endregion  
    }
}
