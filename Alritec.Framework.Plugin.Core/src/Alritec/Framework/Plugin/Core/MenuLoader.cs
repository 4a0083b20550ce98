using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Alritec.Framework.Plugin.Core
{
    /// <summary>Fills a menu from the functions of a plug-in path.</summary>
    public static class MenuLoader
    {
        /// <summary>Adds the menu items of the visible functions under path (e.g. "MenuConfig.xml").</summary>
        public static void Load(ToolStripItemCollection items, object owner, string path)
        {
            foreach (object item in PlugIn.BuildItems(path, owner, false))
            {
                if (item is ToolStripItem)
                {
                    items.Add((ToolStripItem)item);
                }
            }
        }
    }
}
