/*
 * Wraps a log4net logger behind a lazily created, process-wide LogHelper reached through
 * LogManage. The first access builds the instance under a lock and configures logging from
 * Config\env.xml under the startup folder, after passing that file the Log\ folder path. Later
 * accesses return the same instance without reconfiguring. The level methods forward to whatever
 * ILog Log holds: the LogUtil logger once configuration succeeds, otherwise the logger taken from
 * LogManager when the instance was built.
 */
using System;
using System.IO;
using System.Windows.Forms; 
using log4net;
using log4net.Config;
using Alritec.Framework.Plugin.Core.Util;
namespace Print
{
    /// <summary>
    /// 静态的LogHelper类,单例模式
    /// </summary>
    public class LogHelper
    {
        #region field
        /// <summary>
        /// Fallback logger, kept if ConfigureAndWatchHandler fails before replacing it.
        /// </summary>
        ILog Log = LogManager.GetLogger(typeof(LogHelper));
        #endregion

        #region property
        // 定义静态变量保存类的实例
        private static LogHelper logHelper = null;
        // 定义一个标识确保线程同步
        private static readonly object locker = new object();

        public static LogHelper LogManage
        {
            get
            {
                return GetLogInstance();
            }
        }
        #endregion

        #region static GetLogInstance
        /// <summary> 返回此类的一个实例 </summary>
        /// <returns>获取LogHelper对象的一个实例</returns>
        private static LogHelper GetLogInstance()
        {
            // 当第一个线程运行到这里时，此时会对locker对象 "加锁"，
            // 当第二个线程运行该方法时，首先检测到locker对象为"加锁"状态，该线程就会挂起等待第一个线程解锁
            // lock语句运行完之后（即线程运行完之后）会对该对象"解锁"
            if (logHelper == null)
            {
                // The second null check inside the lock stops two threads that both passed the
                // first check from each creating an instance.
                lock (locker)
                {
                    // 如果类的实例不存在则创建，否则直接返回
                    if (logHelper == null)
                    {
                        logHelper = new LogHelper();
                        // Runs once per process; if it fails, the instance is kept anyway and
                        // configuration is not retried.
                        logHelper.ConfigureAndWatchHandler();
                    }
                }
            }
            return logHelper;
        }
        #endregion

        #region ConfigureAndWatchHandler
        /// <summary>
        /// 加载env.xml配置并初始化Log组件
        /// </summary>
        private void ConfigureAndWatchHandler()
        {
            try
            {
                /// 可执行文件的安装路径
                string address = System.Windows.Forms.Application.StartupPath;
                string applicationRootPath = address;

                // Example: a startup folder of C:\App gives C:\App\Log\ here and
                // C:\App\Config\env.xml below.
                string critical1 = Path.Combine(applicationRootPath, @"Log\");
                string xml = Path.Combine(address, @"Config\env.xml");
                // The log path is written into env.xml's ENG_LOG_PATH node before
                // XmlConfigurator.Configure loads that file.
                XmlManager.SetNodeAttribute(xml, "ENG_LOG_PATH", "value", critical1);
                FileInfo file = new FileInfo(xml);
                XmlConfigurator.Configure(file);

                //如果之后问题调回都使用FileUtil中的ApplicationRootPath变化
                PropertyUtil.SetValue("rootPath", address);
                FileUtil.ApplicationRootPath = address;

                // Replaces the fallback logger only after every earlier step has succeeded.
                Log = LogUtil.GetLogger<LogHelper>();
                
                Log.Info("【初始化】Log组件");
            }
            catch (Exception ex)
            {
                // Any failure above ends up here, and Log stays the fallback logger.
                System.Windows.Forms.MessageBox.Show("没有找到ENV配置文件请检查路径\n" + ex.ToString());
            }
        }
        #endregion

        #region method
        #region Debug
        /// <summary>
        /// 日志调试方法
        /// </summary>
        /// <param name="debugMsg">输出terxt</param>
        public void Debug(object debugMsg)
        {
                Log.Debug(debugMsg);
        }
        /// <summary>
        /// Each level has a message-only overload and one that also takes an exception; all of them
        /// forward straight to Log.
        /// </summary>
        public void Debug(object debugMsg, Exception debugExMsg)
        {
                Log.Debug(debugMsg, debugExMsg);
        }
        #endregion
        #region Info
        public void Info(object infoMsg)
        {
                Log.Info(infoMsg);
        }
        public void Info(object infoMsg, Exception infoExMsg)
        {
                Log.Info(infoMsg, infoExMsg);
        }
        #endregion
        #region Warn
        public void Warn(object warnMsg)
        {
                Log.Warn(warnMsg);
        }
        public void Warn(object warnMsg, Exception warnExMsg)
        {
                Log.Warn(warnMsg, warnExMsg);
        }
        #endregion
        #region Error
        public void Error(object errorMsg)
        {
                Log.Error(errorMsg);
        }
        public void Error(object errorMsg, Exception errorExMsg)
        {
                Log.Error(errorMsg, errorExMsg);
        }
        #endregion
        #region Fatal
        public void Fatal(object fatalMsg)
        {
                Log.Fatal(fatalMsg); ;
        }
        public void Fatal(object fatalMsg, Exception fatalExMsg)
        {
                Log.Fatal(fatalMsg, fatalExMsg); ;
        }
        #endregion


        #endregion
    }
}
