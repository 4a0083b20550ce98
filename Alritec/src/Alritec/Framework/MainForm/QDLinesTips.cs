using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Framework.MainForm
{
    /// <summary>The notice of the invoice-list (清单) function: a link to its page (setting QDLinesTipsUrl).</summary>
    public class QDLinesTips : Form
    {
        public QDLinesTips()
        {
            TextWindow.Fill(this, "清单新功能", "QDLinesTipsUrl");
            TextWindow.Tip(this);
        }

        /// <summary>
        /// Its caller sets the working area's width and height as the location: the tip puts its
        /// lower right corner there, as TaxReportTips.setPostion does, so it shows on the screen.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Location = new Point(Location.X - Width, Location.Y - Height);
            base.OnLoad(e);
        }
    }
}
