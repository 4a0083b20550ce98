/*
 * Creates a new TreeNodeCommand on every call, handing it the Function, owner and items as given.
 */
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Tree;
using Commands;
using System.Collections;

namespace TreeNodeFactories
{
	internal sealed class TreeNodeCommandFactory : ICommandFactory
	{
		public object CreateCommand(object owner, Function function, ArrayList items)
		{
			object result = new TreeNodeCommand(function, owner, items);
			return result;
		}
	}
}
