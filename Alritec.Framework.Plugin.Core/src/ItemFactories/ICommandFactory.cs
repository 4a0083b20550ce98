using System.Collections;
using Alritec.Framework.Plugin.Core.Plugin;

namespace ItemFactories
{
    /// <summary>
    /// Builds the item of a function; the form the menu factory and the argument provider
    /// implement.
    /// </summary>
    internal interface ICommandFactory
    {
        object Create(object state, Function function, ArrayList items);
    }
}
