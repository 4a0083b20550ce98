/*
 * Holds the update-check reply that CheckUpdate deserializes with Json.NET; that method reads only
 * result, Mandatory and FileUrl.
 */
namespace Print
{
    public class VersionResult
    {
        public bool result;
        public int Mandatory;
        public int autostart;
        public int versionCode;
        public string FileUrl = string.Empty;
        public string UpdateInfo = string.Empty;
        public string UpdateTime = string.Empty;
        public string Version = string.Empty;
        public string Md5sum = string.Empty;

    }

}
