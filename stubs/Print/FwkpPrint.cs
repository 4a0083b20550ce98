// Stands in for the print engine Alritec.Fwkp.Print (a DLL of the product that is not in the
// repository): the invoice (FP), list (QD) and red-letter request list (HZFPSQD) templates with
// their preview. The preview draws the header (left) and the data (right) text, one line per
// line; printed onto pre-printed forms (isTaoDa) only the data. Pages go to the stand-in printer.
using System;
using System.Drawing;
using System.Drawing.Printing;
using Stubs.Printing;

namespace Alritec.Fwkp.Print
{
    public interface IPrint
    {
        void Preview(string left, string right, bool isTaoDa);
    }

    public abstract class ModelPrint : IPrint
    {
        protected string name;

        public void Preview(string left, string right, bool isTaoDa)
        {
            string text = isTaoDa ? right : left + Environment.NewLine + right;
            string[] lines = (text ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            int next = 0;
            using (PrintDocument document = new PrintDocument())
            using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
            {
                document.DocumentName = "Preview_" + name;
                document.PrintPage += (sender, e) =>
                {
                    float y = e.MarginBounds.Top;
                    for (; next < lines.Length && y + font.GetHeight(e.Graphics) <= e.MarginBounds.Bottom; next++)
                    {
                        e.Graphics.DrawString(lines[next], font, Brushes.Black, e.MarginBounds.Left, y);
                        y += font.GetHeight(e.Graphics);
                    }
                    e.HasMorePages = next < lines.Length;
                };
                ImagePrinter.Print(document);
            }
        }
    }

    public class FPModelPrint : ModelPrint
    {
        public static IPrint Create(string fpzl, string template, int code, bool preview)
        {
            return new FPModelPrint { name = "FP_" + fpzl + "_" + template };
        }
    }

    public class QDModelPrint : ModelPrint
    {
        public QDModelPrint(string fpzl, string template, int code)
        {
            name = "QD_" + fpzl + "_" + template;
        }
    }

    public class HZFPSQDModelPrint : ModelPrint
    {
        public HZFPSQDModelPrint(string[] args)
        {
            name = "HZFPSQD_" + string.Join("_", args);
        }
    }
}
