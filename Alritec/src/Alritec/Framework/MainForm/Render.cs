using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// Names and links of the online-service windows. The program ships no text for them, so
    /// names are the controls' own, the title is its key, and the links come from the settings
    /// (pointing at this machine).
    /// </summary>
    internal static class Render
    {
        internal static string MainForm_WebGS_Open_NewWindow { get { return PropertyUtil.GetValue("WebBrowserProgram", "iexplore.exe"); } }
        internal static string MainForm_WebGS_webBrowser_name { get { return "webBrowser"; } }
        internal static string MainForm_WebGS_name { get { return "webBrowersGS"; } }
        internal static string TQQX { get { return "TQQX"; } }
        internal static string MainForm_WebGSErrorForm_Onclick_First { get { return PropertyUtil.GetValue("OnlineServiceHelpUrl", "http://127.0.0.1/help"); } }
        internal static string MainForm_WebGSErrorForm_Onclick_Second { get { return PropertyUtil.GetValue("OnlineServiceHomeUrl", "http://127.0.0.1/"); } }
        internal static string MainForm_WebGSErrorForm_Name_First { get { return "first"; } }
        internal static string MainForm_WebGSErrorForm_Name_Second { get { return "second"; } }
        internal static string MainForm_WebGSErrorForm_Name_Third { get { return "third"; } }
        internal static string MainForm_WebGSErrorForm_Name_Fourth { get { return "fourth"; } }
        internal static string MainForm_WebGSErrorForm_Name { get { return "webGSErrorForm"; } }
    }
}
