// Stands in for the printer. Under Mono a PrintDocument can only print to an installed CUPS
// printer (PageSettings throws InvalidPrinterException without one, for the standard and the
// preview controllers alike), so where none is installed this prints the document's pages onto
// A4 bitmaps and saves them as PNG files in OutputFolder.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;

namespace Stubs.Printing
{
    public static class ImagePrinter
    {
        /// <summary>Where the printed pages go: "&lt;DocumentName&gt;_&lt;page&gt;.png".</summary>
        public static string OutputFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintOut");

        /// <summary>Prints every page of the document (BeginPrint, PrintPage..., EndPrint); returns the page count.</summary>
        public static int Print(PrintDocument document)
        {
            Directory.CreateDirectory(OutputFolder);
            Raise(document, "OnBeginPrint", new PrintEventArgs());
            Rectangle page = new Rectangle(0, 0, 827, 1169);
            Rectangle margins = new Rectangle(100, 100, 627, 969);
            int count = 0;
            bool more;
            do
            {
                using (Bitmap bitmap = new Bitmap(page.Width, page.Height))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    PrintPageEventArgs e = new PrintPageEventArgs(graphics, margins, page, null);
                    Raise(document, "OnPrintPage", e);
                    more = e.HasMorePages && !e.Cancel;
                    count++;
                    bitmap.Save(Path.Combine(OutputFolder, document.DocumentName + "_" + count + ".png"), ImageFormat.Png);
                }
            }
            while (more);
            Raise(document, "OnEndPrint", new PrintEventArgs());
            return count;
        }

        private static void Raise(PrintDocument document, string method, EventArgs e)
        {
            typeof(PrintDocument).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(document, new object[] { e });
        }
    }
}
