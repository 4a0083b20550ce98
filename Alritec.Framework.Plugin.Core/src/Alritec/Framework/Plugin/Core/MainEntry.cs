namespace Alritec.Framework.Plugin.Core
{
    /// <summary>State of the program's session that the framework's parts share.</summary>
    public static class MainEntry
    {
        /// <summary>Set once the user has logged out, when logging stops.</summary>
        public static bool bLoginOut;
    }
}
