/*
 * PrintResult holds an error list, an API message and a success flag. ClassSet.SetFont hands all
 * font setup to FontSetupUtil.SetUpFonts.
 */
using Alritec.Framework.Plugin.Core.Util;

namespace PrintBusiness
{
    public class PrintResult
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public System.Collections.Generic.List<string> ErrList;

        /// <summary>
        /// 返回错误信息（API使用）
        /// </summary>
        public string ResultMsg = string.Empty;

        /// <summary>
        /// 判断结果
        /// </summary>
        public bool Result;
    }

    public class ClassSet
    {
        #region 处理发票输出点阵设置

        /// <summary>
        /// Takes no arguments and returns nothing; any failure comes from FontSetupUtil itself.
        /// </summary>
        public static void SetFont()
        {
            FontSetupUtil.SetUpFonts();
        }

        #endregion
    }
}
