using System.Collections.Generic;

namespace Alritec.Framework.Plugin.Core.Registry
{
    /// <summary>A verified registration file.</summary>
    public class RegFileInfo
    {
        public string FileName;
        public string VerFlag;
        public RegFileContent FileContent;
    }

    /// <summary>The fields of a registration file.</summary>
    public class RegFileContent
    {
        public char[] StopDate;
        public char[] SoftwareID;
    }

    /// <summary>The verified registration files, current and out of date.</summary>
    public class RegFileSetupResult
    {
        public List<RegFileInfo> NormalRegFiles = new List<RegFileInfo>();
        public List<RegFileInfo> OutOfDateRegFiles = new List<RegFileInfo>();
    }
}
