/*
 * A message dialog built on MessageBaseForm that maps the standard MessageBox choices onto three
 * fixed buttons, a 32-pixel icon and a "don't show again" checkbox. UpdateButtons sets the text,
 * DialogResult, position and visibility of each button, and UpdateIcon picks an image from
 * iconList by index. UpdateDefaultLooks then reads the buttons' Visible flags, so it has to run
 * after UpdateButtons. All three buttons route their clicks to btnClose_Click, which disposes the
 * form. The checkbox writes the EnableMessageBox setting through PropertyUtil.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.Plugin.Core.MessageDlg;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// 弹出消息询问窗口
    /// </summary> 
    public class SlvTipsForm : MessageBaseForm
    {
        #region MainForm新增

        /// <summary>
        /// 总行数
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        private int caculateRow(string txt)
        {
            // Estimates the wrapped line count: one row per newline-separated segment, plus each
            // segment's length divided by 22, plus one, then truncated. For "hello" plus a newline
            // plus 44 characters, r = 2 + 5/22 + 44/22 ≈ 4.23, then 5.23, which gives 5.
            string[] trr = txt.Split('\n');
            double r = trr.Length;
            for (int i = 0; i < trr.Length; i++)
            {

                if (trr[i] != null)
                {
                    // Dividing by 22.0 keeps the fraction, so several short segments can add up to
                    // an extra row.
                    r = r + trr[i].Length / 22.0;


                }

            }

            return (int)(r + 1);
        }


        /// <summary>
        /// 显示时图标垂直居中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SlvTipsForm_Display(object sender, EventArgs e)
        {
            // With the designer sizes, (114 - 32) / 2 = 41, which matches the icon's initial Y of
            // 41.
            int vCenter = (msg_container.Height - pic_big_ico.Height) / 2;
            pic_big_ico.Location = new Point(pic_big_ico.Location.X, vCenter);
        }
        /// <summary>
        /// 更新按钮样式
        /// </summary>
        /// <param name="mb"></param>
        private void UpdateButtons(MessageBoxButtons mb)
        {
            // Positions are copied from the other buttons' current locations, so a second call on
            // the same form moves buttons again. For YesNo it would stack btnYes and btnNo at 299.
            // A value with no case keeps the designer layout.
            switch (mb)
            {
                //确定
                case MessageBoxButtons.OK:
                    btnYes.Text = "Statement.UiOK";
                    btnYes.DialogResult = DialogResult.OK;
                    // Only btnYes stays visible, and it takes btnCancel's right-edge slot at
                    // x=299.
                    btnYes.Location = btnCancel.Location;
                    btnNo.Visible = false;
                    btnCancel.Visible = false;
                    break;
                //确定-取消
                case MessageBoxButtons.OKCancel:
                    btnYes.Text = "Statement.UiOK";
                    btnYes.DialogResult = DialogResult.OK;
                    btnNo.Visible = false;
                    btnCancel.Text = "取消";
                    btnCancel.DialogResult = DialogResult.Cancel;
                    // btnYes moves into btnNo's slot at 218 beside Cancel at 299, so the two
                    // buttons sit right-aligned.
                    btnYes.Location = btnNo.Location;
                    break;

                //放弃、重试、忽略
                case MessageBoxButtons.AbortRetryIgnore:
                    btnYes.Text = "Statement.UiAbort";
                    btnYes.DialogResult = DialogResult.Abort;
                    btnNo.Text = "Statement.UiRetry";
                    btnNo.DialogResult = DialogResult.Retry;
                    btnCancel.Text = "Statement.UiIgnore";
                    btnCancel.DialogResult = DialogResult.Ignore;
                    // All three buttons stay visible at their designer positions 137, 218 and 299.
                    break;

                //是、否、取消
                case MessageBoxButtons.YesNoCancel:
                    btnYes.Text = "是(Y)";
                    btnYes.DialogResult = DialogResult.Yes;
                    btnNo.Text = "否(N)";
                    btnNo.DialogResult = DialogResult.No;
                    btnCancel.Text = "取消";
                    btnCancel.DialogResult = DialogResult.Cancel;
                    break;
                //是-否
                case MessageBoxButtons.YesNo:
                    btnYes.Text = "是(Y)";
                    btnYes.DialogResult = DialogResult.Yes;
                    btnNo.Text = "否(N)";
                    btnNo.DialogResult = DialogResult.No;
                    // The order matters: btnYes takes btnNo's old slot before btnNo moves into
                    // Cancel's. Reversing these two lines would put both buttons at 299.
                    btnYes.Location = btnNo.Location;
                    btnNo.Location = btnCancel.Location;
                    btnCancel.Visible = false;
                    break;
                //重试-取消
                case MessageBoxButtons.RetryCancel:
                    btnNo.Text = "Statement.UiRetry";
                    btnNo.DialogResult = DialogResult.Retry;
                    btnCancel.Text = "取消";
                    btnCancel.DialogResult = DialogResult.Cancel;
                    // btnYes is hidden, and btnNo and btnCancel keep their slots at 218 and 299.
                    btnYes.Visible = false;
                    break;
            }
        }
        /// <summary>
        /// 更新图标响应样式
        /// </summary>
        /// <param name="mi"></param>
        private void UpdateIcon(MessageBoxIcon mi)
        {

            #region 指定Name，修改图片
            //0为提示，1为感叹，2为禁止，3为问号
            switch (mi)
            {
                //提示
                case MessageBoxIcon.Information:
                    // Asterisk has the same enum value as Information, so it lands here. Likewise
                    // Warning matches Exclamation, and Error and Stop match Hand. Any other value
                    // leaves the current image.
                    pic_big_ico.Image = iconList.Images[0];
                    break;
                //none为空图片
                case MessageBoxIcon.None:
                    pic_big_ico.Image = null;
                    break;
                //感叹
                case MessageBoxIcon.Exclamation:
                    pic_big_ico.Image = iconList.Images[1];
                    break;
                //禁止
                case MessageBoxIcon.Hand:
                    pic_big_ico.Image = iconList.Images[2];
                    break;
                //问号
                case MessageBoxIcon.Question:
                    pic_big_ico.Image = iconList.Images[3];
                    break;
            }

            #endregion
        }
        /// <summary>
        /// 更新默认按钮显示
        /// </summary>
        /// <param name="mdb"></param>
        private void UpdateDefaultLooks(MessageBoxDefaultButton mdb)
        {

            //代替焦点为默认按钮
            if (mdb == MessageBoxDefaultButton.Button1)
            {
                // Button1 focuses the first visible button, checked left to right.
                if (btnYes.Visible)
                { btnYes.Focus(); }
                else if (btnNo.Visible)
                {
                    btnNo.Focus();
                }
                else if (btnCancel.Visible)
                { btnCancel.Focus(); }
            }

            // Button2 focuses the second visible button in left-to-right order, or the only
            // visible one. With the YesNo layout, Cancel is hidden, so btnNo gets focus.
            if (mdb == MessageBoxDefaultButton.Button2)
            {
                if (btnYes.Visible)
                {
                    if (btnNo.Visible)
                        btnNo.Focus();
                    else if (btnCancel.Visible)
                    { btnCancel.Focus(); }
                    else
                    { btnYes.Focus(); }
                }
                else
                {
                    if (btnNo.Visible)
                    {
                        if (btnCancel.Visible)
                            btnCancel.Focus();
                        else
                        { btnNo.Focus(); }
                    }
                    else if (btnCancel.Visible)
                    {
                        btnCancel.Focus();
                    }
                }
            }
            // Button3 focuses the last visible button, checked from the right.
            if (mdb == MessageBoxDefaultButton.Button3)
            {
                if (btnCancel.Visible)
                { btnCancel.Focus(); }
                else if (btnNo.Visible)
                { btnNo.Focus(); }
                else if (btnYes.Visible)
                { btnYes.Focus(); }
            }
        }
        /// <summary>
        /// 关闭按钮实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // All three buttons are wired to this handler, so any click tears down the form and,
            // through the override below, its components.
            Dispose();
        }


        #endregion

        private void chk_CheckedChanged(object sender, EventArgs e)
        {
            if (chk_remember_this.Checked)
            {
                // Checking writes Disable to the EnableMessageBox setting and unchecking writes
                // Enable, so repeated toggling just overwrites the last value.
                PropertyUtil.SetValue("Statement.EnableMessageBox", "Statement.Disable", true);
            }
            else
            {
                PropertyUtil.SetValue("Statement.EnableMessageBox", "Statement.Enable", true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns iconList, so this releases the icon images. It stays null until
            // InitializeComponent creates it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>       
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MessageBoxWin));
            this.iconList = new ImageList(this.components);
            this.pnl_bottom = new Panel();
            this.btnNo = new AlritecBTN();
            this.btnCancel = new AlritecBTN();
            this.btnYes = new AlritecBTN();
            this.msg_container = new Panel();
            this.lbl_msg_content = new Label();
            this.pic_big_ico = new AlritecPIC();
            this.chk_remember_this = new AlritecCHK();
            this.pnlForm.SuspendLayout();
            this.TitleArea.SuspendLayout();
            this.BodyBounds.SuspendLayout();
            this.BodyClient.SuspendLayout();
            this.pnl_bottom.SuspendLayout();
            this.msg_container.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_big_ico)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlForm
            // 
            this.pnlForm.Size = new System.Drawing.Size(400, 200);
            // 
            // BodyBounds
            // 
            this.BodyBounds.Size = new System.Drawing.Size(400, 170);
            // 
            // BodyClient
            // 
            this.BodyClient.Controls.Add(this.msg_container);
            this.BodyClient.Controls.Add(this.pnl_bottom);
            this.BodyClient.Size = new System.Drawing.Size(388, 164);
            // 
            // iconList
            // 
            this.iconList.ImageStream = ((ImageListStreamer)(resources.GetObject("iconList.ImageStream")));
            this.iconList.TransparentColor = System.Drawing.Color.Transparent;
            this.iconList.Images.SetKeyName(0, "tips_asterisk.png");
            this.iconList.Images.SetKeyName(1, "tips_exclamation.png");
            this.iconList.Images.SetKeyName(2, "tips_hand.png");
            this.iconList.Images.SetKeyName(3, "tips_question.png");
            // 
            // pnl_bottom
            // 
            this.pnl_bottom.BackColor = System.Drawing.Color.FromArgb(228, 231, 233);
            this.pnl_bottom.Controls.Add(this.chk_remember_this);
            this.pnl_bottom.Controls.Add(this.btnNo);
            this.pnl_bottom.Controls.Add(this.btnCancel);
            this.pnl_bottom.Controls.Add(this.btnYes);
            this.pnl_bottom.Dock = DockStyle.Bottom;
            this.pnl_bottom.Location = new System.Drawing.Point(0, 114);
            this.pnl_bottom.Name = "pnl_bottom";
            this.pnl_bottom.Size = new System.Drawing.Size(388, 50);
            this.pnl_bottom.TabIndex = 8;
            // 
            // btnNo
            // 
            this.btnNo.BackColorActive = System.Drawing.Color.FromArgb(25, 118, 210);
            this.btnNo.ColorDefaultA = System.Drawing.Color.FromArgb(0, 172, 251);
            this.btnNo.ColorDefaultB = System.Drawing.Color.FromArgb(0, 145, 224);
            this.btnNo.DialogResult = DialogResult.No;
            this.btnNo.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnNo.FontColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btnNo.ForeColor = System.Drawing.Color.White;
            this.btnNo.ImageKey = "btn_black.png";
            this.btnNo.Location = new System.Drawing.Point(218, 9);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(75, 30);
            this.btnNo.TabIndex = 17;
            this.btnNo.Text = "否(N)";
            this.btnNo.UseVisualStyleBackColor = true;
            this.btnNo.Click += new EventHandler(btnClose_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColorActive = System.Drawing.Color.FromArgb(25, 118, 210);
            this.btnCancel.ColorDefaultA = System.Drawing.Color.FromArgb(0, 172, 251);
            this.btnCancel.ColorDefaultB = System.Drawing.Color.FromArgb(0, 145, 224);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnCancel.FontColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.ImageKey = "btn_black.png";
            this.btnCancel.Location = new System.Drawing.Point(299, 9);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 30);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(btnClose_Click);
            // 
            // btnYes
            // 
            this.btnYes.BackColorActive = System.Drawing.Color.FromArgb(25, 118, 210);
            this.btnYes.ColorDefaultA = System.Drawing.Color.FromArgb(0, 172, 251);
            this.btnYes.ColorDefaultB = System.Drawing.Color.FromArgb(0, 145, 224);
            this.btnYes.DialogResult = DialogResult.OK;
            this.btnYes.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnYes.FontColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btnYes.ForeColor = System.Drawing.Color.White;
            this.btnYes.ImageKey = "btn_black.png";
            this.btnYes.Location = new System.Drawing.Point(137, 9);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(75, 30);
            this.btnYes.TabIndex = 15;
            this.btnYes.Text = "是(Y)";
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Click += new EventHandler(btnClose_Click);
            // 
            // msg_container
            // 
            this.msg_container.BackColor = System.Drawing.Color.Transparent;
            this.msg_container.Controls.Add(this.lbl_msg_content);
            this.msg_container.Controls.Add(this.pic_big_ico);
            this.msg_container.Dock = DockStyle.Fill;
            this.msg_container.Location = new System.Drawing.Point(0, 0);
            this.msg_container.Name = "msg_container";
            this.msg_container.Size = new System.Drawing.Size(388, 114);
            this.msg_container.TabIndex = 9;
            // 
            // lbl_msg_content
            // 
            this.lbl_msg_content.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.lbl_msg_content.Font = new System.Drawing.Font("宋体", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.lbl_msg_content.Location = new System.Drawing.Point(60, 4);
            this.lbl_msg_content.Name = "lbl_msg_content";
            this.lbl_msg_content.Size = new System.Drawing.Size(322, 106);
            this.lbl_msg_content.TabIndex = 3;
            this.lbl_msg_content.Text = "提示内容文字内容";
            this.lbl_msg_content.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pic_big_ico
            // 
            this.pic_big_ico.Anchor = AnchorStyles.Left;
            this.pic_big_ico.Location = new System.Drawing.Point(15, 41);
            this.pic_big_ico.Name = "pic_big_ico";
            this.pic_big_ico.Size = new System.Drawing.Size(32, 32);
            this.pic_big_ico.TabIndex = 2;
            this.pic_big_ico.TabStop = false;
            // 
            // chk_remember_this
            // 
            this.chk_remember_this.AutoSize = true;
            this.chk_remember_this.Location = new System.Drawing.Point(59, 17);
            this.chk_remember_this.Name = "chk_remember_this";
            this.chk_remember_this.Size = new System.Drawing.Size(72, 16);
            this.chk_remember_this.TabIndex = 4;
            this.chk_remember_this.Text = "以后不再显示";
            this.chk_remember_this.UseVisualStyleBackColor = true;
            this.chk_remember_this.CheckedChanged += new EventHandler(chk_CheckedChanged);
            // 
            // MessageBoxWin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Name = "MessageBoxWin";
            this.Text = "MessageBoxWin";
            this.TopMost = true;
            this.pnlForm.ResumeLayout(false);
            this.TitleArea.ResumeLayout(false);
            this.BodyBounds.ResumeLayout(false);
            this.BodyClient.ResumeLayout(false);
            this.pnl_bottom.ResumeLayout(false);
            this.pnl_bottom.PerformLayout();
            this.msg_container.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic_big_ico)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Container that owns the non-control components created in InitializeComponent.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The image order 0 to 3 (asterisk, exclamation, hand, question) is what UpdateIcon's
        /// indexes depend on.
        /// </summary>
        private ImageList iconList;
        private Panel pnl_bottom;
        /// <summary>
        /// btnYes, btnNo and btnCancel start at x = 137, 218 and 299. UpdateButtons reuses these
        /// slots to pack the visible buttons to the right.
        /// </summary>
        private AlritecBTN btnNo;
        private AlritecBTN btnCancel;
        private AlritecBTN btnYes;
        /// <summary>
        /// Fills the area above the bottom panel. Its height drives the icon's vertical centering.
        /// </summary>
        private Panel msg_container;
        private Label lbl_msg_content;
        private AlritecPIC pic_big_ico;
        /// <summary>
        /// Its CheckedChanged handler persists the user's choice immediately, not when the dialog
        /// closes.
        /// </summary>
        private AlritecCHK chk_remember_this;
    }
}
