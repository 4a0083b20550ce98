/*
 * Resolves metadata tokens to runtime type and field handles within the first module of this
 * class's assembly.
 */
using System;

namespace Support.Metadata
{
    internal class MetadataResolver
    {
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            return OwnerModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        internal static RuntimeFieldHandle ResolveFieldHandle(int token)
        {
            return OwnerModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        /// <summary>
        /// Shared by both resolvers, so tokens must belong to this module's metadata.
        /// </summary>
        internal static ModuleHandle OwnerModuleHandle = typeof(MetadataResolver).Assembly.GetModules()[0].ModuleHandle;
    }
}
