using System;
using System.IO;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>
    /// Reads INI text directly, line by line.
    /// </summary>
    public static class IniFileUtil
    {
        /// <summary>The value of key in [section] of an INI file (a Windows path: its backslashes are read as this system's separator); defaultValue when either is missing.</summary>
        public static string ReadIniData(string section, string key, string defaultValue, string iniFilePath)
        {
            // Lets Windows-style paths from the settings work where the separator is '/'.
            iniFilePath = iniFilePath.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(iniFilePath))
            {
                return defaultValue;
            }
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(iniFilePath, System.Text.Encoding.GetEncoding(936)))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Section and key names match ignoring case. A repeated section is searched
                    // again, and the first matching key wins.
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && !line.StartsWith(";"))
                {
                    int index = line.IndexOf('=');
                    // index > 0 skips lines with nothing before '='. Only the first '=' splits, so
                    // "a=b=c" gives "b=c".
                    if (index > 0 && string.Equals(line.Substring(0, index).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(index + 1).Trim();
                    }
                }
            }
            return defaultValue;
        }
    }
}
