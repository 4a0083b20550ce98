namespace Alritec.Framework.Plugin.Core
{
    /// <summary>Names the framework's parts share.</summary>
    public static class Constant
    {
        /// <summary>The log4net configuration file, relative to the program's folder.</summary>
        public const string LOG_CONFIG_FILE_PATH_NAME = "log4net.config";
    }
}
