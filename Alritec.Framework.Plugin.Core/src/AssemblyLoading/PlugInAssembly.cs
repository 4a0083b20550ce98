/*
 * Represents one assembly a plugin declares in its XML configuration, and loads it on demand from
 * the plugin's directory. ReadAssemblyConfig walks the runtime section of that configuration. It
 * creates a PlugInAssembly for each Import element and registers each Library element with the
 * plugin. LoadAssembly reads the file bytes, passes them through LicenseDecryptor.DecryptLicense,
 * loads the result as an in-memory assembly and caches it; it also registers a ResourceManager
 * when a resource name was given. CreateObject uses that cached assembly to instantiate a type by
 * name.
 */
using System.IO;
using System.Xml;
using System.Reflection;
using System.Resources;
using log4net;
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Util;
using LicenseCrypto;
using LoadErrors;

namespace AssemblyLoading
{
    /// <summary>
    /// 程序集
    /// </summary>
    internal sealed class PlugInAssembly
    {
        /// <summary>
        /// Cached result of LoadAssembly; it stays null until a load succeeds, so a failed load is
        /// tried again on the next call.
        /// </summary>
        private Assembly loadedAssembly;
        private static readonly ILog _logger = LogUtil.GetLogger<PlugInAssembly>();
        private string path;
        private string assemblyName;
        /// <summary>
        /// Base name for the ResourceManager; null or empty means no resource manager is
        /// registered.
        /// </summary>
        private string resource;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="assembly">插件对应的应用文件名</param>
        /// <param name="resource">程序集的资源文件名</param>
        /// <param name="path">程序集所在目录</param>
        internal PlugInAssembly(string assembly, string resource, string path)
        {
            this.assemblyName = assembly;
            this.path = path;
            this.resource = resource;
        }

        /// <summary>
        /// 资源名称
        /// </summary>      
        internal string GetResourceName()
        {
            string result = this.resource;
            return result;
        }

        internal void SetResourceName(string value)
        {
            this.resource = value;
        }

        /// <summary>
        /// 通过程序集的路径读取文件流并加载程序集，如果程序集有资源文件，将加载资源文件
        /// </summary>
        /// <returns>加载成功，返回加载的程序集；否者，返回<b>null</b></returns>
        internal Assembly LoadAssembly()
        {
            // Only a call made while nothing is cached reads and decrypts the file; later calls
            // return the cached assembly.
            if (this.loadedAssembly == null)
            {               
                _logger.Info(NNPrinterPluginManagement.Properties.Resources.Info + this.assemblyName);
                try
                {                  
                    byte[] customInfo = File.ReadAllBytes(System.IO.Path.Combine(this.path, this.assemblyName));
                    // The bytes are decrypted before Assembly.Load, so the file on disk is never
                    // handed to the loader as it is.
                    byte[] stream = LicenseDecryptor.DecryptLicense(customInfo);
                    this.loadedAssembly = System.Reflection.Assembly.Load(stream);
                               
                    // The ResourceManager needs the loaded assembly, so it is registered only
                    // after Assembly.Load succeeds and never on the failure paths below.
                    if (this.resource != null && this.resource.Length > 0)
                    {
                        ResourceUtil.AddResourceManager(new ResourceManager(this.resource, this.loadedAssembly));
                    }
                }
                catch (FileNotFoundException)
                {
                    _logger.ErrorFormat(NNPrinterPluginManagement.Properties.Resources.Error0, this.assemblyName);
                }
                catch (FileLoadException)
                {
                    _logger.ErrorFormat(NNPrinterPluginManagement.Properties.Resources.Error1, this.assemblyName);
                }
            }

            return this.loadedAssembly;
        }
        
        /// <summary>
        /// Returns null when the assembly could not be loaded; otherwise returns the result of
        /// Assembly.CreateInstance, which is null when no type has that full name.
        /// </summary>
        internal object CreateObject(string ScanTest)
        {
            Assembly asm = LoadAssembly();
            if (asm != null)
            {
                return asm.CreateInstance(ScanTest);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 插件节点解析
        /// </summary>
        /// <param name="reader">插件的XMl文档读取器</param>
        /// <param name="plugIn">文件的插件</param>
        /// <param name="path">插件所在目录</param>
        internal static void ReadAssemblyConfig(XmlReader reader, PlugIn plugIn, string path)
        {
            // Consumes nodes until the end tag named by Resources.Runtime; non-element nodes in
            // between are skipped.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    string name = reader.LocalName;
                    if (name == NNPrinterPluginManagement.Properties.Resources.Import)
                    {
                        // An Import element with no attributes fails the whole read; when
                        // attributes exist, a missing assembly or resource attribute still arrives
                        // as null from GetAttribute.
                        if (reader.AttributeCount < 1)
                        {
                            throw new FunctionLoadException(NNPrinterPluginManagement.Properties.Resources.ImportError);
                        }
                        PlugInAssembly assembly = new PlugInAssembly(reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.AssemblyName), reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.ResourceName), path);
                        plugIn.GetAssemblies().Add(assembly);
                    }
                    else if (name == NNPrinterPluginManagement.Properties.Resources.Library)
                    {
                        // The library is recorded twice: as a full path in SqlLib, and by bare
                        // name with its directory through RegisterLibrary.
                        string library = reader.GetAttribute(NNPrinterPluginManagement.Properties.Resources.LibraryName);
                        plugIn.SqlLib.Add(System.IO.Path.Combine(path, library));
                        plugIn.RegisterLibrary(library, path);
                    }
                    else
                    {
                        // Any element other than Import or Library in the section aborts parsing,
                        // with the element name in the message.
                        throw new FunctionLoadException(NNPrinterPluginManagement.Properties.Resources.UnknownElement + reader.LocalName);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == NNPrinterPluginManagement.Properties.Resources.Runtime)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 程序集
        /// </summary>     
        internal string Assembly
        {
            get { return this.assemblyName; }
        }
    }
}
