using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>
    /// The side navigation of the tabbed main window: holds the navigation tree (Nodes, filled by
    /// TreeLoader) and shows it as a tree; a double click runs the entry's function.
    /// </summary>
    public class NavigatePage : Panel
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
