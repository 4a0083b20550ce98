/*
 * A small topmost dialog offers three mutually exclusive radio choices. Confirm stores a start and
 * an end date through PropertyUtil for the day or month choice. The open button instead calls back
 * into the ServiceEvaluationTip given to the constructor and closes.
 */
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Framework.MainForm
{
	public class ServiceSelectShownTime : BaseForm
	{
		private ServiceEvaluationTip serviceEvaluationTip;

		private IContainer components;

		private AlritecBTN confirmButton;

		private AlritecBTN openButton;

		private AlritecRDO alwaysShowRadio;

		private AlritecRDO hideForDayRadio;

		private AlritecRDO hideForMonthRadio;

		public ServiceSelectShownTime(ServiceEvaluationTip serviceEvaluationTip_1)
		{
			InitializeComponent();
			serviceEvaluationTip = serviceEvaluationTip_1;
		}

		private void ConfirmButton_Click(object e, EventArgs m)
		{
			try
			{
				// Only the date part of the card clock is used, so both stored values fall at
				// midnight.
				DateTime date = TaxCardInstance.GetCardClock().Date;
				// With the always-show choice checked, nothing is written and the dialog just
				// closes.
				if (!alwaysShowRadio.Checked)
				{
					if (hideForDayRadio.Checked)
					{
						PropertyUtil.SetValue(StringLookup.StringTable.GetString(4414), date.ToString());
						PropertyUtil.SetValue(StringLookup.StringTable.GetString(4442), date.AddDays(1.0).ToString());
					}
					else if (hideForMonthRadio.Checked)
					{
						// For 15 March, the stored range is 1 March to 1 April.
						DateTime dateTime = new DateTime(date.Year, date.Month, 1);
						PropertyUtil.SetValue(StringLookup.StringTable.GetString(4414), dateTime.ToString());
						PropertyUtil.SetValue(StringLookup.StringTable.GetString(4442), dateTime.AddMonths(1).ToString());
					}
				}
				base.Close();
			}
			catch
			{
				// Any failure still closes the dialog.
				base.Close();
			}
		}

		private void OpenButton_Click(object e, EventArgs m)
		{
			serviceEvaluationTip.OpenMainForm();
			base.Close();
		}

		protected override void Dispose(bool bool_0)
		{
			bool flag = !bool_0 || components == null;
			if (!flag)
			{
				components.Dispose();
			}
			base.Dispose(bool_0);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ServiceSelectShownTime));
			confirmButton = new AlritecBTN();
			openButton = new AlritecBTN();
			alwaysShowRadio = new AlritecRDO();
			hideForDayRadio = new AlritecRDO();
			hideForMonthRadio = new AlritecRDO();
			base.SuspendLayout();
			confirmButton.BackColorActive = Color.FromArgb(25, 118, 210);
			confirmButton.ColorDefaultA = Color.FromArgb(0, 172, 251);
			confirmButton.ColorDefaultB = Color.FromArgb(0, 145, 224);
			confirmButton.Font = new Font(StringLookup.StringTable.GetString(754), 9f);
			confirmButton.FontColor = Color.FromArgb(255, 255, 255);
			confirmButton.Location = new Point(151, 63);
			confirmButton.Name = StringLookup.StringTable.GetString(762);
			confirmButton.Size = new Size(75, 23);
			confirmButton.TabIndex = 3;
			confirmButton.Text = StringLookup.StringTable.GetString(18296);
			confirmButton.UseVisualStyleBackColor = true;
			confirmButton.Click += this.ConfirmButton_Click;
			openButton.BackColorActive = Color.FromArgb(25, 118, 210);
			openButton.ColorDefaultA = Color.FromArgb(0, 172, 251);
			openButton.ColorDefaultB = Color.FromArgb(0, 145, 224);
			openButton.Font = new Font(StringLookup.StringTable.GetString(754), 9f);
			openButton.FontColor = Color.FromArgb(255, 255, 255);
			openButton.Location = new Point(47, 63);
			openButton.Name = StringLookup.StringTable.GetString(17402);
			openButton.Size = new Size(75, 23);
			openButton.TabIndex = 4;
			openButton.Text = StringLookup.StringTable.GetString(18304);
			openButton.UseVisualStyleBackColor = true;
			openButton.Click += this.OpenButton_Click;
			alwaysShowRadio.AutoSize = true;
			alwaysShowRadio.Checked = true;
			alwaysShowRadio.Location = new Point(12, 23);
			alwaysShowRadio.Name = StringLookup.StringTable.GetString(17310);
			alwaysShowRadio.Size = new Size(71, 16);
			alwaysShowRadio.TabIndex = 5;
			alwaysShowRadio.Text = StringLookup.StringTable.GetString(18312);
			alwaysShowRadio.UseVisualStyleBackColor = true;
			hideForDayRadio.AutoSize = true;
			hideForDayRadio.Location = new Point(94, 23);
			hideForDayRadio.Name = StringLookup.StringTable.GetString(17278);
			hideForDayRadio.Size = new Size(83, 16);
			hideForDayRadio.TabIndex = 6;
			hideForDayRadio.Text = StringLookup.StringTable.GetString(18324);
			hideForDayRadio.UseVisualStyleBackColor = true;
			hideForMonthRadio.AutoSize = true;
			hideForMonthRadio.Location = new Point(183, 23);
			hideForMonthRadio.Name = StringLookup.StringTable.GetString(17244);
			hideForMonthRadio.Size = new Size(83, 16);
			hideForMonthRadio.TabIndex = 7;
			hideForMonthRadio.Text = StringLookup.StringTable.GetString(18338);
			hideForMonthRadio.UseVisualStyleBackColor = true;
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(276, 115);
			base.ControlBox = false;
			base.Controls.Add(hideForMonthRadio);
			base.Controls.Add(hideForDayRadio);
			base.Controls.Add(alwaysShowRadio);
			base.Controls.Add(openButton);
			base.Controls.Add(confirmButton);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.Icon = (Icon)componentResourceManager.GetObject(StringLookup.StringTable.GetString(1274));
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = StringLookup.StringTable.GetString(18352);
			Text = StringLookup.StringTable.GetString(18400);
			base.TopMost = true;
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
