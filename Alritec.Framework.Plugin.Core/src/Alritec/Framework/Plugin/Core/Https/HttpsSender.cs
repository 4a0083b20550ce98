using System;
using System.IO;
using System.Net;
using System.Text;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.Plugin.Core.Https
{
    /// <summary>
    /// The program's link to the tax server: a request is an XML text POSTed to a service name
    /// under the server address of the setting TaxServerUrl, and the reply is the XML text of the
    /// answer. 0 means the exchange worked; otherwise the out text is the server's refusal or the error.
    /// </summary>
    public static class HttpsSender
    {
        public const string ServerUrlKey = "TaxServerUrl";

        /// <summary>The server address from the settings, ending with '/'.</summary>
        public static string ServerUrl
        {
            get
            {
                string url = PropertyUtil.GetValue(ServerUrlKey, "http://127.0.0.1:8088/");
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        /// <summary>
        /// The address a service name or a full URL is sent to: always on the configured server,
        /// a full URL keeping only its path and query.
        /// </summary>
        public static string Resolve(string service)
        {
            Uri uri;
            if (Uri.TryCreate(service, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                service = uri.PathAndQuery.TrimStart('/');
            }
            return ServerUrl + service.TrimStart('/');
        }

        public static int SendMsg(string service, string xml, out string reply)
        {
            reply = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Resolve(service));
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Timeout = 30000;
                byte[] body = Encoding.UTF8.GetBytes(xml ?? string.Empty);
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    reply = reader.ReadToEnd();
                }
                return 0;
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // A refusal: the server's answer text says why.
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    reply = reader.ReadToEnd();
                }
                ex.Response.Close();
                return (int)((HttpWebResponse)ex.Response).StatusCode;
            }
            catch (Exception ex)
            {
                reply = ex.Message;
                return -1;
            }
        }

        /// <summary>Checks that the server answers at all (a GET of the given address).</summary>
        public static int TestConnect(string url, out string message)
        {
            message = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Resolve(url));
                request.Method = "GET";
                request.Timeout = 10000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    message = response.StatusCode.ToString();
                }
                return 0;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return -1;
            }
        }
    }
}
