// Base of the local stand-in servers of the print client (update server, cloud report server):
// an HttpListener on 127.0.0.1 that answers each request from Handle.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs.Printing
{
    public abstract class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>http://127.0.0.1:port, no trailing slash.</summary>
        public string Url { get; private set; }

        protected LocalHttpServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Answers one request: its path and body give the reply body.</summary>
        protected abstract byte[] Handle(string path, string body, NameValueHeaders headers);

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                byte[] reply;
                try
                {
                    reply = Handle(context.Request.Url.AbsolutePath, body, new NameValueHeaders(context.Request.Headers));
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    reply = Encoding.UTF8.GetBytes(ex.Message);
                }
                if (reply == null)
                {
                    context.Response.StatusCode = 404;
                    reply = new byte[0];
                }
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class NameValueHeaders
    {
        private readonly System.Collections.Specialized.NameValueCollection headers;

        public NameValueHeaders(System.Collections.Specialized.NameValueCollection headers)
        {
            this.headers = headers;
        }

        public string this[string name]
        {
            get { return headers[name]; }
        }
    }
}
