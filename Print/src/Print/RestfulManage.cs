/*
 * Sends JSON over HTTP and returns the response body as a string, with an empty string standing
 * for any failure. Post sends the UTF-8 bytes of the JSON text as the request body, reads the
 * reply, logs exceptions through LogHelper and aborts the request in its finally block. Get
 * requests a prebuilt URL and discards errors without logging. Both methods are static, but Post
 * changes process-wide ServicePointManager settings on each call.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using W;

namespace Print
{
    /// <summary>
    /// RESTful的帮助类
    /// </summary>
    public class RestfulManage
    {

        /// <summary>
        /// POST数据
        /// </summary>
        /// <param name="postURL">post的url地址</param>
        /// <param name="jsonParam">post的json参数</param>
        /// <returns></returns>
        public static string Post(string postURL, string jsonParam)
        {
            //重要,防止HttpWebRequest连接超时,将默认2改成50
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
            // Starts empty so that the catch path returns an empty string, which callers cannot
            // tell apart from a reply with an empty body.
            string resultStr = string.Empty;
            string url = postURL;
            // Declared outside the try so the finally block can reach it; it stays null if
            // WebRequest.Create fails, and the null check then skips Abort.
            HttpWebRequest request = null;
            try
            {
                // Registers the callback on the global ServicePointManager, so it also applies to
                // other HttpWebRequest calls in the process, not only this one.
                ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json";
                // 30000 ms, so a stalled read or write on the body streams fails after 30 seconds
                // and ends in the catch block.
                request.ReadWriteTimeout = 30000;
                string paraUrlCoded = jsonParam;
                byte[] payload = System.Text.Encoding.UTF8.GetBytes(paraUrlCoded);
                // The body has to be written and its stream closed before GetResponse is called,
                // or the request is never completed.
                Stream requstStream = request.GetRequestStream();
                requstStream.Write(payload, 0, payload.Length);
                requstStream.Close();
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    string encoding = response.ContentEncoding;
                    // When the server sends no Content-Encoding header, decoding falls back to
                    // UTF-8.
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8";
                    }
                    StreamReader reader = null;
                    reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));
                    resultStr = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogManage.Error("RestFul:Post->Exception:  "+ex.ToString());
                resultStr = string.Empty;
            }
            finally
            {
                if (request != null)
                {
                    // Runs on both success and failure; by then the body is already in resultStr,
                    // so aborting only releases the connection.
                    request.Abort();
                }
            }
            return resultStr;
        }

        /// <summary>
        /// Get,基于拼接的URL字符串
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string Get(string url)
        {
            string resultStr = string.Empty;
            try
            {

                HttpWebRequest request;
                request =WebRequest.Create(url) as HttpWebRequest;
                request.Method = "Get";
                request.ContentType = "application/json";
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    // Uses the StreamReader default decoding, while Post picks an encoding from
                    // the response header.
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    resultStr = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                // Any failure, including the WebException that GetResponse throws for an error
                // status, yields an empty string and is not logged.
                resultStr = string.Empty;
            }
            return resultStr;
        }

        /// <summary>
        /// 回调验证证书问题
        /// </summary>
        /// <param name="sender">流对象</param>
        /// <param name="certificate">证书</param>
        /// <param name="chain">X509Chain</param>
        /// <param name="sslPolicyErrors">SslPolicyErrors</param>
        /// <returns>bool</returns>
        private static bool ValidateServerCertificate(
                object sender,
                X509Certificate certificate,
                System.Security.Cryptography.X509Certificates.X509Chain chain,
                System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            //仅接受无错误的证书
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }


    }
}
