using System.Collections;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Plugin;
using Res = NNPrinterPluginManagement.Properties.Resources;

namespace Alritec.Framework.Plugin.Core.Tree
{
    /// <summary>
    /// A tree node of a function: Name is its Id, Text its text, ImageKey its Image attribute and
    /// Tag its Class; the child nodes are the items of its children.
    /// </summary>
    public class TreeNodeCommand : TreeNode
    {
        internal TreeNodeCommand(Function function, object owner, ArrayList items)
        {
            this.Name = function.Id;
            this.Text = function.Text;
            string value;
            if (function.Properties.TryGetValue("Image", out value))
            {
                this.ImageKey = value;
            }
            function.Properties.TryGetValue(Res.Class, out value);
            this.Tag = value ?? string.Empty;
            if (items != null)
            {
                foreach (object item in items)
                {
                    if (item is TreeNode)
                    {
                        this.Nodes.Add((TreeNode)item);
                    }
                }
            }
        }
    }
}
