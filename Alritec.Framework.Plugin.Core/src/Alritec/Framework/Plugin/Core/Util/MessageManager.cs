using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>
    /// Shows the program's coded messages ("INP-242405" ...). The program ships no table of
    /// message texts, so a code stands for its own text; arguments follow it, one per line.
    /// </summary>
    public static class MessageManager
    {
        public static string GetMessageInfo(string code)
        {
            return code ?? string.Empty;
        }

        public static DialogResult ShowMsgBox(string code)
        {
            return ShowMsgBox(code, null);
        }

        public static DialogResult ShowMsgBox(string code, string[] args)
        {
            string text = GetMessageInfo(code);
            if (args != null && args.Length > 0)
            {
                text += "\n" + string.Join("\n", args);
            }
            return MessageBoxHelper.Show(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
