/*
 * Collects the functions declared in one named section of a plugin's XML configuration.
 * ReadFunctions walks the elements until the section's end tag and decides from each element's
 * attributes whether it is an item. Items are added to the loader's list. For an element with
 * children it recurses into the nested set named with the current set's name, a dot and the
 * function's id. The plugin supplies those nested loaders through GetFunctionSet, so a hierarchy
 * of sets is built by name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using log4net;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Util;

namespace FunctionLoading
{
    internal sealed class FunctionSetLoader
    {
        private static readonly ILog _logger = LogUtil.GetLogger<FunctionSetLoader>();
        /// <summary>
        /// Functions accepted by ReadFunctions, in document order.
        /// </summary>
        private List<Function> pPrint;
        private PlugIn pluginIn;
        private string name;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="plugin"></param>
        internal FunctionSetLoader(string sName, PlugIn plugin)
        {
            this.pPrint = new List<Function>();

            this.pluginIn = plugin;
            this.name = sName;
        }

        internal List<Function> GetFunctions()
        {
            List<Function> result = this.pPrint;
            return result;
        }

        /// <summary>
        /// 插件节点解析
        /// </summary>
        /// <param name="pd">接收解析结果的功能集</param>
        /// <param name="reader">插件的XMl文档读取器</param>
        /// <param name="ns">插件定义的起始名称</param>
        internal static void ReadFunctions(FunctionSetLoader pd, XmlReader reader, string ns)
        {
            // The loop stops at the end tag whose local name is ns, which in nested calls is the
            // parent element's name.
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == ns)
                    {
                        break;
                    }
                    continue;
                }

                string name = reader.LocalName;
                string RendererPropert = reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.Value);
                string menutag = null;
                // Tag is read only on Print elements; every other element, and a Print element
                // without Tag, falls back to Module.
                if (name.Equals(NNPrinterPluginManagement.Properties.Resources.Print))
                {
                    menutag = reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.Tag);
                }

                if (menutag == null)
                {
                    menutag = reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.Module);
                }

                string schema = reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.Schema);
                // Include true forces the element into the list even when it is not an item;
                // Global true makes it an item without the IsValidLabel check.
                bool isForced = String.Equals(reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.Include), bool.TrueString, StringComparison.OrdinalIgnoreCase);
                bool isJustItem = String.Equals(reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.Global), bool.TrueString, StringComparison.OrdinalIgnoreCase);
                bool isItem = isJustItem || ToolUtil.IsValidLabel(name, RendererPropert, menutag, schema);

                if (isItem || isForced)
                {
                    Function menu = new Function(pd.pluginIn, name, PropertyUtil.ParseProperty(reader), isItem);
                    pd.pPrint.Add(menu);
                    // An empty element has no end tag, so recursing into it would consume its
                    // siblings; only elements with content start a nested read.
                    if (!reader.IsEmptyElement)
                    {
                        FunctionSetLoader next = pd.pluginIn.GetFunctionSet(pd.Name + NNPrinterPluginManagement.Properties.Resources.Dot + menu.Id);
                        ReadFunctions(next, reader, name);
                    }
                }
                else if (!reader.IsEmptyElement)
                {
                    // Non-item elements with content are not added, but a Function is still built
                    // to get the id that names the nested set, so their children are still read;
                    // empty non-item elements are dropped.
                    Function menu = new Function(pd.pluginIn, name, PropertyUtil.ParseProperty(reader), isItem);
                    FunctionSetLoader next2 = pd.pluginIn.GetFunctionSet(pd.Name + NNPrinterPluginManagement.Properties.Resources.Dot + menu.Id);
                    ReadFunctions(next2, reader, name);
                }
            }
        }

        internal string Name
        {
            get
            {
                return this.name;
            }
        }

        internal PlugIn PlugIn
        {
            get
            {
                return this.pluginIn;
            }
        }
    }
}
