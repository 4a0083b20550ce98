using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// A web browser that asks before a page opens a new window: BeforeNewWindow gets the link
    /// (the one under the mouse) and may cancel the browser's own window.
    /// </summary>
    public class ExtendedWebBrowser : WebBrowser
    {
        public event EventHandler BeforeNewWindow;

        protected override void OnNewWindow(CancelEventArgs e)
        {
            if (BeforeNewWindow != null)
            {
                WebBrowserExtendedNavigatingEventArgs args = new WebBrowserExtendedNavigatingEventArgs(StatusText, null);
                BeforeNewWindow(this, args);
                e.Cancel = args.Cancel;
            }
            base.OnNewWindow(e);
        }
    }
}
