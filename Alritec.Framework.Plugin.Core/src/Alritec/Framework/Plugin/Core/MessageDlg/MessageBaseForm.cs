using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.MessageDlg
{
    /// <summary>
    /// Base of the framework's message windows: a borderless frame (pnlForm) with a title strip
    /// (TitleArea) above the body (BodyBounds), whose inner area (BodyClient) holds the content.
    /// </summary>
    public class MessageBaseForm : Form
    {
        protected Panel pnlForm;
        protected Panel TitleArea;
        protected Panel BodyBounds;
        protected Panel BodyClient;

        public MessageBaseForm()
        {
            pnlForm = new Panel();
            TitleArea = new Panel();
            BodyBounds = new Panel();
            BodyClient = new Panel();
            SuspendLayout();
            pnlForm.Dock = DockStyle.Fill;
            pnlForm.BorderStyle = BorderStyle.FixedSingle;
            TitleArea.Dock = DockStyle.Top;
            TitleArea.Height = 30;
            TitleArea.BackColor = Color.FromArgb(25, 118, 210);
            BodyBounds.Dock = DockStyle.Fill;
            BodyBounds.Padding = new Padding(6, 3, 6, 3);
            BodyClient.Dock = DockStyle.Fill;
            BodyClient.BackColor = Color.White;
            BodyBounds.Controls.Add(BodyClient);
            pnlForm.Controls.Add(BodyBounds);
            pnlForm.Controls.Add(TitleArea);
            Controls.Add(pnlForm);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }

    /// <summary>The framework's message window.</summary>
    public class MessageBoxWin : MessageBaseForm
    {
    }
}
