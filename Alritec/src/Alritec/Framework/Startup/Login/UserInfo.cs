namespace Alritec.Framework.Startup.Login
{
    /// <summary>The signed-in user. The program has no login screen; Program.Main sets the name from the setting UserName.</summary>
    public static class UserInfo
    {
        /// <summary>The user's name (用户名称).</summary>
        public static string Yhmc = string.Empty;
    }
}
