// Stand-in for the tax server (and its system-option, tax-code and invoice-upload services) that
// the program reaches through Alritec.Framework.Plugin.Core.Https.HttpsSender. It listens on
// 127.0.0.1 only and answers each request from what the request holds and from its data file
// (see TaxServerData.xml beside this file):
//   GET  any path           -> 200 "OK" (the program's connection test)
//   POST SystemOption       -> the options document kept under <SystemOption>; an empty <ggbbh/>
//                              in it is filled with the tax-code package (Base64 of GZip)
//   POST SPFLService        -> <Submission> with the tax-code package in the element named by
//                              <TaxCodeTable dataTag="..">
//   POST EncryptAndDecrypt,
//        InvoiceUpLoad      -> <Response><returncode/><requestCode/><returnmsg/></Response>
//   POST any other service  -> <siteTransactionMsg> with platformOrderNo, platformUniqueMsgId,
//                              platformOrderInfo/Detail (the accept number), the taxpayer and one
//                              platformFpXXlist per invoice of the request (fpdm, fphm, fplx)
// The options and the tax-code package are the same for every caller. An upload is accepted ("0000") when some element or attribute of the document holds the tax
// number of a taxpayer registered in <Taxpayers>, and refused ("9001") otherwise. A request that is not XML
// gets HTTP 400 with the reason as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs.TaxServer
{
    public sealed class TaxServer : LocalHttpServer
    {
        private readonly XmlDocument data = new XmlDocument();
        private int acceptCount;

        /// <summary>Every request received, as (service, body), in order.</summary>
        public readonly List<KeyValuePair<string, string>> Received = new List<KeyValuePair<string, string>>();

        public TaxServer(string dataFile) : this(dataFile, 0)
        {
        }

        /// <param name="port">0 picks a free port.</param>
        public TaxServer(string dataFile, int port) : base(port)
        {
            data.Load(dataFile);
        }

        protected override byte[] Handle(HttpListenerRequest httpRequest, string body, HttpListenerResponse response)
        {
            string service = httpRequest.Url.AbsolutePath.Trim('/');
            if (httpRequest.HttpMethod != "POST")
            {
                return Reply(response, 200, "OK");
            }
            lock (Received)
            {
                Received.Add(new KeyValuePair<string, string>(service, body));
            }
            switch (service)
            {
                case "SystemOption":
                    return Reply(response, 200, SystemOptions());
                case "SPFLService":
                    XmlElement table = (XmlElement)data.SelectSingleNode("/TaxServer/TaxCodeTable");
                    return Reply(response, 200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Submission><" + table.GetAttribute("dataTag") + ">"
                        + TaxCodePackage() + "</" + table.GetAttribute("dataTag") + "></Submission>");
            }
            XmlDocument request = new XmlDocument();
            try
            {
                request.LoadXml(body);
            }
            catch (XmlException ex)
            {
                return Reply(response, 400, "#request$" + ex.Message);
            }
            string taxpayer = RegisteredTaxpayer(request);
            string number = taxpayer == null ? string.Empty : DateTime.Now.ToString("yyyyMMdd") + Interlocked.Increment(ref acceptCount).ToString("D6");
            string code = taxpayer == null ? "9001" : "0000";
            string message = taxpayer == null ? "taxpayer not registered" : "accepted";
            if (service == "EncryptAndDecrypt" || service == "InvoiceUpLoad")
            {
                return Reply(response, 200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Response><returncode>" + code + "</returncode><requestCode>"
                    + Guid.NewGuid().ToString("N") + "</requestCode><returnmsg>" + message + "</returnmsg><dsptxml/><repeatinvoices/></Response>");
            }
            // The accepted invoices are those of the request: each element with fpdm and fphm
            // children (and fplx, when the request gives the kind).
            StringBuilder invoices = new StringBuilder();
            if (taxpayer != null)
            {
                foreach (XmlNode node in request.SelectNodes("//*[fpdm and fphm]"))
                {
                    XmlNode kind = node.SelectSingleNode("fplx");
                    invoices.Append("<platformFpXXlist><platformFpDM>" + node.SelectSingleNode("fpdm").InnerText + "</platformFpDM>"
                        + (kind == null ? string.Empty : "<platformFplx>" + kind.InnerText + "</platformFplx>")
                        + "<platformFphm>" + node.SelectSingleNode("fphm").InnerText + "</platformFphm></platformFpXXlist>");
                }
            }
            return Reply(response, 200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><siteTransactionMsg><platformOrderNo>" + code
                + "</platformOrderNo><platformUniqueMsgId>" + Guid.NewGuid().ToString("N") + "</platformUniqueMsgId><platformOrderInfo><Detail>"
                + number + "</Detail></platformOrderInfo><bankRefundTransferErrorDesc>" + (taxpayer == null ? message : string.Empty)
                + "</bankRefundTransferErrorDesc><platformReqFpNSRSBH>" + taxpayer + "</platformReqFpNSRSBH>" + invoices + "</siteTransactionMsg>");
        }

        /// <summary>The registered tax number that some element of the request holds, or null.</summary>
        private string RegisteredTaxpayer(XmlDocument request)
        {
            HashSet<string> texts = new HashSet<string>();
            foreach (XmlNode node in request.SelectNodes("//*[not(*)] | //@*"))
            {
                texts.Add(node.InnerText.Trim());
            }
            foreach (XmlNode node in data.SelectNodes("/TaxServer/Taxpayers/Taxpayer"))
            {
                if (node.InnerText.Trim() != string.Empty && texts.Contains(node.InnerText.Trim()))
                {
                    return node.InnerText.Trim();
                }
            }
            return null;
        }

        private string SystemOptions()
        {
            XmlDocument options = new XmlDocument();
            options.LoadXml(data.SelectSingleNode("/TaxServer/SystemOption").InnerXml);
            foreach (XmlNode node in options.GetElementsByTagName("ggbbh"))
            {
                if (node.InnerText == string.Empty)
                {
                    node.InnerText = TaxCodePackage();
                }
            }
            return options.OuterXml;
        }

        /// <summary>The tax-code table of the data file, GZip-packed and Base64-encoded.</summary>
        private string TaxCodePackage()
        {
            byte[] text = Encoding.UTF8.GetBytes(data.SelectSingleNode("/TaxServer/TaxCodeTable").InnerXml);
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(text, 0, text.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        private static byte[] Reply(HttpListenerResponse response, int status, string text)
        {
            response.StatusCode = status;
            response.ContentType = "text/xml; charset=utf-8";
            return Encoding.UTF8.GetBytes(text);
        }
    }
}
