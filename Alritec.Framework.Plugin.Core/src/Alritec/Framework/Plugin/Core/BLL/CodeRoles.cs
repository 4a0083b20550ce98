namespace Alritec.Framework.Plugin.Core.BLL
{
    /// <summary>
    /// Enterprise qualification codes CheckCodeRoles compares against.
    /// </summary>
    public static class CodeRoles
    {
        /// <summary>Enterprise permitted for SNY invoices.</summary>
        public const string CORP_PERMIT_SNYQYDM = "SNYQYDM";

        /// <summary>XT product enterprises (and their one-off variants).</summary>
        public const string CORP_RATE_XTKCPSCQY = "XTKCPSCQY";
        public const string CORP_RATE_XTKCPSCQYYCX = "XTKCPSCQYYCX";
        public const string CORP_RATE_XTSMQY = "XTSMQY";
        public const string CORP_RATE_XTSMQYYCX = "XTSMQYYCX";
        public const string CORP_RATE_XTYLFLQY = "XTYLFLQY";
        public const string CORP_RATE_XTYLFLQYYCX = "XTYLFLQYYCX";
    }
}
