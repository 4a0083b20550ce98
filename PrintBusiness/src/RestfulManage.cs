/*
 * Sends HTTP requests to configured endpoints and hands back the response body as a string.
 * Failures come back as a string too (an exception message, an empty string or a failure text)
 * instead of being thrown. Post and PostA share one pattern: an optional proxy read from app
 * settings, a UTF-8 JSON body, a response read with the header's encoding or UTF-8, and an Abort
 * in finally. PushPost chooses a URL prefix and then calls PostA. PostKey, ReportId and
 * ReportResult encrypt their payload with EncryptClassKey.AesEncrypt before posting, then read
 * "code", "msg" or "data" from the JSON reply. The remaining classes are plain property bags for
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Windows.Forms;
namespace PrintBusiness
{
    /// <summary>
    /// Stateless helper apart from the static log field; every method is static and sets
    /// process-wide ServicePointManager values, so one call's settings also affect later calls.
    /// </summary>
    public class RestfulManage
    {
        //平台对接
        public static string Post(string postURL, string jsonParam)
        {
            // DefaultConnectionLimit is process-wide and applies to ServicePoints created
            // afterwards. It allows up to 50 concurrent connections per host.
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
            string resp = string.Empty;
            string url = postURL;
            HttpWebRequest request = null;
            try
            {
                // += adds one more copy of the handler on every call. Each copy accepts a server
                // certificate only when SslPolicyErrors is None, so the outcome stays the same.
                ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";
                // 30000 ms = 30 s. This bounds stream reads and writes only; the connect/response
                // Timeout keeps its default.
                request.ReadWriteTimeout = 30000;
                // The proxy is used only when the setting is exactly "1". Any other value,
                // including a missing one, sends the request directly.
                if (Config.GetAppSettingValue("Proxy") == "1")
                {
                    string porxyip = Config.GetAppSettingValue("Proxyip");
                    int port = 0;
                    // If "Proxyport" does not parse, TryParse leaves port at 0 and the proxy is
                    // still built, for example as "host:0".
                    if (!int.TryParse(Config.GetAppSettingValue("Proxyport"), out port))
                    {
                        LogHelper.LogManage.Error("代理端口号错误" + port);
                    }
                    // The proxy address is a plain "host:port" string joined from the two
                    // settings.
                    WebProxy proxy = new WebProxy(porxyip + ":" + port);
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                    // Proxy credentials stay the logged-on user's defaults unless "Proxyaccount"
                    // is "1" and both user and password are non-empty. In that case an explicit
                    // NetworkCredential with an empty domain replaces them.
                    if (Config.GetAppSettingValue("Proxyaccount") == "1")
                    {
                        string user = Config.GetAppSettingValue("Proxyuser");
                        string password = Config.GetAppSettingValue("Proxypassword");
                        if (!string.IsNullOrEmpty(user) && user.Length > 0 &&
                            !string.IsNullOrEmpty(password) && password.Length > 0)
                        {
                            proxy.Credentials = new NetworkCredential(user, password, "");
                        }
                    }
                    request.Proxy = proxy;
                    // These credentials are for the target server and are separate from the proxy
                    // credentials set above.
                    request.Credentials = CredentialCache.DefaultCredentials;
                    request.UseDefaultCredentials = true;
                }
                string paraUrlCoded = jsonParam;
                // UTF-8 bytes, matching the charset declared in ContentType.
                byte[] payload = System.Text.Encoding.UTF8.GetBytes(paraUrlCoded);
                Stream writer = request.GetRequestStream();
                writer.Write(payload, 0, payload.Length);
                // The request stream must be closed before GetResponse, or the body is not
                // complete when the response is requested.
                writer.Close();
                // GetResponse throws WebException for non-success status codes. The catch then
                // returns the exception message, not the server's error body.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // 获取响应内容
                    string encoding = response.ContentEncoding;
                    // The Content-Encoding header value is used as a charset name, with UTF-8 when
                    // it is absent. A value that is not a charset name makes GetEncoding throw,
                    // which lands in the catch.
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8";
                    }
                    StreamReader reader = null;
                    reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));

                    resp = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogManage.Error("api请求失败" + postURL + jsonParam, ex);
                // The caller gets the exception text in place of a body, so it has to tell error
                // text and server replies apart by their content.
                resp = ex.Message;
            }
            finally
            {
                // Runs after success as well and releases the connection whatever the outcome.
                if (request != null)
                    request.Abort();
            }
            return resp;
        }
        //打印上传
        public static string PushPost(string postURL, string jsonParam)
        {
            string resp = string.Empty;
            try
            {
                string versiom = "http://";
                string win = "5_2";
                OperatingSystem os = Environment.OSVersion;
                // Inspects the Windows version: 5.1 sets win to "5_2" and 6.1 sets it to "6_0";
                // any other version keeps "5_2".
                switch (os.Platform)
                {

                    case PlatformID.Win32NT:
                        switch (os.Version.Major)
                        {

                            case 5:
                                switch (os.Version.Minor)
                                {
                                    case 1:
                                        win = "5_2";
                                        versiom = "http://";
                                        break;
                                }
                                break;
                            case 6:
                                switch (os.Version.Minor)
                                {
                                    case 1:
                                        win = "6_0";
                                        break;
                                }
                                break;
                        }
                        break;
                }
                string url = versiom + postURL;
                if (Config.Print.Length > 7)
                {
                    // The outer Length > 7 check guarantees at least 8 characters, so Substring(0,
                    // 8) cannot throw here.
                    if (Config.Print.Substring(0, 7) == "http://" || Config.Print.Substring(0, 8) == "https://")
                    {
                        url = postURL;
                    }
                }
                // PostA catches its own errors. This catch therefore covers only URL selection,
                // such as a null Config.Print.
                resp = PostA(url, jsonParam);
            }
            catch (Exception ex)
            {
                log.Error("api请求失败" + postURL + jsonParam, ex);
                resp = ex.Message;
            }
            return resp;
        }
        /// <summary>
        /// Same steps as Post, except that it logs through the "OtherInfo" logger and declares the
        /// charset in lowercase.
        /// </summary>
        public static string PostA(string postURL, string jsonParam)
        {
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
            string resp = string.Empty;
            string url = postURL;
            HttpWebRequest request = null;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.ReadWriteTimeout = 30000;
                if (Config.GetAppSettingValue("Proxy") == "1")
                {
                    string porxyip = Config.GetAppSettingValue("Proxyip");
                    int port = 0;
                    if (!int.TryParse(Config.GetAppSettingValue("Proxyport"), out port))
                    {
                        LogHelper.LogManage.Error("代理端口号错误" + port);
                    }
                    WebProxy proxy = new WebProxy(porxyip + ":" + port);
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                    if (Config.GetAppSettingValue("Proxyaccount") == "1")
                    {
                        string user = Config.GetAppSettingValue("Proxyuser");
                        string password = Config.GetAppSettingValue("Proxypassword");
                        if (!string.IsNullOrEmpty(user) && user.Length > 0 &&
                            !string.IsNullOrEmpty(password) && password.Length > 0)
                        {
                            proxy.Credentials = new NetworkCredential(user, password, "");
                        }
                    }
                    request.Proxy = proxy;
                    request.Credentials = CredentialCache.DefaultCredentials;
                    request.UseDefaultCredentials = true;
                }
                string paraUrlCoded = jsonParam;
                byte[] payload = System.Text.Encoding.UTF8.GetBytes(paraUrlCoded);
                Stream writer = request.GetRequestStream();
                writer.Write(payload, 0, payload.Length);
                writer.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // 获取响应内容
                    string encoding = response.ContentEncoding;
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8";
                    }
                    StreamReader reader = null;
                    reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));

                    resp = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("api请求失败" + postURL + jsonParam, ex);
                resp = ex.Message;
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }
            return resp;
        }
        /// <summary>
        /// Plain GET with no proxy and the default timeouts. Any failure returns an empty string,
        /// so a failed call and an empty body look the same to the caller.
        /// </summary>
        public static string Get(string url)
        {
            string result = string.Empty;
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "GET";
                req.ContentType = "application/json;charset=UTF-8";
                using (HttpWebResponse resp = req.GetResponse() as HttpWebResponse)
                {
                    // With no encoding given, StreamReader reads UTF-8 and detects a byte-order
                    // mark.
                    StreamReader reader = new StreamReader(resp.GetResponseStream());
                    result = reader.ReadToEnd();
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// Certificate check used by every POST method. It passes only when the TLS handshake
        /// reported no policy errors.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Logger named "OtherInfo". PushPost, PostA, PostKey, ReportId and ReportResult use it;
        /// Post logs through LogHelper.LogManage.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger("OtherInfo");
        /// <summary>
        /// 发送请求到服务器获取sskey
        /// </summary>
        /// <returns>成功返回sskey 失败返回String.Empty</returns>
        public static string PostKey(string guid, string key, string serverid)
        {
            // Posts to Config.SecretKey with serverid as the Authorization header. The body is
            // guid encrypted with key. The reply's "data" field is returned as the key, and every
            // failure path returns an empty string.
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
            string guids = guid;
            string resp = string.Empty;
            string url = Config.SecretKey;
            HttpWebRequest request = null;
            try
            {

                // Process-wide setting that allows TLS 1.0, 1.1 and 1.2. It remains in effect for
                // later calls from the other methods, including ReportId, which does not set it.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CheckValidationResult);

                request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                // serverid is sent exactly as given, with no scheme word added.
                request.Headers.Add("Authorization", serverid);
                request.ReadWriteTimeout = 30000;

                string p = guid;
                string aes = EncryptClassKey.AesEncrypt(p, key);
                // The body is the string Newstr returns, sent as is and not wrapped in a JSON
                // object.
                aes = EncryptClassKey.Newstr(aes);
                string paraUrlCoded = aes;
                byte[] payload = System.Text.Encoding.UTF8.GetBytes(paraUrlCoded);
                Stream writer = request.GetRequestStream();
                writer.Write(payload, 0, payload.Length);
                writer.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // 获取响应内容
                    string encoding = response.ContentEncoding;
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8";
                    }
                    StreamReader reader = null;
                    reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));

                    resp = reader.ReadToEnd();
                    if (resp != null)
                    {
                        // JObject.Parse throws on a reply that is not a JSON object, and the catch
                        // then returns an empty string.
                        JObject jobj = JObject.Parse(resp);

                        JObject jsonObj = (JObject)JsonConvert.DeserializeObject(resp);
                        // A reply without "data" makes the indexer return null, so ToString throws
                        // and the result is an empty string.
                        resp = jsonObj["data"].ToString();
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                resp = string.Empty;
                log.Error("秘钥错误" + ex.ToString());
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }
            return resp;

        }


        public static string ReportId(string sskey, string guid, Rdata rdata)
        {
            // Reports one record. The serialized rdata is encrypted with sskey and wrapped as
            // {guid, data}. An empty return means code 200 (success); any other result starts with
            // "上报失败:".
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
            string resp = string.Empty;
            string version = "https://";
            string url = Config.report + "/reporting";
            if (!Config.report.StartsWith("http"))
            {
                url = version + url;
            }
            HttpWebRequest request = null;

            try
            {
                // Unlike PostKey and ReportResult, this does not set SecurityProtocol; it uses
                // whatever value is in effect for the process.
                ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;

                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.ReadWriteTimeout = 30000;
                string g = guid;
                // Only the rdata JSON is encrypted; guid travels in clear text beside it in the
                // outer object.
                string rdatas = JsonConvert.SerializeObject(rdata);
                string da = EncryptClassKey.AesEncrypt(rdatas, sskey);
                ReportClasscs gc = new ReportClasscs();
                gc.guid = guid;
                gc.data = da;
                string rdatass = JsonConvert.SerializeObject(gc);
                byte[] payload = System.Text.Encoding.UTF8.GetBytes(rdatass);
                Stream writer = request.GetRequestStream();
                writer.Write(payload, 0, payload.Length);
                writer.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // 获取响应内容
                    string encoding = response.ContentEncoding;
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8";
                    }
                    StreamReader reader = null;
                    reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));

                    resp = reader.ReadToEnd();
                    if (resp != null)
                    {
                        JObject jobj = JObject.Parse(resp);

                        JObject jsonObj = (JObject)JsonConvert.DeserializeObject(resp);
                        // code is compared as the string "200", so a numeric 200 in the reply also
                        // matches after ToString.
                        string code = jsonObj["code"].ToString();//=200成功，else,失败
                        string messages = jsonObj["msg"].ToString();
                        if (code == "200")
                        {
                            // Empty string signals success to the caller, the opposite of PostKey,
                            // where empty means failure.
                            resp = "";
                            log.Info("die" + rdata.imid);
                        }
                        else
                        {
                            resp = "上报失败:" + messages;
                            log.Error("提交失败:" + code + ":" + messages);
                        }

                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                resp = "上报失败:" + ex.Message;
                log.Error("秘钥错误" + ex.ToString());
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }
            return resp;

        }


        public static string ReportResult(string sskey, string guid, List<Rsdata> rdata)
        {
            // Sends status updates for a list of invoices. The result is the server "msg" on code
            // 200, the raw reply body on any other code (resp is left unchanged), and an empty
            // string on an exception.
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
            string resp = string.Empty;
            string version = "https://";
            // Same prefix rule as ReportId, for the "/invoice/update" path.
            string url = Config.report + "/invoice/update";
            if (!Config.report.StartsWith("http"))
            {
                url = version + url;
            }
            HttpWebRequest request = null;
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.ReadWriteTimeout = 30000;
                string g = guid;
                // The whole list is serialized as one JSON array and encrypted once with sskey.
                string rdatas = JsonConvert.SerializeObject(rdata);
                string da = EncryptClassKey.AesEncrypt(rdatas, sskey);
                ReportClasscs gc = new ReportClasscs();
                gc.guid = guid;
                gc.data = rdatas;
                // The body is built by string concatenation, so guid and da go in without JSON
                // escaping and must not contain quotes or backslashes. hasRa is always the string
                // "1".
                string paraUrlCoded = "{\"guid\":\"" + guid + "\",\"data\":\"" + da + "\",\"hasRa\":\"1\"}";
                byte[] payload = System.Text.Encoding.UTF8.GetBytes(paraUrlCoded);
                Stream writer = request.GetRequestStream();
                writer.Write(payload, 0, payload.Length);
                writer.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // 获取响应内容
                    string encoding = response.ContentEncoding;
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8";
                    }
                    StreamReader reader = null;
                    reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));

                    resp = reader.ReadToEnd();
                    if (resp != null)
                    {
                        JObject jobj = JObject.Parse(resp);
                        JObject jsonObj = (JObject)JsonConvert.DeserializeObject(resp);
                        string code = jsonObj["code"].ToString();//=200成功，else,失败
                        string messages = jsonObj["msg"].ToString();
                        if (code == "200")
                        {
                            resp = jsonObj["msg"].ToString();
                            // Logs a count for batches; for a single item it logs
                            // rdata[0].invoiceId. An empty list makes rdata[0] throw after the
                            // request has already been sent, so the method returns an empty
                            // string.
                            if (rdata.Count > 1)
                            {
                                log.Info("同步" + rdata.Count + "张");
                            }
                            else
                            {
                                log.Info("同步" + rdata[0].invoiceId);
                            }
                        }
                        else
                        {
                            // On a non-200 code, resp still holds the full reply JSON and is
                            // returned as such.
                            if (rdata.Count > 1)
                            {
                                log.Error("状态回传" + rdata.Count + "张");
                            }
                            else
                            {
                                log.Error("状态回传" + rdata[0].invoiceId);
                            }
                        }
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                resp = string.Empty;
                log.Error("状态回传" + ex.ToString());
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }
            return resp;
        }


    }

    /// <summary>
    /// Six string properties. Json.NET binds each one to the JSON member of the same name.
    /// </summary>
    public class ReviceClass
    {
        private string data2;
        private string msg2;
        private string name2;
        private string status2;
        private string taxNum2;
        private string type2;

        public string data
        {
            get { return data2; }
            set { data2 = value; }
        }

        public string msg
        {
            get { return msg2; }
            set { msg2 = value; }
        }

        public string name
        {
            get { return name2; }
            set { name2 = value; }
        }

        public string status
        {
            get { return status2; }
            set { status2 = value; }
        }

        public string taxNum
        {
            get { return taxNum2; }
            set { taxNum2 = value; }
        }

        public string type
        {
            get { return type2; }
            set { type2 = value; }
        }
    }

    /// <summary>
    /// The invoice property is named InvoiceData, so Json.NET fills it from a member called
    /// InvoiceData, not from "data".
    /// </summary>
    public class WebInvoiceInfo
    {
        private InvoiceData data2;
        private string msg2;
        private string status2;

        public InvoiceData InvoiceData
        {
            get { return data2; }
            set { data2 = value; }
        }

        public string msg
        {
            get { return msg2; }
            set { msg2 = value; }
        }

        public string status
        {
            get { return status2; }
            set { status2 = value; }
        }
    }

    /// <summary>
    /// Reply shape holding msg, status and an array of InvoiceData under "data", with one element
    /// per invoice.
    /// </summary>
    public class WebFpxx_PLDY
    {
        private string msg2;
        private string status2;
        private InvoiceData[] data2;


        public string msg
        {
            get
            {
                return this.msg2;
            }
            set
            {
                this.msg2 = value;
            }
        }

        public string status
        {
            get
            {
                return this.status2;
            }
            set
            {
                this.status2 = value;
            }
        }

        public InvoiceData[] data
        {
            get
            {
                return this.data2;
            }
            set
            {
                this.data2 = value;
            }
        }
    }

    /// <summary>
    /// Carries batchFlag, type and an InvoiceData array under "content"; every value is held as a
    /// string except the array.
    /// </summary>
    public class CloudFpxx
    {
        private string batchFlag2;
        private string type2;

        private InvoiceData[] content2;

        public string batchFlag
        {
            get { return batchFlag2; }
            set { batchFlag2 = value; }
        }

        public string type
        {
            get { return type2; }
            set { type2 = value; }
        }

        public InvoiceData[] content
        {
            get { return content2; }
            set { content2 = value; }
        }
    }
}
