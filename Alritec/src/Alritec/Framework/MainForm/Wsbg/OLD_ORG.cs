namespace Alritec.FrameWork.MainForm.Wsbg
{
    /// <summary>
    /// Tag names of the previous company values in the BD list of the QYCSTB change list
    /// (AnalyzeFromServer_BGXX_QYCSTB): the field name with "_OLD" after it.
    /// </summary>
    public static class OLD_ORG
    {
        public const string NSRSBH = "NSRSBH_OLD";
        public const string NSRMC = "NSRMC_OLD";
        public const string SSSWJGDM = "SSSWJGDM_OLD";
        public const string SWJGMC = "SWJGMC_OLD";
        public const string NSRXZ = "NSRXZ_OLD";
        public const string TDQY = "TDQY_OLD";
        public const string SFHSPFP = "SFHSPFP_OLD";
        public const string SFHSTLYSQY = "SFHSTLYSQY_OLD";
        public const string SYNCDZFPBS = "SYNCDZFPBS_OLD";
        public const string SYNCSPBMTSQY = "SYNCSPBMTSQY_OLD";
        public const string QYLX = "QYLX_OLD";
        public const string XgmzkzpBz = "XGMZKZPBZ_OLD";
        public const string CpyqybzXx = "CPYQYBZXX_OLD";
        public const string CpyqylfSj = "CPYQYLFSJ_OLD";
        public const string CpyqyjzSj = "CPYQYJZSJ_OLD";
    }
}
