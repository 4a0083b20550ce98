namespace TaxChange
{
    /// <summary>The signing certificate read from the tax disk by TaxCgUtils.GetCertDetail.</summary>
    public class TCCertInfo
    {
        public string ClientID;
        public string ClientSecret;
        public string UserName;
        public string StartDate;
        public string EndDate;
        public string SwCode;
        public string SwName;
        public string UserID;
        public string Nsrsbh;
        public string SN;
        public string PK;
        public string DeviceID;
        public int FullSymmAlgID;
    }
}
