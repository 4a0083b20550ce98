// Base of the local stand-in servers (the tax server, the print client's update and cloud report
// servers): an HttpListener on 127.0.0.1 that answers each request from Handle.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public abstract class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>http://127.0.0.1:port, no trailing slash.</summary>
        public string Url { get; private set; }

        /// <param name="port">0 picks a free port.</param>
        protected LocalHttpServer(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = GetType().Name }.Start();
        }

        /// <summary>
        /// Answers one request from its path, method, headers and body: the reply body, its status
        /// set on response (200 unless set); null answers 404.
        /// </summary>
        protected abstract byte[] Handle(HttpListenerRequest request, string body, HttpListenerResponse response);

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
                    reply = Handle(context.Request, body, context.Response);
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
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
