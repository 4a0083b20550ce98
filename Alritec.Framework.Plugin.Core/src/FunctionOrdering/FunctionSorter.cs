/*
 * Orders a list of functions with a depth-first walk keyed by function id, placing a function
 * after the entries in its container. Sort first takes each function's ResourceURI; when it names
 * another function's id, Sort appends this function's id to that target's comma-separated
 * container. Functions whose TrustManager property equals Success are put at the front. The walk
 * then emits every other function after its container entries. Containers are changed on the
 * Function objects themselves, so sorting the same functions again appends the ids a second time.
 */
using System;
using System.Collections.Generic;
using log4net;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Util;

namespace FunctionOrdering
{
    internal sealed partial class FunctionSorter
    {
        /// <summary>
        /// Maps id to list position; with duplicate ids the later position wins.
        /// </summary>
        private Dictionary<string, int> indexes;
        /// <summary>
        /// Parallel to functions; true once a function has been placed or its visit has started.
        /// </summary>
        private bool[] visited;
        private static readonly ILog _logger 
            = LogUtil.GetLogger<FunctionSorter>();

        private List<Function> functions;
        private List<Function> sorted;

        internal FunctionSorter(List<Function> functions)
        {
            this.functions = functions;
            this.sorted = new List<Function>(functions.Count);
            this.visited = new bool[functions.Count];
            this.indexes = new Dictionary<string, int>(functions.Count);
            for (int i = 0; i < functions.Count; ++i)
            {
                this.indexes[functions[i].Id] = i;
            }
        }

        internal List<Function> Sort()
        {
            for (int i = 0; i < this.functions.Count; ++i)
            {
                string myValue = this.functions[i].ResourceURI();

                // Example: for functions A and B where B's ResourceURI is "A", A's container
                // becomes "B"; visiting A then visits B first, giving the order B, A.
                if (myValue != null && myValue != "")
                {
                    if (indexes.ContainsKey(myValue) == true)
                    {
                        string parentValue = this.functions[indexes[myValue]].GetContainer();
                        if (parentValue != null && parentValue != "")
                        {
                            this.functions[indexes[myValue]].SetContainer(parentValue + "," + this.functions[i].Id);
                        }
                        else
                        {
                            this.functions[indexes[myValue]].SetContainer(this.functions[i].Id);
                        }
                    }
                    else
                    {
                        // A ResourceURI naming no known id is only logged; the function is still
                        // sorted.
                        _logger.WarnFormat(NNPrinterPluginManagement.Properties.Resources.Warn, myValue);  
                    }
                }

                if ((this.functions[i].Properties.ContainsKey(NNPrinterPluginManagement.Properties.Resources.TrustManager) == true) 
                    && (this.functions[i].Properties[NNPrinterPluginManagement.Properties.Resources.TrustManager].Equals(NNPrinterPluginManagement.Properties.Resources.Success) == true))
                {
                    // These functions are placed before the walk and marked visited, so they lead
                    // the result and their container entries are never walked from them.
                    sorted.Add(this.functions[i]);
                    visited[i] = true;
                }
            }

            for (int i = 0; i < this.functions.Count; ++i)
            {
                Visit(i);
            }
            return sorted;
        }

        private void Visit(int index)
        {
            
            // A function is marked visited before its dependencies are visited, so a cycle in the
            // container lists ends the recursion instead of repeating it.
            if (visited[index] == true)
            {
                return;
            }
            visited[index] = true;

            // An empty container splits into one empty string, which the length check below skips.
            string[] strArray = this.functions[index].GetContainer().Split(',');

            if (strArray != null)
            {
                foreach (string strs in strArray)
                {
                    if (strs != null && strs.Length != 0)
                    {
                        if (indexes.ContainsKey(strs))
                        {
                            Visit(indexes[strs]);
                        }
                        else
                        {
                            _logger.WarnFormat(NNPrinterPluginManagement.Properties.Resources.Warn, this.functions[index].GetContainer());
                        }
                    }

                }
            }

            // Adding the function after its container entries is what places those entries earlier
            // in the result.
            sorted.Add(this.functions[index]);
            visited[index] = true;
        }
    }
}
