/*
 * Wraps a log4net logger in a process-wide singleton that is created on first use and reached
 * through LogManage. The first access builds the instance under a lock with double-checked null
 * tests. Init points the file appender in the startup folder's log4net config at a log.config
 * path, configures log4net from that file, and sets shared paths for the plugin utilities. The
 * level methods pass their arguments unchanged to the stored ILog.
 */
using Alritec.Framework.Plugin.Core.Util;
using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Windows.Forms;

namespace PrintBusiness
{
    public class LogHelper
    {
        /// <summary>
        /// The field is assigned only after Init returns, and volatile keeps other threads from
        /// seeing a half-set reference.
        /// </summary>
        private static volatile LogHelper _LogManage = null;

        public static LogHelper LogManage
        {
            get 
            {
                return GetInstance();
            }
        }

        private static LogHelper GetInstance()
        {
            if (_LogManage == null)
            {
                lock (_syncLock)
                {
                    // The second null test, inside the lock, stops two threads that both passed
                    // the first test from each creating an instance.
                    if (_LogManage == null)
                    {
                        LogHelper instance = new LogHelper();
                        instance.Init();
                        _LogManage = instance;
                    }
                }
            }
            return _LogManage;
        }

        private void Init()
        {
            try
            {
                string startupPath = Application.StartupPath;
                if (string.IsNullOrEmpty(startupPath))
                {
                    // Used when the startup path comes back empty.
                    startupPath = Environment.CurrentDirectory;
                }

                string logFilePath = startupPath;
                string logConfig = Path.Combine(logFilePath, "log.config");
                string log4NetConfig = Path.Combine(startupPath, "NNPrinterLog4Net.config");

                // The appender's file value is written before XmlConfigurator.Configure reads the
                // file, so log4net picks up the new path.
                XmlManager.SetNodeAttribute(log4NetConfig, "appender/file", "value", logConfig);
                XmlConfigurator.Configure(new FileInfo(log4NetConfig));

                PropertyUtil.SetValue("ApplicationPath", startupPath);
                FileUtil.ApplicationRootPath = startupPath;

                _log = LogUtil.GetLogger<LogHelper>();
                _log.Info("日志系统初始化成功");
            }
            catch (Exception ex)
            {
                // On failure the instance is still published, with a plain log4net logger for this
                // type, so the level methods have a logger; an error dialog is also shown.
                if (_log == null)
                {
                    _log = LogManager.GetLogger(typeof(LogHelper));
                }
                MessageBox.Show("日志系统初始化失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// Set only in Init, for the single shared instance.
        /// </summary>
        private ILog _log;
        private static readonly object _syncLock = new object();

        public void Debug(object debugMsg)
        {
            _log.Debug(debugMsg);
        }

        public void Debug(object debugMsg, Exception debugExMsg)
        {
            _log.Debug(debugMsg, debugExMsg);
        }

        public void Info(object infoMsg)
        {
            _log.Info(infoMsg);
        }

        public void Info(object infoMsg, Exception infoExMsg)
        {
            _log.Info(infoMsg, infoExMsg);
        }

        public void Warn(object warnMsg)
        {
            _log.Warn(warnMsg);
        }

        public void Warn(object warnMsg, Exception warnExMsg)
        {
            _log.Warn(warnMsg, warnExMsg);
        }

        public void Error(object errorMsg)
        {
            _log.Error(errorMsg);
        }

        public void Error(object errorMsg, Exception errorExMsg)
        {
            _log.Error(errorMsg, errorExMsg);
        }

        public void Fatal(object fatalMsg)
        {
            _log.Fatal(fatalMsg);
        }

        public void Fatal(object fatalMsg, Exception fatalExMsg)
        {
            _log.Fatal(fatalMsg, fatalExMsg);
        }
    }
}
