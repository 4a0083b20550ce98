using System;
using System.Reflection;

namespace Alritec.Framework.Plugin.Core.Service
{
    /// <summary>
    /// Runs a public service by name. A service is a class named by its full name with a public
    /// parameterless constructor and a public method Execute(object[]) returning object[]; its
    /// assembly is the one already loaded or the one its namespace names. An unknown service
    /// gives null.
    /// </summary>
    public class ServiceFactory
    {
        public static object[] InvokePubService(string serviceName, object[] args)
        {
            Type type = FindType(serviceName);
            if (type == null)
            {
                return null;
            }
            MethodInfo execute = type.GetMethod("Execute", new Type[] { typeof(object[]) });
            if (execute == null)
            {
                return null;
            }
            object service = Activator.CreateInstance(type);
            try
            {
                return execute.Invoke(service, new object[] { args }) as object[];
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException ?? ex;
            }
        }

        private static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name, false);
                if (type != null)
                {
                    return type;
                }
            }
            // Not loaded yet: try the assemblies the namespace names, longest first.
            string prefix = name;
            int dot;
            while ((dot = prefix.LastIndexOf('.')) > 0)
            {
                prefix = prefix.Substring(0, dot);
                try
                {
                    Type type = Assembly.Load(prefix).GetType(name, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
