using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Controls;
namespace Alritec.Framework.MainForm
{
	public class NoticeDetail : DockForm
	{
		private IContainer components = null;

        private RichTextBox richTextBoxNoticeDetail;
        private string strTitle;
        private string strContent;
        private string strDataTime;


        public NoticeDetail()
		{
            this.InitializeComponent();
		}

        public void setData(string strTitle, string strContent, string strDataTime)
        {
            this.strTitle = strTitle;
            this.strContent = strContent;
            DateTime parsedTime;
            if (DateTime.TryParseExact(strDataTime, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out parsedTime))
            {
                this.strDataTime = parsedTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                this.strDataTime = strDataTime;
            }
        }

        private void NoticeDetail_setData()
        {
            this.richTextBoxNoticeDetail.Text = this.strTitle + Environment.NewLine + Environment.NewLine + this.strContent + Environment.NewLine + Environment.NewLine + this.strDataTime;
            this.richTextBoxNoticeDetail.Select(0, this.strTitle.Length);
            this.richTextBoxNoticeDetail.SelectionAlignment = HorizontalAlignment.Center;
            this.richTextBoxNoticeDetail.SelectionFont = new Font("微软雅黑", 27.75f, FontStyle.Bold, GraphicsUnit.Point, 134);
            this.richTextBoxNoticeDetail.SelectedText = this.strTitle;
            this.richTextBoxNoticeDetail.Select(this.richTextBoxNoticeDetail.Text.Length - this.strDataTime.Length, this.strDataTime.Length);
            this.richTextBoxNoticeDetail.SelectionAlignment = HorizontalAlignment.Right;
            this.richTextBoxNoticeDetail.Select(0, 0);
        }

        private void NoticeDetail_Load(object sender, EventArgs e)
        {
            this.NoticeDetail_setData();
        }

		protected override void Dispose(bool disposing)
		{
			bool flag = disposing && this.components != null;
			if (flag)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(NoticeDetail));
            this.richTextBoxNoticeDetail = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            this.richTextBoxNoticeDetail.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBoxNoticeDetail.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxNoticeDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBoxNoticeDetail.Location = new System.Drawing.Point(0, 0);
            this.richTextBoxNoticeDetail.Name = "richTextBoxNoticeDetail";
            this.richTextBoxNoticeDetail.ReadOnly = true;
            this.richTextBoxNoticeDetail.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.richTextBoxNoticeDetail.Size = new System.Drawing.Size(626, 445);
            this.richTextBoxNoticeDetail.TabIndex = 0;
            this.richTextBoxNoticeDetail.Text = "";
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            base.ClientSize = new System.Drawing.Size(626, 445);
            base.Controls.Add(this.richTextBoxNoticeDetail);
            base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "NoticeDetail";
            this.TabText = "NoticeDetail";
            this.Text = "NoticeDetail";
            base.Load += new System.EventHandler(NoticeDetail_Load);
            base.ResumeLayout(false);
        }
    }

}
