namespace MetadataHandles {
    using System;
    using System.Drawing.Imaging;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    
    internal class MetadataResolver {
        /// <summary>
        /// The token must be a type token from that module.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandleFromToken(int token) {
            return DeclaringModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }
        
        internal static System.RuntimeFieldHandle GetFieldHandleFromToken(int token) {
            return DeclaringModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
        }
        /// <summary>
        /// Tokens resolve only against the first module of this assembly, so tokens from any other
        /// module do not apply.
        /// </summary>
        internal static System.ModuleHandle DeclaringModuleHandle = typeof(MetadataResolver).Assembly.GetModules()[0].ModuleHandle;
    }
}
