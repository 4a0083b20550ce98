using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.PrintGrid;

namespace Alritec.Framework.Plugin.Core.PrintGrid
{
    /// <summary>
    /// DataGridView printing utilities to save developers the trouble of dealing with printing Windows Forms DataGridView
    /// controls.
    /// </summary>
    public class DataGridPrintToolsQD
    {
        #region Public Methods

        /// <summary>
        /// Prints out the DataGridView.
        /// </summary>
        /// <param name="dataGridView">The DataGridView you're printing.</param>
        /// <param name="showPrintPreview">If true, a print preview will be shown. If
        /// false, the grid will be sent directly to the printer.</param>
        /// <returns>True if the grid printed successfully, false otherwise.</returns>
        public static bool Print(DataGridView dataGridView, object dataBean,  string strPlugin, List<PrinterItems> printItem, List<PrinterItems> defaultPrintItem, bool showPrintPreview, string sTitleFuze = "")
        {
            // Temporarily disable editing so we don't try to print any new/empty row.
            bool allowUserAdding = dataGridView.AllowUserToAddRows;

            // Turned off before the options form is built, so the form never sees the extra new
            // row.
            dataGridView.AllowUserToAddRows = false;

            PrintOptionsFormQD printOptionsForm = new PrintOptionsFormQD(dataGridView, dataBean, strPlugin, printItem, defaultPrintItem, sTitleFuze);

            bool successFullyPrinted = printOptionsForm.Print(showPrintPreview);

            // Restores whatever value the caller had, not simply true.
            dataGridView.AllowUserToAddRows = allowUserAdding;

            return successFullyPrinted;
        }

        /// <summary>
        /// Same as Print, but marks the run as serial printing with the text to show during it.
        /// </summary>
        public static bool PrintSerial(DataGridView dataGridView, object dataBean, string strPlugin, List<PrinterItems> printItem, List<PrinterItems> defaultPrintItem,
            bool showPrintPreview, bool isSerialPrint, string showTextInserialPrint, string sTitleFuze = "")
        {
            // Temporarily disable editing so we don't try to print any new/empty row.
            bool allowUserAdding = dataGridView.AllowUserToAddRows;

            // Same save and restore as in Print, so the grid prints without the empty new row at
            // the bottom.
            dataGridView.AllowUserToAddRows = false;

            PrintOptionsFormQD printOptionsForm = new PrintOptionsFormQD(dataGridView, dataBean, strPlugin, printItem, defaultPrintItem, sTitleFuze);
            printOptionsForm.showTextInserialPrint = showTextInserialPrint;
            printOptionsForm.isSerialPrint = isSerialPrint;
            bool successFullyPrinted = printOptionsForm.Print(showPrintPreview);
            dataGridView.AllowUserToAddRows = allowUserAdding;

            // A user cancel of continuous printing is reported as an exception rather than as a
            // false return value.
            if (printOptionsForm.isGiveUpByUser)
            {
                // Thrown only after the grid's add-row setting has been restored, so a user cancel
                // still leaves the grid as it was, and the caller never gets the print result.
                throw new Exception("打印本月连续打印被用户终止");
            }

            return successFullyPrinted;
        }
        #endregion

        internal static bool PrintWithOptions(DataGridView dataGridView, string title, object dataBean, string strPlugin, List<PrinterItems> printItem, List<PrinterItems> defaultPrintItem, bool showPrintPreview, string sTitleFuze = "")
        {
            // Temporarily disable editing so we don't try to print any new/empty row.
            bool allowUserAdding = dataGridView.AllowUserToAddRows;

            dataGridView.AllowUserToAddRows = false;

            // Unlike Print, this passes an explicit title to the options form alongside
            // sTitleFuze.
            PrintOptionsFormQD printOptionsForm = new PrintOptionsFormQD(dataGridView, title, dataBean, strPlugin, printItem, defaultPrintItem, sTitleFuze);

            bool successFullyPrinted = printOptionsForm.Print(showPrintPreview);

            dataGridView.AllowUserToAddRows = allowUserAdding;

            return successFullyPrinted;
        }
    }
}
