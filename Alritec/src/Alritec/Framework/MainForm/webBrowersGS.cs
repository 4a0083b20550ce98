/*
 * Form filled by one ExtendedWebBrowser that navigates to a Uri or renders a string as HTML,
 * suppresses script errors, and passes new-window requests to an external process.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
namespace Alritec.Framework.MainForm
{
	public class webBrowersGS : Form
	{
		private IContainer components = null;
		private ExtendedWebBrowser webBrowser;
		public webBrowersGS()
		{
			this.InitializeComponent();
		}
		public webBrowersGS(Uri uri) : this()
		{
			this.webBrowser.Navigate(uri);
		}
		public webBrowersGS(string url) : this()
		{
			// The string is set as DocumentText, so it is rendered as HTML markup rather than
			// navigated to as an address.
			this.webBrowser.DocumentText = url;
		}
		private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			((WebBrowser)sender).Document.Window.Error += new HtmlElementErrorEventHandler(Window_Error);
		}
		private void Window_Error(object sender, HtmlElementErrorEventArgs e)
		{
		}
		private void webBrowser_BeforeNewWindow(object sender, EventArgs e)
		{
			WebBrowserExtendedNavigatingEventArgs webBrowserExtendedNavigatingEventArgs = e as WebBrowserExtendedNavigatingEventArgs;
			Process.Start(Render.MainForm_WebGS_Open_NewWindow, webBrowserExtendedNavigatingEventArgs.Url);
			// Setting Cancel stops the browser from opening its own window after the external
			// process has started.
			webBrowserExtendedNavigatingEventArgs.Cancel = true;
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
			this.webBrowser = new ExtendedWebBrowser();
			base.SuspendLayout();
			this.webBrowser.Dock = DockStyle.Fill;
			this.webBrowser.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser.Location = new Point(0, 0);
			this.webBrowser.MinimumSize = new Size(20, 20);
			this.webBrowser.Name = Render.MainForm_WebGS_webBrowser_name;
			this.webBrowser.ScriptErrorsSuppressed = true;
			this.webBrowser.ScrollBarsEnabled = false;
			this.webBrowser.Size = new Size(634, 664);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.BeforeNewWindow += this.webBrowser_BeforeNewWindow;
			this.webBrowser.DocumentCompleted += this.WebBrowser_DocumentCompleted;
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(634, 664);
			base.Controls.Add(this.webBrowser);
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = Render.MainForm_WebGS_name;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = Render.TQQX;
			base.ResumeLayout(false);
		}
	}
}
