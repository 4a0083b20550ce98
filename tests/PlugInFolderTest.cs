using System;
using System.IO;
using Alritec.Framework.Plugin.Core.Command;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Tests
{
    /// <summary>The function the plug-in XML of a test names: it counts its runs.</summary>
    public class CountingCommand : AbstractCommand
    {
        public const string Class = "Tests.CountingCommand, Tests";
        public static int Runs;

        protected override void RunCommand()
        {
            Runs++;
        }
    }

    /// <summary>A test whose plug-in XML the program loads from a temporary folder; the program's own plug-ins are loaded again afterwards.</summary>
    public abstract class PlugInFolderTest : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "plugin-" + Guid.NewGuid().ToString("N"));

        protected PlugInFolderTest()
        {
            Directory.CreateDirectory(Dir);
        }

        protected void LoadPlugIn(string body)
        {
            File.WriteAllText(Path.Combine(Dir, "Test.xml"), "<PlugIn Name=\"Test\">" + body + "</PlugIn>");
            PlugIn.Load(Dir);
        }

        public virtual void Dispose()
        {
            PlugIn.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"));
            Directory.Delete(Dir, true);
        }
    }
}
