namespace Alritec.Framework.Plugin.Core.Https
{
    /// <summary>Service names of the tax server that the upload jobs call.</summary>
    public static class Https_URL
    {
        /// <summary>Sends an invoice document for checking and returns the server's reply.</summary>
        public const string EncryptAndDecrypt = "EncryptAndDecrypt";

        /// <summary>Uploads an invoice document.</summary>
        public const string InvoiceUpLoad = "InvoiceUpLoad";
    }
}
