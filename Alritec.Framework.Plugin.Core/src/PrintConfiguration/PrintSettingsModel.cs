using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace PrintConfiguration {
    /// <summary>
    /// Serializable puts every private field into the serialized form. Renaming or retyping a field
    /// changes what previously stored data deserializes into, and each field type must itself be
    /// serializable.
    /// </summary>
    [System.Serializable]
    internal class PrintSettingsModel {
        /// <summary>
        /// 是否显示网格线
        /// </summary>
        private bool showGridlines;
        /// <summary>
        /// 是否显示行号
        /// </summary>
        private bool showRowNumbers;
        /// <summary>
        /// 是否水平居中
        /// </summary>
        private bool centerHorizontally;
        /// <summary>
        /// 是否垂直居中
        /// </summary>
        private bool centerVertically;
        /// <summary>
        /// 是否黑白打印
        /// </summary>
        private bool printInBlack;
        /// <summary>
        /// 背景颜色
        /// </summary>
        private System.Drawing.Color backgroundColor;
        /// <summary>
        /// 文字颜色
        /// </summary>
        private System.Drawing.Color textColor;
        /// <summary>
        /// 页脚字体
        /// </summary>
        private System.Drawing.Font footerFont;
        /// <summary>
        /// 页眉字体
        /// </summary>
        private System.Drawing.Font headerFont;
        /// <summary>
        /// 页眉对齐方式
        /// </summary>
        private System.Windows.Forms.HorizontalAlignment headerAlignment;
        /// <summary>
        /// 页脚对齐方式
        /// </summary>
        private System.Windows.Forms.HorizontalAlignment footerAlignment;
        /// <summary>
        /// 打印份数
        /// </summary>
        private int copies;
        /// <summary>
        /// 页面设置
        /// </summary>
        private System.Drawing.Printing.PageSettings pageLayout;
        /// <summary>
        /// 打印机属性
        /// </summary>
        private System.Drawing.Printing.PrinterSettings printer;
        /// <summary>
        /// 页眉文本
        /// </summary>
        private string headerText;
        /// <summary>
        /// 页脚文本
        /// </summary>
        private string footerText;
        /// <summary>
        /// 打印标题
        /// </summary>
        private string printTitle;

        /// <summary>
        /// 获取页眉文本属性
        /// </summary>
        /// <returns>页眉文本属性</returns>
        public string GetHeaderText() {
            // A null headerText is returned as is. There is no default text, so callers must
            // handle null.
            string value = headerText;
            return value;
        }
        /// <summary>
        /// 设置 页眉文本属性
        /// </summary>
        public void SetHeaderText(string value) {
            headerText = value;
        }

        /// <summary>
        /// 获取页脚文本属性
        /// </summary>
        /// <returns>页脚文本属性</returns>
        public string GetFooterText() {
            string value = footerText;
            return value;
        }

        /// <summary>
        /// 设置 页脚文本属性
        /// </summary>
        public void SetFooterText(string value) {
            footerText = value;
        }

        /// <summary>
        /// 获取页眉字体属性
        /// </summary>
        /// <returns>页眉字体属性</returns>
        public System.Drawing.Font GetHeaderFont() {
            // Returns the stored Font instance, not a copy. Changes made through it are seen by
            // every holder of this model.
            System.Drawing.Font value = headerFont;
            return value;
        }

        /// <summary>
        /// 设置 页眉字体属性
        /// </summary>
        public void SetHeaderFont(System.Drawing.Font value) {
            // The previous font is not disposed here. Ownership of each Font stays with whoever
            // created it.
            headerFont = value;
        }

        /// <summary>
        /// 获取文字颜色属性
        /// </summary>
        /// <returns>文字颜色属性</returns>
        public System.Drawing.Color GetTextColor() {
            // Color is a value type, so the caller gets an independent copy. Until set, this is
            // Color.Empty.
            System.Drawing.Color value = textColor;
            return value;
        }

        /// <summary>
        /// 设置 文字颜色属性
        /// </summary>
        public void SetTextColor(System.Drawing.Color value) {
            textColor = value;
        }

        /// <summary>
        /// 获取打印标题属性
        /// </summary>
        /// <returns>打印标题属性</returns>
        public string GetPrintTitle() {
            string value = printTitle;
            return value;
        }

        /// <summary>
        /// 设置 打印标题属性
        /// </summary>
        public void SetPrintTitle(string value) {
            printTitle = value;
        }

        /// <summary>
        /// 获取是否显示网格线属性
        /// </summary>
        /// <returns>是否显示网格线属性</returns>
        public bool GetShowGridlines() {
            bool value = showGridlines;
            return value;
        }

        /// <summary>
        /// 设置 是否显示网格线属性
        /// </summary>
        public void SetShowGridlines(bool value) {
            showGridlines = value;
        }

        /// <summary>
        /// 获取页眉对齐方式属性
        /// </summary>
        /// <returns>页眉对齐方式属性</returns>
        public System.Windows.Forms.HorizontalAlignment GetHeaderAlignment() {
            // Until set, this is HorizontalAlignment.Left, the enum's zero value.
            System.Windows.Forms.HorizontalAlignment value = headerAlignment;
            return value;
        }

        /// <summary>
        /// 获取是否显示行号属性
        /// </summary>
        /// <returns>是否显示行号属性</returns>
        public bool GetShowRowNumbers() {
            bool value = showRowNumbers;
            return value;
        }

        /// <summary>
        /// 设置 是否显示行号属性
        /// </summary>
        public void SetShowRowNumbers(bool value) {
            showRowNumbers = value;
        }

        /// <summary>
        /// 获取是否水平居中属性
        /// </summary>
        /// <returns>是否水平居中属性</returns>
        public bool GetCenterHorizontally() {
            bool value = centerHorizontally;
            return value;
        }

        /// <summary>
        /// 设置 是否水平居中属性
        /// </summary>
        public void SetCenterHorizontally(bool value) {
            centerHorizontally = value;
        }

        /// <summary>
        /// 获取是否垂直居中属性
        /// </summary>
        /// <returns>是否垂直居中属性</returns>
        public bool GetCenterVertically() {
            bool value = centerVertically;
            return value;
        }

        /// <summary>
        /// 设置 是否垂直居中属性
        /// </summary>
        public void SetCenterVertically(bool value) {
            centerVertically = value;
        }

        /// <summary>
        /// 获取是否黑白打印属性
        /// </summary>
        /// <returns>是否黑白打印属性</returns>
        public bool GetPrintInBlack() {
            bool value = printInBlack;
            return value;
        }

        /// <summary>
        /// 设置 是否黑白打印属性
        /// </summary>
        public void SetPrintInBlack(bool value) {
            printInBlack = value;
        }

        /// <summary>
        /// 获取打印份数属性
        /// </summary>
        /// <returns>打印份数属性</returns>
        public int GetCopies() {
            // copies stays 0 until SetCopies is called. No default of one copy is applied here.
            int value = copies;
            return value;
        }

        /// <summary>
        /// 设置 打印份数属性
        /// </summary>
        public void SetCopies(int value) {
            // Any int is stored unchecked, including zero and negative values. Range checks, if
            // any, belong to the caller.
            copies = value;
        }

        /// <summary>
        /// 设置 页眉对齐方式属性
        /// </summary>
        public void SetHeaderAlignment(System.Windows.Forms.HorizontalAlignment value) {
            headerAlignment = value;
        }

        /// <summary>
        /// 获取页面设置属性
        /// </summary>
        /// <returns>页面设置属性</returns>
        public System.Drawing.Printing.PageSettings GetPageLayout() {
            // Returns the stored PageSettings reference itself. Edits by the caller change this
            // model's page layout directly.
            System.Drawing.Printing.PageSettings value = pageLayout;
            return value;
        }

        /// <summary>
        /// 设置 页面设置属性
        /// </summary>
        public void SetPageLayout(System.Drawing.Printing.PageSettings value) {
            pageLayout = value;
        }

        /// <summary>
        /// 获取打印机属性属性
        /// </summary>
        /// <returns>打印机属性属性</returns>
        public System.Drawing.Printing.PrinterSettings GetPrinter() {
            // Returns the stored PrinterSettings reference itself, so printer changes made by a
            // caller are shared with this model.
            System.Drawing.Printing.PrinterSettings value = printer;
            return value;
        }

        /// <summary>
        /// 设置 打印机属性属性
        /// </summary>
        public void SetPrinter(System.Drawing.Printing.PrinterSettings value) {
            // Stores the reference as given, without copying. A later change to the caller's
            // object shows up here too.
            printer = value;
        }

        /// <summary>
        /// 获取页脚对齐方式属性
        /// </summary>
        /// <returns>页脚对齐方式属性</returns>
        public System.Windows.Forms.HorizontalAlignment GetFooterAlignment() {
            System.Windows.Forms.HorizontalAlignment value = footerAlignment;
            return value;
        }

        /// <summary>
        /// 设置 页脚对齐方式属性
        /// </summary>
        public void SetFooterAlignment(System.Windows.Forms.HorizontalAlignment value) {
            footerAlignment = value;
        }
        /// <summary>
        /// 获取页脚字体属性
        /// </summary>
        /// <returns>页脚字体属性</returns>
        public System.Drawing.Font GetFooterFont() {
            System.Drawing.Font value = footerFont;
            return value;
        }

        /// <summary>
        /// 设置 页脚字体属性
        /// </summary>
        public void SetFooterFont(System.Drawing.Font value) {
            // Like SetHeaderFont, this replaces the reference without disposing the font it held
            // before.
            footerFont = value;
        }

        /// <summary>
        /// 获取背景颜色属性
        /// </summary>
        /// <returns>背景颜色属性</returns>
        public System.Drawing.Color GetBackgroundColor() {
            // Until set, this is Color.Empty, which is distinct from any named or transparent
            // color.
            System.Drawing.Color value = backgroundColor;
            return value;
        }

        /// <summary>
        /// 设置 背景颜色属性
        /// </summary>
        public void SetBackgroundColor(System.Drawing.Color value) {
            backgroundColor = value;
        }
    }
}
