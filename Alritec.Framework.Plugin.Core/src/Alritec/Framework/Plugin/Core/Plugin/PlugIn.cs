using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net;
using Alritec.Framework.Plugin.Core.Util;
using AssemblyLoading;
using FunctionGraph;
using FunctionLoading;
using MenuArguments;
using MenuFactories;
using ToolBarFactories;
using TreeNodeAllFactories;
using TreeNodeFactories;
using Res = NNPrinterPluginManagement.Properties.Resources;

namespace Alritec.Framework.Plugin.Core.Plugin
{
    /// <summary>
    /// One plug-in file: its runtime (encrypted assemblies, libraries) and its function sets, each
    /// named by the Path it extends. The loaded plug-ins together give the function trees the
    /// menus, toolbars and trees are built from.
    /// </summary>
    public sealed class PlugIn
    {
        private static readonly ILog _logger = LogUtil.GetLogger<PlugIn>();
        private static readonly List<PlugIn> plugIns = new List<PlugIn>();
        private static readonly Dictionary<string, FunctionTree> trees = new Dictionary<string, FunctionTree>();
        private static string loadedDirectory;

        /// <summary>The factory that builds a function's item, by the function's element name.</summary>
        private static readonly Dictionary<string, object> factories = new Dictionary<string, object>
        {
            { "MenuItem", new MenuItemFactory() },
            { "ToolBarItem", new ToolBarCommandFactory() },
            { "TreeNode", new TreeNodeCommandFactory() },
            { "TreeNodeAll", new TreeNodeAllCommandFactory() },
            { "Argument", new MenuArgumentProvider() },
        };

        private readonly List<PlugInAssembly> assemblies = new List<PlugInAssembly>();
        private readonly Dictionary<string, string> libraries = new Dictionary<string, string>();
        private readonly Dictionary<string, FunctionSetLoader> sets = new Dictionary<string, FunctionSetLoader>();
        private readonly string fileName;
        private string name;

        private PlugIn(string fileName)
        {
            this.fileName = fileName;
            this.SqlLib = new List<string>();
        }

        public string Name
        {
            get { return this.name; }
        }

        public string FileName
        {
            get { return this.fileName; }
        }

        /// <summary>Full paths of the libraries the runtime section names.</summary>
        public List<string> SqlLib { get; private set; }

        internal List<PlugInAssembly> GetAssemblies()
        {
            return this.assemblies;
        }

        internal void RegisterLibrary(string library, string path)
        {
            this.libraries[library] = path;
        }

        /// <summary>The function set of the given name, made on first use.</summary>
        internal FunctionSetLoader GetFunctionSet(string setName)
        {
            FunctionSetLoader set;
            if (!this.sets.TryGetValue(setName, out set))
            {
                set = new FunctionSetLoader(setName, this);
                this.sets.Add(setName, set);
            }
            return set;
        }

        /// <summary>
        /// Creates an object of the named class: from the plug-in's own (encrypted) assemblies
        /// first, else from the program's assemblies (an assembly-qualified name loads its file).
        /// </summary>
        public object CreateObject(string className)
        {
            foreach (PlugInAssembly assembly in this.assemblies)
            {
                object obj = assembly.CreateObject(className);
                if (obj != null)
                {
                    return obj;
                }
            }
            Type type = Type.GetType(className);
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(className);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            return type == null ? null : Activator.CreateInstance(type);
        }

        /// <summary>Reads one plug-in file.</summary>
        public static PlugIn LoadFile(string fileName)
        {
            PlugIn plugIn = new PlugIn(fileName);
            string directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    if (reader.LocalName == Res.PlugIn)
                    {
                        plugIn.name = reader.GetAttribute(Res.Name);
                    }
                    else if (reader.LocalName == Res.Runtime && !reader.IsEmptyElement)
                    {
                        PlugInAssembly.ReadAssemblyConfig(reader, plugIn, directory);
                    }
                    else if (reader.LocalName == Res.Path && !reader.IsEmptyElement)
                    {
                        FunctionSetLoader.ReadFunctions(plugIn.GetFunctionSet(reader.GetAttribute(Res.Name)), reader, Res.Path);
                    }
                }
            }
            return plugIn;
        }

        /// <summary>Loads every plug-in file (*.xml) of a folder in place of those loaded before.</summary>
        public static void Load(string directory)
        {
            lock (plugIns)
            {
                plugIns.Clear();
                trees.Clear();
                loadedDirectory = directory;
                if (!Directory.Exists(directory))
                {
                    _logger.Warn("No plug-in folder " + directory);
                    return;
                }
                string[] files = Directory.GetFiles(directory, "*.xml");
                Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                foreach (string file in files)
                {
                    try
                    {
                        plugIns.Add(LoadFile(file));
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Plug-in file " + file + " could not be read", ex);
                    }
                }
            }
        }

        /// <summary>Loads the plug-in folder (setting PlugInPath, default Plugins beside the program) once.</summary>
        internal static void EnsureLoaded()
        {
            if (loadedDirectory == null)
            {
                Load(PropertyUtil.GetValue("PlugInPath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins")));
            }
        }

        /// <summary>The loaded plug-ins.</summary>
        public static IList<PlugIn> PlugIns
        {
            get { return plugIns.AsReadOnly(); }
        }

        internal static bool HasFactory(string name)
        {
            return name != null && factories.ContainsKey(name);
        }

        internal static object GetFactory(string name)
        {
            object factory;
            factories.TryGetValue(name, out factory);
            return factory;
        }

        /// <summary>Builds the items of the functions under a path (see FunctionTree.FindPrintControlGroup).</summary>
        internal static ArrayList BuildItems(string path, object owner, bool include)
        {
            EnsureLoaded();
            FunctionTree tree;
            lock (plugIns)
            {
                if (!trees.TryGetValue(path, out tree))
                {
                    tree = BuildTree(path);
                    trees.Add(path, tree);
                }
            }
            return tree.FindPrintControlGroup(owner, include);
        }

        /// <summary>The function with the given Id in any loaded plug-in, or null.</summary>
        public static Function FindFunction(string id)
        {
            EnsureLoaded();
            lock (plugIns)
            {
                foreach (PlugIn plugIn in plugIns)
                {
                    foreach (FunctionSetLoader set in plugIn.sets.Values)
                    {
                        foreach (Function function in set.GetFunctions())
                        {
                            if (function.Id == id)
                            {
                                return function;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The functions of all plug-ins under the path; a function's children are the set named
        /// path + Dot + its Id.
        /// </summary>
        private static FunctionTree BuildTree(string path)
        {
            FunctionTree tree = new FunctionTree();
            foreach (PlugIn plugIn in plugIns)
            {
                FunctionSetLoader set;
                if (plugIn.sets.TryGetValue(path, out set))
                {
                    tree.GetFunctions().AddRange(set.GetFunctions());
                }
            }
            foreach (Function function in tree.GetFunctions())
            {
                string childPath = path + Res.Dot + function.Id;
                if (!tree.GetChildren().ContainsKey(function.Id) && plugIns.Exists(p => p.sets.ContainsKey(childPath)))
                {
                    tree.GetChildren().Add(function.Id, BuildTree(childPath));
                }
            }
            return tree;
        }
    }
}
