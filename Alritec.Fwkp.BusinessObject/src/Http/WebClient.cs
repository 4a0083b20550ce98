using System;
using System.IO;
using System.Net;

namespace Alritec.Framework.Plugin.Core.Http
{
    /// <summary>
    /// The framework's byte poster that InvoiceHandler's check-in uses (written here, beside its
    /// only caller): posts a body to a URL and answers the reply bytes with the HTTP status.
    /// </summary>
    public class WebClient
    {
        public int Timeout = 30000;

        public byte[] Post_Byte(string url, byte[] body, out int code, string contentType)
        {
            code = -1;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            request.Timeout = Timeout;
            request.ContentLength = body == null ? 0 : body.Length;
            if (body != null && body.Length > 0)
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                code = (int)response.StatusCode;
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
