using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>
    /// The update/evaluation server's address (setting AutoUpdateUrl) and the local record of
    /// service evaluations (setting ServiceRecordFile, default ServiceRecord.xml beside the
    /// program: &lt;Services&gt;&lt;Service id period invoice taxpayName type shown_time isShown msg_id
    /// create_time state message/&gt;&lt;/Services&gt;).
    /// </summary>
    public static class UpdateServerUtil
    {
        private static readonly object sync = new object();

        public static string autoUpdateUrl
        {
            get { return PropertyUtil.GetValue("AutoUpdateUrl", "http://127.0.0.1:8080/"); }
        }

        /// <summary>The request body for the update server: the UTF-8 text in Base64 (no key ships for more).</summary>
        public static byte[] getEncrptByteData(string text)
        {
            return Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>The address of the first working network card ("00-11-22-33-44-55"), or empty.</summary>
        public static string GetMacAddress()
        {
            foreach (NetworkInterface card in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (card.NetworkInterfaceType != NetworkInterfaceType.Loopback && card.OperationalStatus == OperationalStatus.Up)
                {
                    byte[] address = card.GetPhysicalAddress().GetAddressBytes();
                    if (address.Length > 0)
                    {
                        return BitConverter.ToString(address);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>1 when a service is recorded for the period or a later one, else 0.</summary>
        public static int getServiceByMaxTime(int period)
        {
            int latest = Records().Select(r => ToolUtil.ObjectToInt(r.GetAttribute("period"))).DefaultIfEmpty(0).Max();
            return latest >= period ? 1 : 0;
        }

        /// <summary>The number of services recorded for the period.</summary>
        public static int getServicesCount(string period)
        {
            return Records().Count(r => r.GetAttribute("period") == period);
        }

        /// <summary>The first service recorded for the period, or null.</summary>
        public static Dictionary<string, string> getService(string period)
        {
            XmlElement record = Records().FirstOrDefault(r => r.GetAttribute("period") == period);
            return record == null ? null : ToDictionary(record);
        }

        /// <summary>The services in the given state (0 = not yet reported; a record without one is 0).</summary>
        public static List<Dictionary<string, string>> getServiceList(int state)
        {
            return Records().Where(r => ToolUtil.ObjectToInt(r.GetAttribute("state")) == state).Select(ToDictionary).ToList();
        }

        /// <summary>Sets the state and the server's message of a service.</summary>
        public static void updateService(string id, int state, string message)
        {
            lock (sync)
            {
                XmlDocument document = Load();
                foreach (XmlElement record in document.DocumentElement.ChildNodes.OfType<XmlElement>())
                {
                    if (record.GetAttribute("id") == id)
                    {
                        record.SetAttribute("state", state.ToString());
                        record.SetAttribute("message", message);
                    }
                }
                document.Save(FilePath);
            }
        }

        private static string FilePath
        {
            get { return PropertyUtil.GetValue("ServiceRecordFile", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceRecord.xml")); }
        }

        private static XmlDocument Load()
        {
            XmlDocument document = new XmlDocument();
            if (File.Exists(FilePath))
            {
                document.Load(FilePath);
            }
            else
            {
                document.AppendChild(document.CreateElement("Services"));
            }
            return document;
        }

        private static List<XmlElement> Records()
        {
            lock (sync)
            {
                return Load().DocumentElement.ChildNodes.OfType<XmlElement>().ToList();
            }
        }

        private static Dictionary<string, string> ToDictionary(XmlElement record)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (XmlAttribute attribute in record.Attributes)
            {
                values[attribute.Name] = attribute.Value;
            }
            return values;
        }
    }
}
