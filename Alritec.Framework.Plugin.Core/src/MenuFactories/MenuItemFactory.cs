/*
 * Picks the menu object to build for a function from its Value property, using Command when the
 * property is absent. Label, Command, Manage and CheckBox map to MenuLabel, MenuCommand,
 * MenuDropDown and MenuCheckBox.
 */
using System;
using System.Collections;
using Alritec.Framework.Plugin.Core.Menu;
using Alritec.Framework.Plugin.Core.Plugin;
using ItemFactories;

namespace MenuFactories
{
    internal sealed class MenuItemFactory : ICommandFactory
    {
        public object Create(object state, Function function, ArrayList items)
        {
            string type = function.Properties.ContainsKey(NNPrinterPluginManagement.Properties.Resources.Value)
                ? function.Properties[NNPrinterPluginManagement.Properties.Resources.Value]
                : NNPrinterPluginManagement.Properties.Resources.Command;

            object menu;
            if (type == NNPrinterPluginManagement.Properties.Resources.Label)
            {
                // Only the label variant receives the child items, so it is the one that can hold
                // nested entries.
                menu = new MenuLabel(function, state, items);
            }
            else if (type == NNPrinterPluginManagement.Properties.Resources.Command)
            {
                menu = new MenuCommand(function, state);
            }
            else if (type == NNPrinterPluginManagement.Properties.Resources.Manage)
            {
                menu = new ManagedMenus.MenuDropDown(function, state);
            }
            else if (type == NNPrinterPluginManagement.Properties.Resources.CheckBox)
            {
                menu = new MenuCheckBox(function, state);
            }
            else
            {
                // Any other Value, including an empty one, throws NotSupportedException with that
                // value appended to the message.
                throw new NotSupportedException(NNPrinterPluginManagement.Properties.Resources.UnsupportedType + type);
            }
            return menu;
        }
    }
}
