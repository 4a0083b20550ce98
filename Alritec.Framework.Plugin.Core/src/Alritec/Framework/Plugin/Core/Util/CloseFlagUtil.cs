namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>Set while the program is closing, so long-running work can stop.</summary>
    public static class CloseFlagUtil
    {
        public static bool isClose;
    }
}
