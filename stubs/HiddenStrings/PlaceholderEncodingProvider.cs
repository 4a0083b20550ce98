// Stand-in support for the hidden-string placeholders: the program takes some encoding names
// from its hidden-string tables, which answer "S<id>". No such name is a real encoding, so each
// placeholder name is served by one fixed encoding (UTF-8), the same for every id; nothing is
// decoded. The device stand-in writes its texts in that encoding. Stubs.HiddenStrings registers
// it before the first placeholder is handed out.
using System.Text;
using System.Text.RegularExpressions;

namespace Stubs
{
    public class PlaceholderEncodingProvider : EncodingProvider
    {
        private static readonly Regex Placeholder = new Regex("^S[0-9]+$");
        private static bool registered;

        public static void Register()
        {
            if (!registered)
            {
                registered = true;
                Encoding.RegisterProvider(new PlaceholderEncodingProvider());
            }
        }

        public override Encoding GetEncoding(string name)
        {
            return name != null && Placeholder.IsMatch(name) ? Encoding.UTF8 : null;
        }

        public override Encoding GetEncoding(int codepage)
        {
            return null;
        }
    }
}
