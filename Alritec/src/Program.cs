using System;
using System.IO;
using System.Windows.Forms;
using Alritec.Framework.MainForm;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.Startup.Login;

namespace Alritec
{
    /// <summary>The program's start.</summary>
    internal static class Program
    {
        /// <summary>
        /// Loads the settings shipped beside the program (Settings.xml), shows the splash, opens
        /// the tax device, loads the plug-ins (setting PlugInPath, default Plugins) and runs the
        /// main window.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            PropertyUtil.Load(Path.Combine(baseDirectory, "Settings.xml"));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FormSplashHelper.MsgWait("正在启动开票软件...");
            UserInfo.Yhmc = PropertyUtil.GetValue("UserName");
            FormSplashHelper.MsgWait("正在检测税控设备...");
            TaxCardFactory.CreateTaxCard();
            FormSplashHelper.MsgWait("正在加载插件...");
            PlugIn.Load(PropertyUtil.GetValue("PlugInPath", Path.Combine(baseDirectory, "Plugins")));
            FormSplashHelper.MsgWait();
            Application.Run(new MDIMainForm());
        }
    }
}
