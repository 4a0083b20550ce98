namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>Which invoices an upload or download takes, by their report state.</summary>
    public enum UpdateTransMethod
    {
        /// <summary>Not reported yet.</summary>
        WBS,
        /// <summary>Reported.</summary>
        YBS,
        /// <summary>Report failed.</summary>
        BSSB,
        /// <summary>Being reported.</summary>
        BSZ,
        /// <summary>Being reported or not reported yet.</summary>
        BszAndWbs
    }
}
