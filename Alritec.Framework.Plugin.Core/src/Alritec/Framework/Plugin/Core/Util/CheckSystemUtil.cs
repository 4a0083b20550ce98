using System;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>
    /// Names of the running system, for display.
    /// </summary>
    public static class CheckSystemUtil
    {
        /// <summary>The name of the running Windows ("Windows 7" ...), else the system's own version text.</summary>
        public static string GetOperateName()
        {
            OperatingSystem os = Environment.OSVersion;
            // Outside the Windows NT family, the runtime's own version text is returned.
            if (os.Platform != PlatformID.Win32NT)
            {
                return os.VersionString;
            }
            Version v = os.Version;
            if (v.Major == 6 && v.Minor == 0)
            {
                return "Windows Vista";
            }
            if (v.Major == 6 && v.Minor == 1)
            {
                return "Windows 7";
            }
            if (v.Major == 6 && v.Minor == 2)
            {
                return "Windows 8";
            }
            if (v.Major == 6 && v.Minor == 3)
            {
                return "Windows 8.1";
            }
            if (v.Major == 10)
            {
                return "Windows 10";
            }
            // Any other NT version below 6.0 is named Windows XP. Without an application manifest,
            // later systems may report 6.2 and show as Windows 8.
            return v.Major > 10 ? "Windows News Versions" : "Windows XP";
        }
    }
}
