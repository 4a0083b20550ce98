namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>
    /// The download pass of FormMain's download worker: fetches the server's results for the
    /// invoices still waiting for them (one pass of the incremental sync).
    /// </summary>
    public class ServerUP
    {
        private readonly XmlUpload.XmlUploader uploader = new XmlUpload.XmlUploader();

        public void UPDownLoadFP()
        {
            uploader.UploadAll();
        }
    }
}
