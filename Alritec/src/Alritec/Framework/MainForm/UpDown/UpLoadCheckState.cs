namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>
    /// Requests and pauses of the background upload (FormMain.UploadWorker_DoWork) and sync
    /// (FormMain.SyncWorker_DoWork) loops.
    /// </summary>
    public static class UpLoadCheckState
    {
        /// <summary>A manual upload is asked for; the upload loop clears it after the upload.</summary>
        public static volatile bool ShouGongShangChuan;

        /// <summary>A manual sync is asked for; the sync loop clears it after the sync.</summary>
        public static volatile bool ShouGongXiaZai;

        /// <summary>Set while the loops must wait (e.g. while the tax card is busy).</summary>
        public static volatile bool Paused;

        /// <summary>True while the loops must wait.</summary>
        public static bool CheckState()
        {
            return Paused;
        }
    }
}
