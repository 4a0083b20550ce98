// Stands in for the print client's update servers: the version check of NPrint
// (POST /update/NPrint/VersionInfo.do, {"appCode","version"}) and of Print
// (POST /api/ServicePack/GetService, version=..&name=..), and the package download (GET /package).
// A client whose version differs from Version is told to update (Mandatory 1), else -1.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Stubs.Printing
{
    public class UpdateServer : LocalHttpServer
    {
        public string Version;
        public byte[] Package;
        /// <summary>The MD5 the server announces; that of Package unless set otherwise.</summary>
        public string Md5sum;

        public UpdateServer(int port, string version, byte[] package) : base(port)
        {
            Version = version;
            Package = package;
            using (MD5 md5 = MD5.Create())
            {
                Md5sum = System.BitConverter.ToString(md5.ComputeHash(package)).Replace("-", "").ToLower();
            }
            Start();
        }

        protected override byte[] Handle(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            if (path == "/package")
            {
                return Package;
            }
            if (path != "/update/NPrint/VersionInfo.do" && path != "/api/ServicePack/GetService")
            {
                return null;
            }
            string clientVersion = Regex.Match(body, "version\\W*([0-9.]+)").Groups[1].Value;
            object reply = new
            {
                result = true,
                Mandatory = clientVersion == Version ? -1 : 1,
                Version,
                FileUrl = Url + "/package",
                Md5sum,
            };
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
        }
    }
}
