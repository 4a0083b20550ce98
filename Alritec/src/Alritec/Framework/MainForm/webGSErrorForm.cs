/*
 * Fixed dialog whose background image carries four transparent hotspot panels. Each panel shows a
 * hand cursor on hover, and a click starts one of two targets with Process.Start; the third panel
 * uses the second target.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
namespace Alritec.Framework.MainForm
{
	public class webGSErrorForm : Form
	{
		private IContainer components = null;
		private Panel first;
		private Panel second;
		private Panel third;
		private Panel fourth;
		public webGSErrorForm()
		{
			this.InitializeComponent();
		}
		private void SecondColumnEvent_MouseEnter(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Hand;
		}
		private void SecondColumnEvent_MouseLeave(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}
		private void SecondColumnEvent_Click(object sender, EventArgs e)
		{
			Process.Start(Render.MainForm_WebGSErrorForm_Onclick_First);
		}
		private void AlwaysEvent(object sender, EventArgs m)
		{
			Process.Start(Render.MainForm_WebGSErrorForm_Onclick_Second);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.first = new Panel();
			this.second = new Panel();
			this.third = new Panel();
			this.fourth = new Panel();
			base.SuspendLayout();
			this.first.BackColor = Color.Transparent;
			this.first.Location = new Point(125, 384);
			this.first.Name = Render.MainForm_WebGSErrorForm_Name_First;
			this.first.Size = new Size(154, 22);
			this.first.TabIndex = 0;
			this.first.Click += this.SecondColumnEvent_Click;
			this.first.MouseEnter += this.SecondColumnEvent_MouseEnter;
			this.first.MouseLeave += this.SecondColumnEvent_MouseLeave;
			this.second.BackColor = Color.Transparent;
			this.second.Location = new Point(100, 621);
			this.second.Name = Render.MainForm_WebGSErrorForm_Name_Second;
			this.second.Size = new Size(154, 21);
			this.second.TabIndex = 1;
			this.second.Click += this.SecondColumnEvent_Click;
			this.second.MouseEnter += this.SecondColumnEvent_MouseEnter;
			this.second.MouseLeave += this.SecondColumnEvent_MouseLeave;
			this.third.BackColor = Color.Transparent;
			this.third.Location = new Point(31, 540);
			this.third.Name = Render.MainForm_WebGSErrorForm_Name_Third;
			this.third.Size = new Size(151, 36);
			this.third.TabIndex = 2;
			this.third.Click += this.AlwaysEvent;
			this.third.MouseEnter += this.SecondColumnEvent_MouseEnter;
			this.third.MouseLeave += this.SecondColumnEvent_MouseLeave;
			this.fourth.BackColor = Color.Transparent;
			this.fourth.Location = new Point(200, 540);
			this.fourth.Name = Render.MainForm_WebGSErrorForm_Name_Fourth;
			this.fourth.Size = new Size(152, 36);
			this.fourth.TabIndex = 3;
			this.fourth.Click += this.SecondColumnEvent_Click;
			this.fourth.MouseEnter += this.SecondColumnEvent_MouseEnter;
			this.fourth.MouseLeave += this.SecondColumnEvent_MouseLeave;
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackgroundImage = Properties.Resources.ErrorFormBackground();
			this.BackgroundImageLayout = ImageLayout.Center;
			this.ClientSize = new Size(602, 648);
			base.Controls.Add(this.fourth);
			base.Controls.Add(this.third);
			base.Controls.Add(this.second);
			base.Controls.Add(this.first);
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = Render.MainForm_WebGSErrorForm_Name;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = Render.TQQX;
			base.ResumeLayout(false);
		}
	}
}
