using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Tree;

namespace Alritec.Framework.Plugin.Core
{
    /// <summary>Fills a tree from the functions of a plug-in path.</summary>
    public static class TreeLoader
    {
        /// <summary>
        /// Adds the nodes of the functions under path to a TreeView or an ITreeNodeHost. With
        /// include, managed and global functions are left out; otherwise hidden ones are.
        /// </summary>
        public static void Load(Control tree, object owner, string path, bool include)
        {
            TreeView view = tree as TreeView;
            ITreeNodeHost host = tree as ITreeNodeHost;
            foreach (object item in PlugIn.BuildItems(path, owner, include))
            {
                TreeNode node = item as TreeNode;
                if (node == null)
                {
                    continue;
                }
                if (view != null)
                {
                    view.Nodes.Add(node);
                }
                else if (host != null)
                {
                    host.AddNode(node);
                }
            }
        }
    }
}
