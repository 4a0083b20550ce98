/*
 * Keeps a range, its tag text and a worksheet together, checking range and tag once on
 * construction.
 */
using System;
using Alritec.Framework.Plugin.Core.ExcelXml.Extensions;
namespace SpreadsheetFormulas {
    /// <summary>
    /// 描述公式解析器的状态类
    /// </summary>
    internal class RangeBinding {
        /// <summary>
        /// 描述当前应用的范围
        /// </summary>
        internal Alritec.Framework.Plugin.Core.ExcelXml.Range targetRange;
        /// <summary>
        /// 描述当前标签名称
        /// </summary>
        internal string referenceText;
        /// <summary>
        /// 描述范围的引用的工作表
        /// </summary>
        internal Alritec.Framework.Plugin.Core.ExcelXml.Worksheet worksheet;

        /// <summary>
        /// 初始化公式解析器的状态
        /// </summary>
        /// <param name="range">当前应用的范围</param>
        /// <param name="tag">当前标签名称</param>
        /// <param name="worksheet">范围的引用的工作表</param>
        internal RangeBinding (Alritec.Framework.Plugin.Core.ExcelXml.Range range, string tag, Alritec.Framework.Plugin.Core.ExcelXml.Worksheet worksheet) {
            // range must be non-null and tag must not be reported by
            // ObjectExtensions.IsNullOrEmpty, or ArgumentNullException names the failing argument.
            // worksheet is stored unchecked and may be null. All three fields are set only after
            // both checks pass.
            bool valid = !(range == null);
            if (!valid) {
                throw new ArgumentNullException ("range");
            } else {
                valid = !ObjectExtensions.IsNullOrEmpty(tag);
                if (!valid) {
                    throw new ArgumentNullException("tag");
                }

                this.worksheet = worksheet;
                targetRange = range;
                referenceText = tag;
            }
        }

    }
}
