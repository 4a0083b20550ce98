/*
 * Reads settings from the appSettings section of HttpServer.exe.config in the application's
 * startup folder, opening that file through ConfigurationManager.OpenMappedExeConfiguration. Print
 * and IsLocalServer read it once and cache the string in a static field, using an empty string as
 * the not-yet-loaded marker. So a setting whose stored value is empty is read from disk again on
 * every access. GetAppSettingValue keeps no cache and falls back to a caller-supplied default when
 * the key is absent.
 */
using System.Windows.Forms;
using System.Configuration;

namespace Print
{
    public class Config
    {
        private static string m_str_Print = string.Empty;
        private static string m_IsLocalServer = string.Empty;

        public static string Print
        {
            set
            {
                // A value set here is returned by later gets without touching the file, unless it
                // is empty.
                m_str_Print = value;
            }
            get
            {
                if (m_str_Print == string.Empty)
                {
                    string path = Application.StartupPath + @"\HttpServer.exe.config";
                    Configuration configuration;

                    ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                    configFile.ExeConfigFilename = path;
                    configuration = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
                    // The Print key must exist, because the indexer's result is dereferenced
                    // without a null check.
                    m_str_Print = configuration.AppSettings.Settings["Print"].Value;
 

                    return m_str_Print;
                }
                else
                {
                    return m_str_Print;
                }

            }
        }
        /// <summary>
        /// 是否是本服务后台
        /// </summary>
        public static string IsLocalServer
        {
            get
            {
                {
                    if (m_IsLocalServer == string.Empty)
                    {
                        string path = Application.StartupPath + @"\HttpServer.exe.config";
                        Configuration configuration = null;

                        ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                        configFile.ExeConfigFilename = path;
                        configuration = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
                        // If LocalPrintServer is missing, the property falls back to "false"
                        // instead of reading a null entry.
                        if (configuration.AppSettings.Settings["LocalPrintServer"] != null)
                        {
                            m_IsLocalServer = configuration.AppSettings.Settings["LocalPrintServer"].Value;
                        }
                        else
                        {
                            if (m_str_Print == "ASPNET客服端")
                            {
                                m_IsLocalServer = "false";
                            }
                            else
                            {
                                //默认为false打印客户端
                                m_IsLocalServer = "false";
                            }
                        }
                        return m_IsLocalServer;
                    }
                    else
                    {
                        return m_IsLocalServer;
                    }
                }
            }
        }

        /// <summary>
        /// 从HttpServer.exe.config取值,没有配置时取默认值
        /// </summary>
        public static string GetAppSettingValue(string key, string defaultValue)
        {
            string path = Application.StartupPath + @"\HttpServer.exe.config";
            ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = path;
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
            KeyValueConfigurationElement setting = configuration.AppSettings.Settings[key];
            // Example: GetAppSettingValue("UpdateUrl", d) returns the configured URL when the key
            // exists and d otherwise; a key present with an empty value returns the empty string,
            // not d.
            return setting != null ? setting.Value : defaultValue;
        }
    }
}
