using System.Collections.Generic;
using System.Resources;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>The resource managers of the loaded plug-in assemblies.</summary>
    public static class ResourceUtil
    {
        private static readonly List<ResourceManager> managers = new List<ResourceManager>();

        public static void AddResourceManager(ResourceManager manager)
        {
            // Locked so that plug-ins loading on several threads can add managers at once.
            // Duplicates are not checked.
            lock (managers)
            {
                managers.Add(manager);
            }
        }
    }
}
