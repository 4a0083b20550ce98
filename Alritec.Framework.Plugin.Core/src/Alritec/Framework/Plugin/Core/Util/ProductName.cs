namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>The program's name and versions, from the settings ProductName, InnerVersion, XfVersion.</summary>
    public static class ProductName
    {
        public static string productName
        {
            get { return PropertyUtil.GetValue("ProductName", "Alritec"); }
        }

        public static string innerVersion
        {
            get { return PropertyUtil.GetValue("InnerVersion", "1.0.0.0"); }
        }

        /// <summary>The version as the title bar shows it.</summary>
        public static string innerVersionShow
        {
            get { return " V" + innerVersion; }
        }

        public static string xfVersion
        {
            get { return PropertyUtil.GetValue("XfVersion", innerVersion); }
        }
    }
}
