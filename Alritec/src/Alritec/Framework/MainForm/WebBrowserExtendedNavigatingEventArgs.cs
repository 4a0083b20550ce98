/*
 * Cancelable event data carrying a navigation URL and target frame, both fixed at construction; a
 * handler reads them and may set Cancel.
 */
using System.ComponentModel;
namespace Alritec.Framework.MainForm
{
	public class WebBrowserExtendedNavigatingEventArgs : CancelEventArgs
	{
		private string _url;
		private string _frame;
		public string Url
		{
			get
			{
				return this._url;
			}
		}
		public string Frame
		{
			get
			{
				return this._frame;
			}
		}
		public WebBrowserExtendedNavigatingEventArgs(string url, string frame)
		{
			this._url = url;
			this._frame = frame;
		}
	}
}
