using Alritec.Framework.Plugin.Core.Https;
using Alritec.Framework.Plugin.Core.Util;

namespace InvoiceUpload
{
    /// <summary>
    /// When pending invoices are uploaded, from the settings: UploadImmediately (default true),
    /// UploadByInterval, UploadIntervalMinutes (default 10), UploadByCount, UploadCountThreshold
    /// (default 10); the server is the one HttpsSender sends to.
    /// </summary>
    internal static class UploadConfig
    {
        public static string ServiceUrl
        {
            get { return HttpsSender.ServerUrl; }
        }

        public static bool UploadImmediately
        {
            get { return PropertyUtil.GetValue("UploadImmediately", "true") == "true"; }
        }

        public static bool UploadByInterval
        {
            get { return PropertyUtil.GetValue("UploadByInterval", "false") == "true"; }
        }

        public static bool UploadByCount
        {
            get { return PropertyUtil.GetValue("UploadByCount", "false") == "true"; }
        }

        public static int UploadIntervalMinutes
        {
            get { return int.Parse(PropertyUtil.GetValue("UploadIntervalMinutes", "10")); }
        }

        public static int UploadCountThreshold
        {
            get { return int.Parse(PropertyUtil.GetValue("UploadCountThreshold", "10")); }
        }
    }
}
