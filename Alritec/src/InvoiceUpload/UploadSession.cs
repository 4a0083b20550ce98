using System.Collections.Generic;
using TaxDeviceConfig;

namespace InvoiceUpload
{
    /// <summary>The state one upload run shares through RuntimeSettings.</summary>
    internal class UploadSession
    {
        /// <summary>Starts a new run: empty record lists and no server status left over.</summary>
        public void Reset()
        {
            RuntimeSettings.PendingRecords = new List<Dictionary<string, object>>();
            RuntimeSettings.ProcessedRecords = new List<Dictionary<string, object>>();
            RuntimeSettings.ServerAddress = string.Empty;
            RuntimeSettings.ProxyAddress = string.Empty;
        }

        /// <summary>Marks the run as an open session with its own data.</summary>
        public void Prepare()
        {
            RuntimeSettings.IsSessionActive = true;
            RuntimeSettings.SessionData = new Dictionary<string, object>();
        }
    }
}
