using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using log4net;
using Alritec.Framework.Plugin.Core.Plugin;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>
    /// Conversions, the program's text encoding (GBK, code page 936), the service XML and the
    /// running of functions by Id.
    /// </summary>
    public static class ToolUtil
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ToolUtil));
        private static readonly Encoding encoding = Encoding.GetEncoding(936);
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>Runs the function with the given Id from the loaded plug-ins.</summary>
        public static void RunFuction(string functionId)
        {
            Function function = PlugIn.FindFunction(functionId);
            if (function == null)
            {
                _logger.Warn("No function " + functionId);
                return;
            }
            function.Run(null);
        }

        /// <summary>An element of plug-in XML is a function when a factory builds items of its name.</summary>
        public static bool IsValidLabel(string name, string value, string tag, string schema)
        {
            return PlugIn.HasFactory(name);
        }

        public static byte[] GetBytes(string text)
        {
            return encoding.GetBytes(text ?? string.Empty);
        }

        public static int GetByteCount(string text)
        {
            return encoding.GetByteCount(text ?? string.Empty);
        }

        public static string GetString(byte[] data)
        {
            return encoding.GetString(data);
        }

        public static string GetString(byte[] data, int index, int count)
        {
            return encoding.GetString(data, index, count);
        }

        public static string ToBase64String(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        public static byte[] FromBase64String(string text)
        {
            return Convert.FromBase64String(text);
        }

        /// <summary>"0A1B" gives { 0x0A, 0x1B }.</summary>
        public static byte[] HexStringToByte(string hex)
        {
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return result;
        }

        public static double ObjectToDouble(object value)
        {
            double result;
            if (value == null || value is DBNull)
            {
                return 0d;
            }
            return double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0d;
        }

        public static int ObjectToInt(object value)
        {
            int result;
            if (value == null || value is DBNull)
            {
                return 0;
            }
            return int.TryParse(value.ToString(), out result) ? result : 0;
        }

        /// <summary>The value as a time; DateTime.MinValue when it is none.</summary>
        public static DateTime ObjectToDateTime(object value)
        {
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            DateTime result;
            string text = value == null || value is DBNull ? string.Empty : value.ToString();
            if (DateTime.TryParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }

        /// <summary>The time as "yyyy-MM-dd HH:mm:ss"; empty for no value.</summary>
        public static string FormatDateTime(object value)
        {
            if (value == null || value is DBNull || value.ToString().Length == 0)
            {
                return string.Empty;
            }
            return ObjectToDateTime(value).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>As FormatDateTime, but a text that is no time is given back as it is.</summary>
        public static string FormatDateTimeEx(object value)
        {
            string text = FormatDateTime(value);
            if (value != null && !(value is DateTime) && ObjectToDateTime(value) == DateTime.MinValue)
            {
                return value.ToString();
            }
            return text;
        }

        /// <summary>
        /// The error code of a tax-card reply (its head text, the code, the separator text and the
        /// length); -1 when the reply is not of that form.
        /// </summary>
        public static int GetReturnErrCode(string reply)
        {
            string head = AppResources.ResourceStrings.GetString(4840);
            string separator = AppResources.ResourceStrings.GetString(7652);
            if (reply == null || !reply.StartsWith(head, StringComparison.Ordinal))
            {
                return -1;
            }
            string code = reply.Substring(head.Length);
            int end = code.IndexOf(separator, StringComparison.Ordinal);
            if (end >= 0)
            {
                code = code.Substring(0, end);
            }
            int result;
            return int.TryParse(code, out result) ? result : -1;
        }

        /// <summary>The print templates of the setting JsPrintTemplate ("name=index;...").</summary>
        public static Dictionary<string, int> GetJsPrintTemplate()
        {
            Dictionary<string, int> templates = new Dictionary<string, int>();
            foreach (string entry in PropertyUtil.GetValue("JsPrintTemplate", "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('=');
                int index;
                if (parts.Length == 2 && int.TryParse(parts[1], out index))
                {
                    templates[parts[0]] = index;
                }
            }
            return templates;
        }

        /// <summary>The serial number of the main board, or empty where the system does not give it.</summary>
        public static string GetBaseBoardNumber()
        {
            try
            {
                return File.ReadAllText("/sys/class/dmi/id/board_serial").Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>The character at index, '0' where the text is shorter.</summary>
        public static char getCharInString(string text, int index)
        {
            return text != null && index < text.Length ? text[index] : '0';
        }

        /// <summary>The text with the character at index replaced ('0'-padded where it is shorter).</summary>
        public static string changeCharInString(string text, int index, char value)
        {
            StringBuilder builder = new StringBuilder((text ?? string.Empty).PadRight(index + 1, '0'));
            builder[index] = value;
            return builder.ToString();
        }

        /// <summary>The request for the services of a period.</summary>
        public static string getDIYServiceXml(string taxCode, string machineNumber, string period)
        {
            return BuildXml("Service", new string[] { "TaxCode", taxCode, "MachineNumber", machineNumber, "Period", period });
        }

        /// <summary>The report of one shown service evaluation.</summary>
        public static string getSEXml(string invoice, string taxpayName, int type, string shownTime, string isShown, string msgId, string createTime)
        {
            return BuildXml("ServiceEvaluation", new string[] { "invoice", invoice, "taxpayName", taxpayName, "type", type.ToString(),
                "shown_time", shownTime, "isShown", isShown, "msg_id", msgId, "create_time", createTime });
        }

        /// <summary>
        /// The code and message of a server reply (&lt;Result&gt;&lt;Code/&gt;&lt;Message/&gt;&lt;/Result&gt;);
        /// null when the reply is not of that form.
        /// </summary>
        public static string[] analasysInfoFromServer(string reply)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(reply);
                XmlNode code = document.SelectSingleNode("/Result/Code");
                XmlNode message = document.SelectSingleNode("/Result/Message");
                if (code == null)
                {
                    return null;
                }
                return new string[] { code.InnerText, message == null ? string.Empty : message.InnerText };
            }
            catch (XmlException)
            {
                return null;
            }
        }

        private static string BuildXml(string root, string[] namesAndValues)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement element = document.CreateElement(root);
            document.AppendChild(element);
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                XmlElement child = document.CreateElement(namesAndValues[i]);
                child.InnerText = namesAndValues[i + 1] ?? string.Empty;
                element.AppendChild(child);
            }
            return document.OuterXml;
        }
    }
}
