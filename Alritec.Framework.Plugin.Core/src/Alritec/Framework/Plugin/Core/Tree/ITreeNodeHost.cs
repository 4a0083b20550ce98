using System.Windows.Forms;

namespace Alritec.Framework.Plugin.Core.Tree
{
    /// <summary>A control other than a TreeView that TreeLoader.Load fills with function nodes.</summary>
    public interface ITreeNodeHost
    {
        void AddNode(TreeNode node);
    }
}
