using System;
using System.Drawing;
using System.Drawing.Text;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>
    /// The fonts of invoice output: the print font chosen among the installed families and the
    /// dot-matrix text rendering (one bit per pixel, no smoothing) the printed pages use.
    /// </summary>
    public static class FontSetupUtil
    {
        private static readonly string[] PrintFonts = { "宋体", "SimSun", "NSimSun" };

        public static string FontName { get; private set; } = FontFamily.GenericSansSerif.Name;

        public static TextRenderingHint TextHint { get; private set; } = TextRenderingHint.SystemDefault;

        /// <summary>Picks the print font (SimSun where installed, else the sans-serif family) and dot-matrix output.</summary>
        public static void SetUpFonts()
        {
            string fontName = FontFamily.GenericSansSerif.Name;
            foreach (FontFamily family in FontFamily.Families)
            {
                if (Array.IndexOf(PrintFonts, family.Name) >= 0)
                {
                    fontName = family.Name;
                    break;
                }
            }
            FontName = fontName;
            TextHint = TextRenderingHint.SingleBitPerPixelGridFit;
        }
    }
}
