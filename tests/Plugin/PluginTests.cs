using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Menu;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Registry;
using Alritec.Framework.Plugin.Core.Util;
using Xunit;

namespace Tests.Plugin
{
    public class PluginTests : PlugInFolderTest
    {
        private const string Cmd = CountingCommand.Class;

        [Fact]
        public void FunctionSetIsSortedByInsertBeforeAndTrustManager()
        {
            LoadPlugIn("<Path Name=\"P\"><MenuItem Id=\"A\" /><MenuItem Id=\"B\" InsertBefore=\"A\" />"
                + "<MenuItem Id=\"C\" TrustManager=\"Success\" /><MenuItem Id=\"D\" Visible=\"false\" /></Path>");
            MenuStrip strip = new MenuStrip();
            MenuLoader.Load(strip.Items, null, "P");
            // InsertBefore puts B ahead of A, TrustManager="Success" puts C first, and D
            // (Visible="false") is left out.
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
            // Running by Id starts the same command as the click, so the count rises by two.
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
            // H has Visible="false", so the group holds a single leaf, whose Tag is the class
            // name.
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
            // An item without the attribute becomes a ToolBarCommand. The three values give a
            // separator, a label and a split button, in that order.
            Assert.Equal(new[] { "ToolBarCommand", "ToolBarSeparator", "ToolBarLabel", "DynamicSplitButton" },
                strip.Items.Cast<ToolStripItem>().Select(i => i.GetType().Name));

            LoadPlugIn("<Path Name=\"T\"><ToolBarItem Id=\"x\" S39502=\"Other\" /></Path>");
            // An attribute value the factory does not know throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => MenuLoader.Load(new ToolStrip().Items, null, "T"));
        }

        [Fact]
        public void EncryptedPlugInAssemblyThatCannotBeVerifiedIsRefused()
        {
            // The file is 2048 bytes, all zero except the Int32 16 written at offset 1024.
            byte[] file = new byte[2048];
            BitConverter.GetBytes(16).CopyTo(file, 1024);
            File.WriteAllBytes(Path.Combine(Dir, "Extend.dll"), file);
            LoadPlugIn("<Runtime><Import AssemblyName=\"Extend.dll\" /></Runtime>"
                + "<Path Name=\"P\"><MenuItem Id=\"E\" Class=\"" + Cmd + "\" /></Path>");
            int runs = CountingCommand.Runs;
            // Only one plug-in is loaded from Dir, so PlugIns[0] is this test's plug-in.
            Assert.ThrowsAny<Exception>(() => PlugIn.PlugIns[0].CreateObject(Cmd));
            ToolUtil.RunFuction("E");
            // The refused command never runs, so the count is unchanged.
            Assert.Equal(runs, CountingCommand.Runs);
        }

        [Fact]
        public void RegisterManagerFindsNoUnverifiedRegistrationFile()
        {
            PropertyUtil.SetValue("RegFilePath", Dir);
            File.WriteAllText(Path.Combine(Dir, "S8304"), "20991231");
            // A file holding only plain text is counted neither as normal nor as out of date.
            RegFileSetupResult result = RegisterManager.SetupRegFile(null);
            Assert.Empty(result.NormalRegFiles.Concat(result.OutOfDateRegFiles));
            Assert.Null(RegisterManager.GetRegFileInfo("S8304"));
            Assert.Null(RegisterManager.CheckRegFile("S8304", new byte[16], null));
            // A failed check leaves a non-empty error code behind.
            Assert.NotEqual("", RegisterManager.errCode);
        }
    }
}
