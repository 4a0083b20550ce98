/*
 * Reads application settings from a config file in the startup folder and caches them in static
 * fields. Each property getter opens the file with ConfigurationManager.OpenMappedExeConfiguration
 * only while its field is the empty string, stores the value, and returns the cached field
 * afterwards. Setters overwrite the cache. On a missing key or a read error, Print and report fall
 * back to a localhost URL, SecretKey and pushurl stay empty, and IsLocalServer falls back to
 * "true". GetAppSettingValue reads its key on every call without caching and logs misses through
 * LogHelper.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace PrintBusiness
{
    public class Config
    {
        /// <summary>
        /// The empty string means "not loaded yet". These fields are static and shared by all
        /// callers, with no locking.
        /// </summary>
        private static string _strPrint = String.Empty;
        private static String _strReport = String.Empty;
        private static String _skey = String.Empty;
        private static String _pushurl = String.Empty;
        private static String _isLocalServer = String.Empty;

        public static string Print
        {
            get
            {
                // The test is against the empty string, so a setting whose value is empty in the
                // file is read again on every access.
                if (_strPrint == string.Empty)
                {
                    try
                    {
                        string path = Application.StartupPath + "\\NNPrinter.exe.Config";
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                        map.ExeConfigFilename = path;
                        Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                        // A missing "local" key makes the indexer return null, so .Value throws
                        // and the catch supplies the default.
                        _strPrint = configuration.AppSettings.Settings["local"].Value;
                    }
                    catch
                    {
                        // IsLocalServer compares Print against this same string to decide on local
                        // printing.
                        _strPrint = "http://localhost:10000/data/";
                    }
                    return _strPrint;
                }
                else
                {
                    return _strPrint;
                }
            }
            // A set value is returned by later gets without touching the file; setting an empty
            // string makes the next get reload from the file.
            set
            {
                _strPrint = value;
            }
        }


        public static string report
        {
            get 
            {
                if (_strReport == string.Empty)
                {
                    try
                    {
                        string path = Application.StartupPath + "\\NNPrinter.exe.Config";
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                        map.ExeConfigFilename = path;
                        Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                        // Same load pattern as Print, but read from the "Report" key.
                        _strReport = configuration.AppSettings.Settings["Report"].Value;
                    }
                    catch
                    {
                        _strReport = "http://localhost:10000/data/";
                    }
                    return _strReport;
                }
                else
                {
                    return _strReport;
                }
            }
            set
            {
                _strReport = value;
            }
        }


        /// <summary>
        /// 密钥
        /// </summary>
        public static string SecretKey
        {
            get
            {
                if (_skey == string.Empty)
                {
                    try
                    {
                        string path = Application.StartupPath + "\\NNPrinter.exe.Config";
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                        map.ExeConfigFilename = path;
                        Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                        _skey = configuration.AppSettings.Settings["SKey"].Value;
                    }
                    catch
                    {
                        
                    }
                    // If reading fails the field stays empty, so an empty key is returned and the
                    // next get tries the file again.
                    return _skey;
                }
                else
                {
                    return _skey;
                }
            }
            set
            {
                _skey = value;
            }
        }


        /// <summary>
        /// 二维码推送地址
        /// </summary>
        public static string pushurl
        {
            get
            {
                if (_pushurl == string.Empty)
                {
                    try
                    {
                        string path = Application.StartupPath + "\\NNPrinter.exe.Config";
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                        map.ExeConfigFilename = path;
                        Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                        _pushurl = configuration.AppSettings.Settings["PushQRCodeUrls"].Value;
                    }
                    catch
                    {
                        
                    }
                    // An empty result means the key was missing, the file could not be read, or
                    // the stored value was empty; callers cannot tell these apart.
                    return _pushurl;
                }
                else
                {
                    return _pushurl;
                }
            }
            set
            {
                _pushurl = value;
            }
        }


        /// <summary>
        /// 是否采用本地打印
        /// </summary>
        public static string IsLocalServer
        {
            // There is no setter, so the cached value can only come from the file or from the
            // fallbacks below.
            get
            {
                if (_isLocalServer == string.Empty)
                {
                    try
                    {
                        string path = Application.StartupPath + "\\NNPrinter.exe.Config";
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                        map.ExeConfigFilename = path;
                        Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                       // An explicit IsLocalServer key wins; when it is absent, the answer is
                       // derived from Print instead.
                       if(configuration.AppSettings.Settings["IsLocalServer"]!=null)
                        _isLocalServer = configuration.AppSettings.Settings["IsLocalServer"].Value;
                       else
                       {
                           if (Print == "http://localhost:10000/data/")
                           {
                               _isLocalServer = "true";
                           }
                           else
                           {
                               _isLocalServer = "false";
                           }
                       }
                    }
                    catch
                    {
                        // A read error yields "true", which matches the localhost default that
                        // Print uses.
                        _isLocalServer = "true";
                    }
                    return _isLocalServer;
                }
                else
                {
                    return _isLocalServer;
                }
            }
           
        }

        /// <summary>
        /// 从配置取值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetAppSettingValue(string key)
        {
            // Returns the empty string both for a missing key and for a read failure, and logs
            // each case as an error.
            string value = string.Empty;
            try
            {
                // Opens the file on every call; unlike the properties above, nothing is cached
                // here.
                string path = Application.StartupPath + "\\NNPrinter.exe.Config";
                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = path;
                Configuration configuration =
                ConfigurationManager.OpenMappedExeConfiguration(
                    map, ConfigurationUserLevel.None);

                if (configuration.AppSettings.Settings[key] != null)
                    value = configuration.AppSettings.Settings[key].Value;
                else
                {
                    LogHelper.LogManage.Error(string.Format("没有找到键值【{0}】", key));
                    value = string.Empty;
                }
            }
            catch (System.Exception exc)
            {
                LogHelper.LogManage.Error(string.Format("获取【{0}】异常信息", key), exc);
                value = string.Empty;
            }
            return value;
        }
    }
}
