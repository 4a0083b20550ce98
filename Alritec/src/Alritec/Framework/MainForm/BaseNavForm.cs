using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// Base of the main window's navigation pages: a white page filling the MDI area and holding
    /// the navigation panel (NavPanle, 800 x 530, its background the page's picture) kept centred.
    /// </summary>
    public class BaseNavForm : Form
    {
        protected Panel NavPanle;

        public BaseNavForm()
        {
            NavPanle = new Panel();
            NavPanle.Size = new Size(800, 530);
            NavPanle.BackgroundImageLayout = ImageLayout.Stretch;
            BackColor = Color.White;
            Controls.Add(NavPanle);
            Dock = DockStyle.Fill;
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            if (NavPanle != null)
            {
                NavPanle.Location = new Point(System.Math.Max(0, (ClientSize.Width - NavPanle.Width) / 2),
                    System.Math.Max(0, (ClientSize.Height - NavPanle.Height) / 2));
            }
        }
    }
}
