using System.Runtime.CompilerServices;
using Alritec.Framework.Plugin.Core.Util;
using TaxDeviceConfig;

namespace StaticInitHelpers
{
    /// <summary>Makes sure the settings and the runtime defaults are loaded before data access.</summary>
    internal static class StaticInitTrigger
    {
        public static void EnsureInitialized()
        {
            RuntimeHelpers.RunClassConstructor(typeof(RuntimeSettings).TypeHandle);
            PropertyUtil.GetValue(PropertyUtil.FilePath);
        }
    }
}
