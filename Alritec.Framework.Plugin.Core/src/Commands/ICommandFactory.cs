using System.Collections;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Commands
{
    /// <summary>
    /// Builds the item (toolbar item, tree node) of a function; the form the toolbar and tree
    /// factories implement.
    /// </summary>
    internal interface ICommandFactory
    {
        object CreateCommand(object owner, Function function, ArrayList items);
    }
}
