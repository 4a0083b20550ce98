namespace Alritec.Framework.Plugin.Core.MessageDlg
{
    /// <summary>The wait message of the framework's message dialogs: the same window as FormSplashHelper.</summary>
    public static class MessageHelper
    {
        /// <summary>Shows the wait window with the text, or changes its text.</summary>
        public static void MsgWait(string text)
        {
            FormSplashHelper.MsgWait(text);
        }

        /// <summary>Closes the wait window.</summary>
        public static void MsgWait()
        {
            FormSplashHelper.MsgWait();
        }
    }
}
