/*
 * Holds printing options as a serializable bag of get and set pairs: flags, colours, fonts,
 * alignments, page and printer settings, and header and footer text. No setter checks or
 * transforms its value, and nothing is initialised, so every field keeps its default until set.
 * [Serializable] marks the fields for runtime serialization, so every stored object's type must
 * itself be serializable for an instance to serialize.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace PrintSettings
{
    [Serializable]
    internal class PrintSettingsStore
    {
        /// <summary>
        /// All flags read false until set.
        /// </summary>
        private bool showGridLines;
        private bool showRowHeaders;
        private bool printInColor;
        private bool fitToPage;
        private bool printHeader;

        /// <summary>
        /// Color is a struct, so an unset colour is Color.Empty.
        /// </summary>
        private Color backColor;
        private Color foreColor;
        /// <summary>
        /// Fonts are null until set.
        /// </summary>
        private Font headerFont;
        private Font bodyFont;

        /// <summary>
        /// Unset alignments read as HorizontalAlignment.Left, the enum's zero value.
        /// </summary>
        private HorizontalAlignment textAlignment;
        private HorizontalAlignment lineAlignment;

        /// <summary>
        /// Both settings objects are null until set.
        /// </summary>
        private PageSettings pageSettings;
        private PrinterSettings printerSettings;

        private string headerText;

        private string footerText;

        public HorizontalAlignment GetTextAlignment()
        {
            HorizontalAlignment result = textAlignment;
            return result;
        }
        public void SetTextAlignment(HorizontalAlignment value)
        {
            textAlignment = value;
        }

        public Font GetBodyFont()
        {
            Font result = bodyFont;
            return result;
        }
        /// <summary>
        /// Null is stored as given.
        /// </summary>
        public void SetBodyFont(Font value)
        {
            bodyFont = value;
        }
        public Color GetForeColor()
        {
            Color result = foreColor;
            return result;
        }
        public void SetForeColor(Color value)
        {
            foreColor = value;
        }
        public string GetFooterText()
        {
            string result = footerText;
            return result;
        }
        public void SetFooterText(string value)
        {
            footerText = value;
        }
        public bool GetShowGridLines()
        {
            bool result = showGridLines;
            return result;
        }
        public void SetShowGridLines(bool src)
        {
            showGridLines = src;
        }
        public bool GetShowRowHeaders()
        {
            bool result = showRowHeaders;
            return result;
        }
        public void SetShowRowHeaders(bool value)
        {
            showRowHeaders = value;
        }
        public HorizontalAlignment GetLineAlignment()
        {
            HorizontalAlignment result = lineAlignment;
            return result;
        }
        public bool GetPrintInColor()
        {
            bool result = printInColor;
            return result;
        }
        public void SetPrintInColor(bool value)
        {
            printInColor = value;
        }
        public bool GetFitToPage()
        {
            bool result = fitToPage;
            return result;
        }
        public void SetFitToPage(bool value)
        {
            fitToPage = value;
        }
        public bool GetPrintHeader()
        {
            bool result = printHeader;
            return result;
        }
        public void SetPrintHeader(bool src)
        {
            printHeader = src;
        }
        /// <summary>
        /// Returns the stored instance itself, so changing its properties changes the stored
        /// settings as well.
        /// </summary>
        public PageSettings GetPageSettings()
        {
            PageSettings result = pageSettings;
            return result;
        }
        public void SetPageSettings(PageSettings value)
        {
            pageSettings = value;
        }
        /// <summary>
        /// Same as the page settings: the caller gets the stored object, not a copy.
        /// </summary>
        public PrinterSettings GetPrinterSettings()
        {
            PrinterSettings result = printerSettings;
            return result;
        }
        public void SetPrinterSettings(PrinterSettings value)
        {
            printerSettings = value;
        }
        public void SetLineAlignment(HorizontalAlignment value)
        {
            lineAlignment = value;
        }
        public Font GetHeaderFont()
        {
            Font result = headerFont;
            return result;
        }
        public void SetHeaderFont(Font value)
        {
            headerFont = value;
        }
        public Color GetBackColor()
        {
            Color result = backColor;
            return result;
        }
        public void SetBackColor(Color value)
        {
            backColor = value;
        }

        public string GetHeaderText()
        {
            string result = headerText;
            return result;
        }
        /// <summary>
        /// Null is kept and later returned by GetHeaderText unchanged.
        /// </summary>
        public void SetHeaderText(string value)
        {
            headerText = value;
        }
    }
}
