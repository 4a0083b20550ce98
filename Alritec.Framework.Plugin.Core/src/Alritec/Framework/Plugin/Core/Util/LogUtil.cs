using log4net;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>The framework's loggers, through log4net.</summary>
    public static class LogUtil
    {
        public static ILog GetLogger<T>()
        {
            // Each logger is named by T's full type name, so log4net configuration can filter it
            // by namespace.
            return LogManager.GetLogger(typeof(T));
        }
    }
}
