using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Tree;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>
    /// The side navigation of the tabbed main window: holds the navigation tree (Nodes, filled by
    /// TreeLoader) and shows it as a tree; a double click runs the entry's function.
    /// </summary>
    public class NavigatePage : Panel, ITreeNodeHost
    {
        private readonly TreeView tree = new TreeView();

        public NavigateMenuNodeCollection Nodes { get; private set; }

        public NavigatePage()
        {
            Nodes = new NavigateMenuNodeCollection();
            Width = 180;
            tree.Dock = DockStyle.Fill;
            tree.NodeMouseDoubleClick += Tree_NodeMouseDoubleClick;
            Controls.Add(tree);
        }

        /// <summary>Adds a function node of TreeLoader (and its children) as a navigation entry.</summary>
        public void AddNode(TreeNode node)
        {
            Nodes.Add(ToMenuNode(node));
        }

        private static NavigateMenuNode ToMenuNode(TreeNode node)
        {
            NavigateMenuNode menuNode = new NavigateMenuNode();
            menuNode.Name = node.Name;
            menuNode.Text = node.Text;
            menuNode.ImageKey = node.ImageKey;
            menuNode.Tag = node.Tag;
            foreach (TreeNode child in node.Nodes)
            {
                menuNode.Node.Add(ToMenuNode(child));
            }
            return menuNode;
        }

        /// <summary>Shows the entries of Nodes again.</summary>
        public void RefreshNodes()
        {
            tree.BeginUpdate();
            tree.Nodes.Clear();
            AddNodes(tree.Nodes, Nodes);
            tree.EndUpdate();
        }

        private static void AddNodes(TreeNodeCollection target, NavigateMenuNodeCollection nodes)
        {
            foreach (NavigateMenuNode node in nodes)
            {
                TreeNode treeNode = target.Add(node.Name, node.Text, node.ImageKey);
                treeNode.Tag = node;
                AddNodes(treeNode.Nodes, node.Node);
                if (node.IsExpand)
                {
                    treeNode.Expand();
                }
            }
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                RefreshNodes();
            }
        }

        private void Tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            NavigateMenuNode node = e.Node.Tag as NavigateMenuNode;
            if (node != null && node.Node.Count == 0)
            {
                Util.ToolUtil.RunFuction(node.Name);
            }
        }
    }
}
