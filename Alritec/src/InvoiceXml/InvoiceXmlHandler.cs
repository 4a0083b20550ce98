/*
 * Turns each row of a DataTable into its own XmlDocument and returns them in row order. Each
 * document gets a GB2312 declaration, a root element, one body element, four children copied from
 * instance fields, and one child from the row's "ldp4nf2432" column. A null or empty table yields
 * an empty list, never null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using App.Logging;

namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        /// <summary>
        /// 获取xml文件列表
        /// </summary>
        public List<XmlDocument> BuildXmlDocuments(DataTable dt)
        {
            List<XmlDocument> Xml_FilePaths = new List<XmlDocument>();

            if (dt != null && dt.Rows.Count >= 1)
            {
                try
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        XmlDocument xmldoc = new XmlDocument();

                        // The declaration is appended before the root so it comes first in the
                        // document.
                        XmlDeclaration xmldecl = xmldoc.CreateXmlDeclaration("1.0", "GB2312", "");
                        xmldoc.AppendChild(xmldecl);

                        XmlNode rootNode = xmldoc.CreateNode(XmlNodeType.Element, "Essbgdglkxn", "");
                        xmldoc.AppendChild(rootNode);

                        XmlNode bodyNode = xmldoc.CreateNode(XmlNodeType.Element, "ywqqfxqvUb59", "");
                        rootNode.AppendChild(bodyNode);

                        XmlElement firstElement = xmldoc.CreateElement("coqf8rz6gr");
                        // These four instance field values are the same in every document; only
                        // the last child changes from row to row.
                        firstElement.InnerText = firstValue;
                        bodyNode.AppendChild(firstElement);

                        XmlElement machineElement = xmldoc.CreateElement("t1hb9muicc");
                        machineElement.InnerText = billingMachineNumber;
                        bodyNode.AppendChild(machineElement);

                        XmlElement branchElement = xmldoc.CreateElement("q22xwom1p0");
                        branchElement.InnerText = branchCode;
                        bodyNode.AppendChild(branchElement);

                        XmlElement extraElement = xmldoc.CreateElement("f5pzac7bs0");
                        extraElement.InnerText = extraData;
                        bodyNode.AppendChild(extraElement);

                        XmlElement rowElement = xmldoc.CreateElement("j3rrtnc64r");
                        // If the row has no "ldp4nf2432" column, the indexer throws and the catch
                        // below handles it.
                        rowElement.InnerText = dt.Rows[i]["ldp4nf2432"].ToString();
                        bodyNode.AppendChild(rowElement);

                        Xml_FilePaths.Add(xmldoc);
                    }
                }
                catch (Exception ex)
                {
                    // The exception ends the loop, but documents already built stay in the list.
                    // For example, a failure on the third of five rows returns two documents.
                    FileLogger.LogSafe("生成工作文件列表异常！" + ex.Message);
                }
                return Xml_FilePaths;
            }
            else
            {
                return Xml_FilePaths;
            }
        }
    }
}
