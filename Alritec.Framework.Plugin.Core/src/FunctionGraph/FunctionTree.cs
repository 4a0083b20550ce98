/*
 * Holds one level of the function hierarchy: a list of functions, plus child trees keyed by
 * function id. FindPrintControlGroup turns that level into a list of built objects. On its first
 * call it sorts the list through FunctionSorter. It then filters each function by its properties
 * and recurses into the child tree under the function's id to build that function's items first.
 * Finally it asks the function to build itself from those items. The include flag picks both the
 * filter and the build call: SetValue when true, Validate when false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Util;
using FunctionOrdering;

namespace FunctionGraph
{
    internal sealed class FunctionTree
    {
        /// <summary>
        /// Set once the list has been sorted, so later calls reuse the sorted order.
        /// </summary>
        private bool _isSolve;
        private Dictionary<string, FunctionTree> nPluginDicts;
        private List<Function> pluginPrints;
        /// <summary>
        /// 构造函数
        /// </summary>
        public FunctionTree()
        {
            this.nPluginDicts = new Dictionary<string, FunctionTree>();
            this.pluginPrints = new List<Function>();
        }

        internal Dictionary<string, FunctionTree> GetChildren()
        {
            Dictionary<string, FunctionTree> result = this.nPluginDicts;
            return result;
        }

        /// <summary>
        /// Returns the live list; after the first FindPrintControlGroup call this is the sorted
        /// list, and functions added through a reference taken earlier are not seen.
        /// </summary>
        internal List<Function> GetFunctions()
        {
            List<Function> result = this.pluginPrints;
            return result;
        }

        internal ArrayList FindPrintControlGroup(object state, bool include)
        {
            ArrayList menuWrappers = new ArrayList(this.pluginPrints.Count);

            // Sorting happens once, so functions added to the list afterwards keep their insertion
            // position.
            if (!this._isSolve)
            {
                this.pluginPrints = new FunctionSorter(pluginPrints).Sort();
                this._isSolve = true;
            }

            foreach (Function function in this.pluginPrints)
            {
                if (include)
                {
                    string atttval;
                    // With include set, functions whose Value is Manage and functions marked
                    // Global true are left out.
                    function.Properties.TryGetValue(NNPrinterPluginManagement.Properties.Resources.Value, out atttval);
                    if (atttval != null && atttval.Equals(NNPrinterPluginManagement.Properties.Resources.Manage))
                    {
                        continue;
                    }

                    string global;
                    function.Properties.TryGetValue(NNPrinterPluginManagement.Properties.Resources.Global, out global);
                    if (global != null && String.Equals(global, bool.TrueString, StringComparison.OrdinalIgnoreCase))//if is a global menu ,go to next
                    {
                        continue;
                    }
                }
                else
                {
                    string text;
                    // Without include, a function is hidden when Visible is false. It is also
                    // hidden when it is marked Trusted true and the stored setting for its id plus
                    // Enabled reads False; that setting defaults to True when absent.
                    if (function.Properties.TryGetValue(NNPrinterPluginManagement.Properties.Resources.Visible, out text) && String.Equals(text, bool.FalseString, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    string text2 = "";
                    if (function.Properties.TryGetValue(NNPrinterPluginManagement.Properties.Resources.Trusted, out text2))
                    {
                        string trust = PropertyUtil.GetValue(function.Id + NNPrinterPluginManagement.Properties.Resources.Enabled, NNPrinterPluginManagement.Properties.Resources.True);
                        if (String.Equals(text2, bool.TrueString, StringComparison.OrdinalIgnoreCase) && trust.Equals(NNPrinterPluginManagement.Properties.Resources.False))
                        {
                            continue;
                        }
                    }
                }

                ArrayList menuContext1 = null;

                // Child items are built before the parent so the parent receives them; a function
                // with no child tree gets null.
                if (this.nPluginDicts.ContainsKey(function.Id))
                {
                    menuContext1 = this.nPluginDicts[function.Id].FindPrintControlGroup(state, include);
                }

                object control1;
                if (include)
                {
                    control1 = function.SetValue(state, menuContext1);
                }
                else
                {
                    control1 = function.Validate(state, menuContext1);
                }

                if (control1 != null)//if is not a null menu, add it
                {
                    menuWrappers.Add(control1);
                }
            }

            return menuWrappers;
        }        
    }
}
