using System.Collections;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Alritec.Framework.Plugin.Core.Tree
{
    /// <summary>A function's tree node shown with all its children opened.</summary>
    public class TreeNodeCommand_All : TreeNodeCommand
    {
        internal TreeNodeCommand_All(Function function, object owner, ArrayList items)
            : base(function, owner, items)
        {
            this.ExpandAll();
        }
    }
}
