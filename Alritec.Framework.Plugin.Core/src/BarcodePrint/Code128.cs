using System.Drawing;
using ZXing.OneD;

namespace BarcodePrint
{
    /// <summary>
    /// Draws a Code 128 barcode image; the bars come from ZXing's Code 128 encoder.
    /// </summary>
    internal class Code128
    {
        internal enum Encode
        {
            Code128C
        }

        /// <summary>Height of the bars in pixels.</summary>
        public uint Height = 40;

        /// <summary>Font of the text under the bars; null draws no text.</summary>
        public Font ValueFont;

        /// <summary>Extra pixels per module: each module is Magnify + 1 pixels wide.</summary>
        public byte Magnify;

        /// <summary>
        /// The barcode of value; the encoder writes runs of digit pairs in code set C and switches
        /// set for other characters.
        /// </summary>
        public Bitmap GetCodeImage(string value, Encode code)
        {
            bool[] modules = new Code128Writer().encode(value);
            int moduleWidth = Magnify + 1;
            int textHeight = ValueFont == null ? 0 : ValueFont.Height;
            Bitmap image = new Bitmap(modules.Length * moduleWidth, (int)Height + textHeight);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                for (int i = 0; i < modules.Length; i++)
                {
                    if (modules[i])
                    {
                        g.FillRectangle(Brushes.Black, i * moduleWidth, 0, moduleWidth, (int)Height);
                    }
                }
                if (ValueFont != null)
                {
                    StringFormat format = new StringFormat { Alignment = StringAlignment.Center };
                    g.DrawString(value, ValueFont, Brushes.Black, new RectangleF(0, Height, image.Width, textHeight), format);
                }
            }
            return image;
        }
    }
}
