/*
 * Reads and writes appSettings entries in a standalone config file whose path is the application
 * base directory joined with a constant file name. Each public method opens that file fresh
 * through an ExeConfigurationFileMap, so no configuration object is kept between calls.
 * GetAppSettingValue falls back to a hard-coded default for a missing key and writes that default
 * into the file through SetAppSettingValue before returning it. SetConfigValue applies a whole
 * dictionary and saves once. Every failure is shown in a message box and turned into a sentinel
 * return value rather than thrown.
 */
namespace MileNia
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Windows.Forms;

    public static class ConfigHelper
    {
        /// <summary>
        /// 获取配置文件中AppSettings中相应key的配置值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetAppSettingValue(string key)
        {
            // Stays empty when an exception occurs, so callers cannot tell a failed read from a
            // key whose stored value is empty.
            string value = string.Empty;

            try
            {
                // Plain concatenation with no separator added, so the path relies on BaseDirectory
                // already ending with a directory separator.
                string fileName = AppDomain.CurrentDomain.BaseDirectory + TELTETORConstants.NNPPRINTERPROPERTYFILENAME;

                ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                configFile.ExeConfigFilename = fileName;
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
                if (config.AppSettings.Settings[key] != null)
                {
                    value = config.AppSettings.Settings[key].Value;
                }
                else
                {
                    // A missing key is written back with its default, so the next read finds it in
                    // the file; for example, a missing "PrintPosTop" is saved and returned as "8".
                    // Keys with no default are written with an empty value.
                    string configValue = getDefaultValue(key);
                    // The return code is ignored, so if the write fails the user sees a second
                    // message box but the default is still returned.
                    SetAppSettingValue(key, configValue);
                    value = configValue;
                }
            }
            catch (Exception ex)
            {
                // The dialog is shown on the calling thread, so this method expects to run where a
                // message box can appear.
                MessageBox.Show("错误信息：" + ex.Message);
                value = string.Empty;
            }
            return value;
        }

        /// <summary>
        /// 默认值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string getDefaultValue(string key)
        {
            //PrintPaperWidth与PrintPaperHeight:纸张的宽(800)和高(500)。
            //PrintPosTop:出票打印时，默认的出位置距离顶部的距离（单位毫米）。
            //PrintPosLeft:出票打印时，默认的出位置距离左部的距离（单位毫米）。
            //PrintNoTop:出票打印时，默认的机场编号距离顶部的距离（单位毫米）。
            //PrintNoLeft:出票打印时，默认的机场编号距离左部的距离（单位毫米）。
            //PrintAirTop:出票打印时，默认的航空公司距离顶部的距离（单位毫米）。
            //PrintAirLeft:出票打印时，默认的航空公司距离左部的距离（单位毫米）。

            string value = "";
            // Matching is exact and case-sensitive, so "printpostop" falls through to the empty
            // default.
            switch (key)
            {
                // 800
                case "PrintPaperWidth":

                    value = "800";
                    break;
                // 500
                case "PrintPaperHeight":

                    value = "500";
                    break;
                // 8
                case "PrintPosTop":

                    value = "8";
                    break;
                // 70
                case "PrintPosLeft":

                    value = "70";
                    break;

                // 8
                case "PrintNoTop":

                    value = "8";
                    break;
                // 70
                case "PrintNoLeft":

                    value = "70";
                    break;
                // 8
                case "PrintAirTop":

                    value = "8";
                    break;
                // 70
                case "PrintAirLeft":

                    value = "70";
                    break;


                default:
                    value = "";
                    break;
            }

            return value;

        }


        /// <summary>
        /// 写入AppSettings中相应key的配置值
        /// </summary>
        /// <param name="key">Appsettings节点下需要修改的节点key值</param>
        /// <param name="value">Appsettings节点下需要修改的节点value值</param>
        /// <returns>-1写入出错；1新添加节点；0修改原有节点</returns>
        public static int SetAppSettingValue(string key, string value)
        {
            // Stays -1 only when an exception skips both assignments below.
            int functionReturnValue = -1;

            try
            {

                string fileName = AppDomain.CurrentDomain.BaseDirectory + TELTETORConstants.NNPPRINTERPROPERTYFILENAME;

                ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                configFile.ExeConfigFilename = fileName;
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
                // A present key keeps its position in the file and only its value changes (return
                // 0); an absent key is appended (return 1).
                if (config.AppSettings.Settings[key] != null)
                {
                    config.AppSettings.Settings[key].Value = value;
                    functionReturnValue = 0;
                }
                else
                {
                    config.AppSettings.Settings.Add(key, value);
                    functionReturnValue = 1;
                }
                // Modified mode saves only what changed, and the write happens on both the update
                // and the add path.
                config.Save(ConfigurationSaveMode.Modified);
                // Clears the cached appSettings section so the next read through
                // ConfigurationManager reloads it instead of returning stale values.
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception ex)
            {
                MessageBox.Show("错误信息：" + ex.Message);
                functionReturnValue = -1;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// 批量写入’Key-Value‘值到配置文件中
        /// </summary>
        /// <param name="configInfo"></param>
        public static bool SetConfigValue(Dictionary<string, string> configInfo)
        {
            bool functionReturnValue = false;

            try
            {
                string fileName = AppDomain.CurrentDomain.BaseDirectory + TELTETORConstants.NNPPRINTERPROPERTYFILENAME;

                ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                configFile.ExeConfigFilename = fileName;
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);

                // Changes build up only in memory, so an exception inside the loop discards every
                // change because Save is never reached. A null dictionary throws here and returns
                // false. An empty dictionary still saves and returns true.
                foreach (string configKey in configInfo.Keys)
                {
                    if (config.AppSettings.Settings[configKey] != null)
                    {
                        string configValue = string.Empty;

                        if (configInfo.TryGetValue(configKey, out configValue))
                        {
                            config.AppSettings.Settings[configKey].Value = configValue;
                        }
                        else
                        {
                            MessageBox.Show(String.Format("文件中设置的单位与字典中内容不符，{0}该选项的单位设置无效！", configKey));
                        }
                    }
                    else
                    {
                        string configValue = string.Empty;

                        if (configInfo.TryGetValue(configKey, out configValue))
                        {
                            config.AppSettings.Settings.Add(configKey, configValue);
                        }
                        else
                        {
                            MessageBox.Show(String.Format("文件中设置的单位与字典中内容不符，{0}该选项的单位设置无效！", configKey));
                        }
                    }
                }
                // The single Save means all keys from the dictionary reach the file together.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
                // Set only after both the save and the refresh succeed; any exception before this
                // line leaves the result false.
                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("错误信息：" + ex.Message);
                functionReturnValue = false;
            }
            return functionReturnValue;

        }

    }




}
