using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>Raised when the tool choice is saved: the chosen tools in order.</summary>
    public delegate void NavigateToolSaveHander(object sender, ListView.ListViewItemCollection items);

    /// <summary>
    /// The tool bar of the tabbed main window: one button per ToolItem of the user's tool file
    /// (Root/ToolItems/ToolItem@Name,Text,ToolTipText), found among the navigation entries by
    /// name; the button runs that entry's function. The last button raises ItemAdd.
    /// </summary>
    public class NavigateToolScrip : ToolStrip
    {
        public event EventHandler ItemAdd;

        public void Load(string fileName, NavigateMenuNodeCollection nodes)
        {
            Items.Clear();
            if (File.Exists(fileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                foreach (XmlElement item in doc.SelectNodes("//ToolItem"))
                {
                    NavigateMenuNode node = Find(nodes, item.GetAttribute("Name"));
                    if (node == null)
                    {
                        continue;
                    }
                    ToolStripButton button = new ToolStripButton(item.GetAttribute("Text"));
                    button.Name = node.Name;
                    button.ToolTipText = item.GetAttribute("ToolTipText");
                    button.Click += delegate { Util.ToolUtil.RunFuction(node.Name); };
                    Items.Add(button);
                }
            }
            ToolStripButton add = new ToolStripButton("+");
            add.Name = "ItemAdd";
            add.Click += delegate
            {
                if (ItemAdd != null)
                {
                    ItemAdd(this, EventArgs.Empty);
                }
            };
            Items.Add(add);
        }

        private static NavigateMenuNode Find(NavigateMenuNodeCollection nodes, string name)
        {
            foreach (NavigateMenuNode node in nodes)
            {
                if (node.Name == name)
                {
                    return node;
                }
                NavigateMenuNode found = Find(node.Node, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
