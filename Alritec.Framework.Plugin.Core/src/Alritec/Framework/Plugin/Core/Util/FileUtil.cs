namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>Paths of the program's files.</summary>
    public static class FileUtil
    {
        /// <summary>The folder the program runs from, set when logging starts.</summary>
        public static string ApplicationRootPath { get; set; }
    }
}
