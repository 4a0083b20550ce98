namespace Alritec.Framework.Plugin.Core.MessageDlg.Model
{
    /// <summary>
    /// An error report: the machine, the registration and firm, the error, how it was handled and
    /// who reports it. TaxErrorPanel.BuildErrorXml writes it out.
    /// </summary>
    public class Fwsk_ErrInfo
    {
        // Environment
        public string OpSystem = string.Empty;
        public string Cpu = string.Empty;
        public string TotalMem = string.Empty;
        public string ValidMem = string.Empty;

        // Registration and firm
        public string VerName = string.Empty;
        public string RegVer = string.Empty;
        public string RegZone = string.Empty;
        public string RegSerial = string.Empty;
        public string RegCode = string.Empty;
        public string TaxCode = string.Empty;
        public string CorpName = string.Empty;
        public string CorpAddress = string.Empty;
        public string CorpTelephone = string.Empty;
        public string MachineInfo = string.Empty;
        public string MachCount = string.Empty;

        // The error
        public string OpItem = string.Empty;
        public string ErrCode = string.Empty;
        public string FuncCode = string.Empty;
        public string ErrDesride = string.Empty;
        public string Reason = string.Empty;

        // Handling
        public string Step = string.Empty;
        public string Resolvent = string.Empty;
        public string AddAdvise = string.Empty;

        // Feedback contact
        public string Corp = string.Empty;
        public string Name = string.Empty;
        public string Post = string.Empty;
        public string Adress = string.Empty;
        public string Email = string.Empty;
        public string Telephone = string.Empty;
        public string Tax = string.Empty;
        public string SuprtMail = string.Empty;
    }
}
