using System;
using Alritec.Framework.Plugin.Core.Util;
using log4net;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core;
using System.IO;

namespace NPrint
{
    /// <summary>
    /// Process-wide log4net wrapper. LogManage creates and configures it once, under a
    /// double-checked lock.
    /// </summary>
    public class LogHelper
    {
        #region 单例实现
        private static LogHelper g_LogHelper = null;
        private static readonly object _obj = new object();


        public static LogHelper LogManage
        {
            get { return GetInstance(); }
        }
        private static LogHelper GetInstance()
        {
            if (g_LogHelper == null)
            {
                lock (_obj)
                {
                    if (g_LogHelper == null)
                    {
                        // The instance is published before Init runs. Until Init finishes, other
                        // callers log through the field-initializer logger.
                        g_LogHelper = new LogHelper();
                        g_LogHelper.Init();
                    }
                }
            }
            return g_LogHelper;
        }
        #endregion
 
        #region 属性及构造函数
        /// <summary>
        /// Stays in use if Init returns early or fails.
        /// </summary>
        private ILog m_Log = log4net.LogManager.GetLogger(typeof(LogHelper)); //客户端Log

        #endregion

        #region 日志初始化
        private void Init()
        {
            // While bLoginOut is true, no configuration is done at all.
            if (Alritec.Framework.Plugin.Core.MainEntry.bLoginOut == true)
                return;
            try
            {
                string applicationRootPath = Application.StartupPath;
                if (string.IsNullOrEmpty(applicationRootPath))
                    applicationRootPath = Environment.CurrentDirectory;
                string dirPath = applicationRootPath;

                string configurationPath = Path.Combine(dirPath, Alritec.Framework.Plugin.Core.Constant.LOG_CONFIG_FILE_PATH_NAME);
                string configurationFile = Path.Combine(applicationRootPath, "NPrinter.config");
                // Writes the absolute log file path into NPrinter.config. This must happen before
                // log4net reads that file below.
                XmlManager.SetNodeAttribute(configurationFile, "log4net/appender/file", "value", configurationPath);

                log4net.Config.XmlConfigurator.Configure(new FileInfo(configurationFile));
                PropertyUtil.SetValue("rootPath", applicationRootPath);
                FileUtil.ApplicationRootPath = applicationRootPath;

                m_Log = LogUtil.GetLogger<LogHelper>();
                m_Log.Info("Successfully initialized");
            }
            catch (Exception ex)
            {
                // Failure is only shown to the user. Later calls still log through the
                // unconfigured logger.
                MessageBox.Show("Logger初始化失败" + ex.ToString());
            }
        }

        #endregion

        #region Debug
        public void Debug(object debugMsg)
        {
            m_Log.Debug(debugMsg);
        }

        public void Debug(object debugMsg, Exception debugExMsg)
        {
            m_Log.Debug(debugMsg, debugExMsg);
        }

        #endregion

        #region Info
        public void Info(object infoMsg)
        {
            m_Log.Info(infoMsg);
        }

        public void Info(object infoMsg, Exception infoExMsg)
        {
            m_Log.Info(infoMsg, infoExMsg);
        }

        #endregion

        #region Warn
        public void Warn(object warnMsg)
        {
            m_Log.Warn(warnMsg);
        }

        public void Warn(object warnMsg, Exception warnExMsg)
        {
            m_Log.Warn(warnMsg, warnExMsg);
        }

        #endregion

        #region Error
        public void Error(object errorMsg)
        {
            m_Log.Error(errorMsg);
        }

        public void Error(object errorMsg, Exception errorExMsg)
        {
            m_Log.Error(errorMsg, errorExMsg);
        }

        #endregion

        #region Fatal
        public void Fatal(object fatalMsg)
        {
            m_Log.Fatal(fatalMsg);
        }

        public void Fatal(object fatalMsg, Exception fatalExMsg)
        {
            m_Log.Fatal(fatalMsg, fatalExMsg);
        }
        #endregion
    }
}
