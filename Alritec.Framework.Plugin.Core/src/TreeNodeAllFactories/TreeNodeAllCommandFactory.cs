/*
 * Creates a new TreeNodeCommand_All on every call, passing the owner, Function and items through
 * unchanged.
 */
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Tree;
using Commands;
using System.Collections;

namespace TreeNodeAllFactories
{
	internal sealed class TreeNodeAllCommandFactory : ICommandFactory
	{
		public object CreateCommand(object owner, Function function, ArrayList items)
		{
			object result = new TreeNodeCommand_All(function, owner, items);
			return result;
		}
	}
}
