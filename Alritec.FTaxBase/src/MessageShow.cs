using System.Windows.Forms;

namespace Alritec.FTaxBase
{
    /// <summary>The tax-card layer's message boxes and wait message.</summary>
    public static class MessageShow
    {
        private static Form waitForm;

        /// <summary>Shows a wait message over the open windows; without text, closes it. Without a window open it only logs.</summary>
        public static void MsgWait(string text)
        {
            // The text is logged even when no window shows it.
            AppLogger.Logger.Info(text);
            // With no form open there is nothing to show over, so no wait window is created.
            if (Application.OpenForms.Count == 0)
            {
                return;
            }
            // Any earlier wait window is closed first, so at most one is open.
            MsgWait();
            waitForm = new Form();
            waitForm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            waitForm.StartPosition = FormStartPosition.CenterScreen;
            waitForm.TopMost = true;
            waitForm.Text = text;
            waitForm.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill });
            waitForm.Show();
            // Refresh paints now instead of waiting for the message loop, so the text shows while
            // the caller keeps working.
            waitForm.Refresh();
        }

        public static void MsgWait()
        {
            if (waitForm != null)
            {
                waitForm.Close();
                waitForm = null;
            }
        }

        public static bool ConfirmDlg(string message, string title)
        {
            // Only Yes returns true; closing the box counts as No.
            return MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static void PromptDlg(string message, string title)
        {
            MessageBox.Show(message, title ?? "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void PromptDlg(string message)
        {
            PromptDlg(message, "");
        }
    }

    /// <summary>Asks for a (password) text.</summary>
    public class InputDialog : Form
    {
        private readonly Label prompt = new Label();
        private readonly TextBox input = new TextBox();

        public InputDialog()
        {
            Text = "";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(300, 100);
            prompt.SetBounds(10, 10, 280, 20);
            input.SetBounds(10, 35, 280, 20);
            // The entry is masked.
            input.UseSystemPasswordChar = true;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(130, 65, 75, 25);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(215, 65, 75, 25);
            Controls.AddRange(new Control[] { prompt, input, ok, cancel });
            // Enter and Esc trigger OK and Cancel. When the form is shown with ShowDialog, each
            // button's DialogResult closes it with that result.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void SetPrompt(string text)
        {
            prompt.Text = text;
        }

        public string GetInputText()
        {
            return input.Text;
        }

        public void SetInputText(string text)
        {
            input.Text = text;
        }
    }

    /// <summary>Changes the card password (or, with reset, sets it without the old one) and reports the outcome.</summary>
    public class PasswordMaintainer
    {
        public System.Collections.Generic.List<string> Maintain(string password, string newPassword, bool reset)
        {
            TaxCard card = TaxCard.CreateInstance(CTaxCardType.TaxDisk);
            // With reset, the old password is passed as an empty string.
            SetPWResult result = card.SetCardPassword(reset ? "" : password, newPassword);
            // The list holds the result name first and the card's error code second.
            return new System.Collections.Generic.List<string> { result.ToString(), card.ErrCode };
        }
    }
}
