/*
 * Reads settings from NPrintLocal.config in the application's startup folder, opened as a mapped
 * exe configuration. Print and IsLocalServer load their value once and cache it in a static field,
 * where string.Empty means "not loaded yet". IsLocalServer falls back to Print when its own key is
 * absent. GetAppSettingValue reopens the file on every call, caches nothing, and returns
 * string.Empty after logging when the key or the file cannot be read.
 */
using static NPrint.LogHelper;
using System;
using System.Configuration;
using System.Windows.Forms;

namespace NPrint
{
    public class Config
    {
        /// <summary>
        /// Cached PrintTest value. If the file holds an empty value, the cache still looks
        /// unloaded, so the file is read again on the next get.
        /// </summary>
        private static string mPrintTest = string.Empty;

        public static string Print
        {
            get
            {
                if (mPrintTest == string.Empty)
                {
                    try
                    {
                        string path = Application.StartupPath + "\\NPrintLocal.config";
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap() { ExeConfigFilename = path };
                        Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                        // A missing key makes the indexer return null, so .Value throws and the
                        // catch below stores "NO". A missing or unreadable file ends the same way.
                        mPrintTest = config.AppSettings.Settings["PrintTest"].Value;
                    }
                    catch
                    {
                        mPrintTest = "NO";
                    }
                    return mPrintTest;
                }
                else
                {
                    return mPrintTest;
                }

            }
            set
            {
                // Assigning string.Empty makes the next get reload the value from the file.
                mPrintTest = value;
            }
        }

        private static string isLocalServer = string.Empty;
        public static string IsLocalServer
        {
            get
            {
                if (isLocalServer == string.Empty)
                {
                    try
                    {
                        string path = Application.StartupPath + "\\NPrintLocal.config";
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap() { ExeConfigFilename = path };
                        Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                        // Checked explicitly so that a missing key reaches the Print-based
                        // fallback instead of the catch.
                        if (config.AppSettings.Settings["IsLocalServer"] != null)
                        {
                            isLocalServer = config.AppSettings.Settings["IsLocalServer"].Value;
                        }
                        else
                        {
                            // Example: the file has neither key, so Print yields "NO" and this
                            // sets "true". If PrintTest is present with any other value, this sets
                            // "false".
                            if (Print == "NO")
                            {
                                isLocalServer = "true";
                            }else{
                                isLocalServer = "false";
                            }
                        }
                    }
                    catch
                    {
                        // Any failure reading the file defaults to "true", whatever Print returns.
                        isLocalServer = "true";
                    }
                    return isLocalServer;
                }
                else
                {
                    return isLocalServer;
                }

            }
        }        

        /// <summary>
        /// Returns the raw string for key, or string.Empty after an error log when the key is
        /// absent or the file cannot be opened. Callers cannot tell an empty configured value from
        /// a missing one.
        /// </summary>
        public static string GetAppSettingValue(string key)
        {
            string value = string.Empty;
            try
            {
                string path = Application.StartupPath + "\\NPrintLocal.config";
                ExeConfigurationFileMap map = new ExeConfigurationFileMap() { ExeConfigFilename = path };
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                if (config.AppSettings.Settings[key] != null)
                {
                    value = config.AppSettings.Settings[key].Value;
                }
                else
                {
                    LogManage.Error(string.Format("请在NPrintLocal.config文件中配置{0}",key));
                    value = string.Empty;
                }
            }
            catch(Exception e)
            {
                LogManage.Error(string.Format("请在NPrintLocal.config文件中配置{0}", key), e);
                value = string.Empty;
            }
            return value;
        }
    }
}
