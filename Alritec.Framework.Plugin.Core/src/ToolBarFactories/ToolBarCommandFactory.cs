/*
 * Builds a toolbar element for a Function from the type string in its Properties, falling back to
 * the plain command type when the key is missing. Five type values are recognized, and any other
 * value throws NotSupportedException naming it. Only the split button receives items.
 */
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Toolbar;
using Commands;
using Features;
using Separators;
using SplitButtons;
using System;
using System.Collections;

namespace ToolBarFactories
{
	internal sealed class ToolBarCommandFactory : ICommandFactory
	{
		public object CreateCommand(object owner, Function function, ArrayList items)
		{
			object result = null;
			string text = function.Properties.ContainsKey(FeatureGate.GetString(39502)) ? function.Properties[FeatureGate.GetString(39502)] : FeatureGate.GetString(8006);
			// == compares ordinally and case-sensitively, so a value differing only in case ends
			// at the exception.
			if (text == FeatureGate.GetString(8006))
			{
				result = new ToolBarCommand(function, owner);
			}
			else if (text == FeatureGate.GetString(49858))
			{
				result = new ToolBarSeparator(owner);
			}
			else if (text == FeatureGate.GetString(9456))
			{
				result = new ToolBarButton(function, owner);
			}
			else if (text == FeatureGate.GetString(1664))
			{
				result = new ToolBarLabel(function, owner);
			}
			else if (text == FeatureGate.GetString(73596))
			{
				result = new DynamicSplitButton(function, owner, items);
			}
			else
			{
				throw new NotSupportedException(FeatureGate.GetString(73620) + text);
			}
			return result;
		}
	}
}
