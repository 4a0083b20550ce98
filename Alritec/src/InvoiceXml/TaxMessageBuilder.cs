/*
 * Builds GBK-declared request XML for a tax message exchange and reads result codes back from
 * replies. BuildDocument returns a DATA/INPUT skeleton with a source id, a transaction type and an
 * empty inner DATA node. RoundDecimalString fixes numeric strings to a set number of decimals.
 * GetFirstElementText maps a reply's ERR_CODE to an alias through codeCalculator. Each method logs
 * exceptions and returns a fallback instead of throwing.
 */
using System;
using System.Xml;
using App.Logging;
using TaxDeviceConfig;

namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        /// <summary>
        /// 生成下载报文模板
        /// </summary>
        /// <param name="loopCount">报文类型（0:征税信息查询）</param>
        public XmlDocument BuildDocument(int loopCount)
        {
            // Created before the try so that a partly built document is still returned when a step
            // fails.
            XmlDocument doc = new XmlDocument();
            try
            {
                XmlDeclaration xmldesc = doc.CreateXmlDeclaration("1.0", "GBK", "");
                doc.AppendChild(xmldesc);

                XmlNode root = doc.CreateNode(XmlNodeType.Element, "DATA", "");
                doc.AppendChild(root);

                XmlNode child1 = doc.CreateNode(XmlNodeType.Element, "INPUT", "");
                root.AppendChild(child1);

                XmlNode child11 = doc.CreateNode(XmlNodeType.Element, "SRC_SYS_ID", "");
                child11.InnerText = "03001";
                child1.AppendChild(child11);

                XmlNode child12 = doc.CreateNode(XmlNodeType.Element, "TRAN_TYPE", "");
                // Zero selects the fixed transaction code; any other value uses the session token
                // only while RuntimeSettings is not initialized, else the element stays empty.
                if (loopCount == 0)
                {
                    child12.InnerText = "LGTVENFRTAX0015";
                }
                else
                {
                    if (!RuntimeSettings.IsInitialized)
                    {
                        child12.InnerText = RuntimeSettings.SessionToken;
                    }
                }
                child1.AppendChild(child12);

                // Left empty for the caller to fill with the message body.
                XmlNode child13 = doc.CreateNode(XmlNodeType.Element, "DATA", "");
                child1.AppendChild(child13);
            }
            catch (Exception er)
            {
                FileLogger.LogSafe("生成下载报文模板，出现错误： " + er.ToString());
            }
            return doc;
        }

        /// <summary>
        /// 格式化报文数字，保留几位小数
        /// </summary>
        private string RoundDecimalString(string strDigit, int v)
        {
            // Starting from the input means a parse failure returns the original text unchanged.
            string strDigitResult = strDigit;
            if (string.IsNullOrEmpty(strDigit))
            {
                return strDigit;
            }

            try
            {
                decimal decVal = decimal.Parse(strDigit);
                // For example "2.345" with v=2 rounds to 2.35, and "3" formats as "3.00".
                strDigitResult = decimal.Round(decVal, v, MidpointRounding.AwayFromZero).ToString(@"f" + v);
            }
            catch (Exception er)
            {
                FileLogger.LogSafe("格式化报文数字，保留几位小数，出现错误：" + er.ToString());
            }

            return strDigitResult;
        }

        /// <summary>
        /// 获取返回报文结果
        /// </summary>
        public string GetFirstElementText(XmlDocument xmlResult)
        {
            // Returned when the reply is null, has no ERR_CODE, or the lookup throws; only the
            // first ERR_CODE is used.
            string strResult = @"失败";
            if (xmlResult == null)
            {
                FileLogger.LogMessage("申报返回结果为空！");
                return strResult;
            }

            try
            {
                XmlNodeList nodeListISSUCC = xmlResult.GetElementsByTagName("ERR_CODE");
                if (nodeListISSUCC == null || nodeListISSUCC.Count < 1)
                {
                    FileLogger.LogMessage("申报返回结果中获取不到ERR_CODE！");
                    return strResult;
                }

                strResult = codeCalculator.GetAliasByCode(nodeListISSUCC[0].InnerText);
            }
            catch (Exception er)
            {
                FileLogger.LogSafe("获取返回报文结果，出现错误: " + er.ToString());
            }
            return strResult;
        }
    }
}
