/*
 * Builds a two-element object array: an instance that the function's plugin creates from the class
 * name in the Class property, followed by the function itself. State and items are ignored, and
 * the method is callable only through ICommandFactory.
 */
using System.Collections;
using Alritec.Framework.Plugin.Core.Plugin;
using ItemFactories;

namespace MenuArguments
{
    internal sealed class MenuArgumentProvider : ICommandFactory
    {
        object ICommandFactory.Create(object state, Function function, ArrayList items)
        {
            object result = new object[] { function.PlugIn.CreateObject(function.Properties[NNPrinterPluginManagement.Properties.Resources.Class]), function };
            return result;
        }
    }
}
