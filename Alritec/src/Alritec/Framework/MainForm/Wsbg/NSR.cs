namespace Alritec.FrameWork.MainForm.Wsbg
{
    /// <summary>
    /// Tag names of the new company values in the BD list of the QYCSTB change list
    /// (AnalyzeFromServer_BGXX_QYCSTB).
    /// </summary>
    public static class NSR
    {
        public const string NSRXZ = "NSRXZ";
        public const string TDQY = "TDQY";
        public const string SFHSPFP = "SFHSPFP";
        public const string SFHSTLYSQY = "SFHSTLYSQY";
        public const string QYLX = "QYLX";
    }
}
