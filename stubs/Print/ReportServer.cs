// Stands in for the cloud report server of the print client. POST <SKey url>: the body is
// Base64(bytes XOR 1) of the hex AES-ECB encryption of the client's guid under the client's key,
// with header Authorization: serverid; the reply's data is a new session key. POST /reporting
// ({guid,data}) and /invoice/update ({guid,data,hasRa}): data is hex AES-ECB under the session
// key; the decrypted reports are kept in Reports.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Printing
{
    public class ReportServer : LocalHttpServer
    {
        private readonly string clientKey;
        private readonly Dictionary<string, string> sessionKeys = new Dictionary<string, string>();
        public readonly List<string> Reports = new List<string>();

        public ReportServer(int port, string clientKey) : base(port)
        {
            this.clientKey = clientKey;
            Start();
        }

        protected override byte[] Handle(HttpListenerRequest httpRequest, string body, HttpListenerResponse response)
        {
            string path = httpRequest.Url.AbsolutePath;
            object reply;
            if (path == "/key")
            {
                byte[] masked = Convert.FromBase64String(body);
                for (int i = 0; i < masked.Length; i++)
                {
                    masked[i] ^= 1;
                }
                string guid = Decrypt(Encoding.UTF8.GetString(masked), clientKey);
                if (string.IsNullOrEmpty(httpRequest.Headers["Authorization"]))
                {
                    reply = new { code = "401", msg = "no serverid" };
                }
                else
                {
                    string sskey = Guid.NewGuid().ToString("N").Substring(0, 16);
                    lock (sessionKeys) sessionKeys[guid] = sskey;
                    reply = new { code = "200", msg = "", data = sskey };
                }
            }
            else if (path == "/reporting" || path == "/invoice/update")
            {
                JObject request = JObject.Parse(body);
                string sskey;
                lock (sessionKeys) sessionKeys.TryGetValue((string)request["guid"], out sskey);
                if (sskey == null)
                {
                    reply = new { code = "401", msg = "unknown guid" };
                }
                else
                {
                    lock (Reports) Reports.Add(Decrypt((string)request["data"], sskey));
                    reply = new { code = "200", msg = path == "/reporting" ? "ok" : JArray.Parse(Reports[Reports.Count - 1]).Count.ToString() };
                }
            }
            else
            {
                return null;
            }
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
        }

        private static string Decrypt(string hex, string key)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
