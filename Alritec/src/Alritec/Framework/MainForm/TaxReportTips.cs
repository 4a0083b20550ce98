using System.Drawing;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Controls;
using TaxDeviceConfig;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// The trial-edition reminder (体验版消息提示): a small window in the screen's lower right corner,
    /// shown while the program runs without a ready tax device.
    /// </summary>
    public class TaxReportTips : BaseForm
    {
        public TaxReportTips()
        {
            TextWindow.Fill(this, "体验版消息提示", null);
            TextWindow.Tip(this);
        }

        /// <summary>True when the tip is to be shown: the tax device is not ready (trial edition).</summary>
        public bool isShowed()
        {
            return !RuntimeSettings.IsCardReady;
        }

        /// <summary>Places the window in the lower right corner of a working area of the given size.</summary>
        public void setPostion(int width, int height)
        {
            Location = new Point(width - Width, height - Height);
        }
    }
}
