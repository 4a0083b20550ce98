using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Command;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Menu;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Registry;
using Alritec.Framework.Plugin.Core.Util;
using Xunit;

namespace Tests.Plugin
{
    public class CountingCommand : AbstractCommand
    {
        public static int Runs;

        protected override void RunCommand()
        {
            Runs++;
        }
    }

    public class PluginTests : IDisposable
    {
        private const string Cmd = "Tests.Plugin.CountingCommand, Tests";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "plugin-" + Guid.NewGuid().ToString("N"));

        public PluginTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            PlugIn.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"));
            Directory.Delete(dir, true);
        }

        private void LoadPlugIn(string body)
        {
            File.WriteAllText(Path.Combine(dir, "Test.xml"), "<PlugIn Name=\"Test\">" + body + "</PlugIn>");
            PlugIn.Load(dir);
        }

        [Fact]
        public void FunctionSetIsSortedByInsertBeforeAndTrustManager()
        {
            LoadPlugIn("<Path Name=\"P\"><MenuItem Id=\"A\" /><MenuItem Id=\"B\" InsertBefore=\"A\" />"
                + "<MenuItem Id=\"C\" TrustManager=\"Success\" /><MenuItem Id=\"D\" Visible=\"false\" /></Path>");
            MenuStrip strip = new MenuStrip();
            MenuLoader.Load(strip.Items, null, "P");
            Assert.Equal(new[] { "C", "B", "A" }, strip.Items.Cast<ToolStripItem>().Select(i => i.Name));
        }

        [Fact]
        public void MenuItemClickAndRunFuctionRunTheCommand()
        {
            LoadPlugIn("<Path Name=\"MenuConfig.xml\"><MenuItem Id=\"InvManag\" Value=\"Label\" Text=\"M\">"
                + "<MenuItem Id=\"Run1\" Text=\"R\" Class=\"" + Cmd + "\" /></MenuItem></Path>");
            MenuStrip strip = new MenuStrip();
            MenuLoader.Load(strip.Items, null, "MenuConfig.xml");
            MenuLabel label = Assert.IsType<MenuLabel>(Assert.Single(strip.Items.Cast<ToolStripItem>()));
            Assert.Equal("InvManag", label.FunctionID);
            MenuCommand command = Assert.IsType<MenuCommand>(label.DropDownItems[0]);
            int runs = CountingCommand.Runs;
            command.PerformClick();
            ToolUtil.RunFuction("Run1");
            Assert.Equal(runs + 2, CountingCommand.Runs);
        }

        [Fact]
        public void TreeLoaderBuildsNestedNodes()
        {
            LoadPlugIn("<Path Name=\"toolbar\"><TreeNode Id=\"G\" Text=\"Group\"><TreeNode Id=\"L\" Image=\"img\" Class=\"" + Cmd + "\" />"
                + "<TreeNode Id=\"H\" Visible=\"false\" /></TreeNode></Path>");
            TreeView tree = new TreeView();
            TreeLoader.Load(tree, null, "toolbar", false);
            TreeNode leaf = Assert.Single(Assert.Single(tree.Nodes.Cast<TreeNode>()).Nodes.Cast<TreeNode>());
            Assert.Equal("L", leaf.Name);
            Assert.Equal("img", leaf.ImageKey);
            Assert.Equal(Cmd, leaf.Tag);
        }

        [Fact]
        public void ToolBarFactoryBuildsItemsByType()
        {
            LoadPlugIn("<Path Name=\"T\"><ToolBarItem Id=\"a\" /><ToolBarItem Id=\"b\" S39502=\"S49858\" />"
                + "<ToolBarItem Id=\"c\" S39502=\"S1664\" /><ToolBarItem Id=\"d\" S39502=\"S73596\" /></Path>");
            ToolStrip strip = new ToolStrip();
            MenuLoader.Load(strip.Items, null, "T");
            Assert.Equal(new[] { "ToolBarCommand", "ToolBarSeparator", "ToolBarLabel", "DynamicSplitButton" },
                strip.Items.Cast<ToolStripItem>().Select(i => i.GetType().Name));

            LoadPlugIn("<Path Name=\"T\"><ToolBarItem Id=\"x\" S39502=\"Other\" /></Path>");
            Assert.Throws<NotSupportedException>(() => MenuLoader.Load(new ToolStrip().Items, null, "T"));
        }

        [Fact]
        public void EncryptedPlugInAssemblyThatCannotBeVerifiedIsRefused()
        {
            byte[] file = new byte[2048];
            BitConverter.GetBytes(16).CopyTo(file, 1024);
            File.WriteAllBytes(Path.Combine(dir, "Extend.dll"), file);
            LoadPlugIn("<Runtime><Import AssemblyName=\"Extend.dll\" /></Runtime>"
                + "<Path Name=\"P\"><MenuItem Id=\"E\" Class=\"" + Cmd + "\" /></Path>");
            int runs = CountingCommand.Runs;
            Assert.ThrowsAny<Exception>(() => PlugIn.PlugIns[0].CreateObject(Cmd));
            ToolUtil.RunFuction("E");
            Assert.Equal(runs, CountingCommand.Runs);
        }

        [Fact]
        public void AesRoundTripAndMd5()
        {
            byte[] key = new byte[32], iv = new byte[16];
            byte[] data = Encoding.UTF8.GetBytes("invoice 123");
            byte[] encrypted = AES_Crypt.Encrypt(data, key, iv);
            Assert.Equal(16, encrypted.Length);
            Assert.Equal(data, AES_Crypt.Decrypt(encrypted, key, iv, null));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", MD5_Crypt.GetHashStr("abc"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5_Crypt.GetHashString32("abc"));
        }

        [Fact]
        public void RegisterManagerFindsNoUnverifiedRegistrationFile()
        {
            PropertyUtil.SetValue("RegFilePath", dir);
            File.WriteAllText(Path.Combine(dir, "S8304"), "20991231");
            RegFileSetupResult result = RegisterManager.SetupRegFile(null);
            Assert.Empty(result.NormalRegFiles.Concat(result.OutOfDateRegFiles));
            Assert.Null(RegisterManager.GetRegFileInfo("S8304"));
            Assert.Null(RegisterManager.CheckRegFile("S8304", new byte[16], null));
            Assert.NotEqual("", RegisterManager.errCode);
        }
    }
}
