namespace InvoiceStatusRecords
{
    /// <summary>
    /// One row of the invoice status table (DataStore.InvoiceTable): the invoice, its place in
    /// the upload to the tax server, and its flags.
    /// </summary>
    internal class InvoiceRecord
    {
        public string FPNO;
        public string FPDM;
        public string Fplx;
        public string FPSLH;
        public string FPStatus;
        public string FpUploadTime;
        public string FPSQHRecieveTime;
        public string FpKPJH;
        public string FpNSRSBH;
        public string FpSBBH;
        public bool ISFpDownFailed;
        public bool IsFpUpFailed;
        public bool ZFBZ;
        public string DZSYH;

        private bool spzFlag;

        public bool GetSpzFlag()
        {
            return spzFlag;
        }

        public void SetSpzFlag(bool value)
        {
            spzFlag = value;
        }
    }
}
