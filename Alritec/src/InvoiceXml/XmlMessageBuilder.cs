/*
 * Builds XML strings that each start with a utf-8 declaration and are returned as the document's
 * InnerXml. BuildXml turns each dictionary in the list into an operator element under an
 * operator_collection root, copying five keyed values into child elements. BuildDefaultXml builds
 * a commodity_category_download_rep whose rep_head carries the stored firstValue as req_time and a
 * value read through SqliteQueryService as rep_time, followed by an empty rep_detail.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using SqliteDataAccess;
using System.Windows.Forms;
using App.Logging;

namespace InvoiceXml
{
    partial class InvoiceXmlHandler
    {
        /// <summary>
        /// 生成管理员列表上传的xml
        /// </summary>
        /// <returns>管理员xml</returns>
        public String BuildXml(List<Dictionary<string, string>> list)
        {

            XmlDocument itembxk = new XmlDocument();

            XmlDeclaration declarationbxk = itembxk.CreateXmlDeclaration("1.0", "utf-8", "");
            // The declaration is appended before the root element so that it comes first in the
            // serialized output.
            itembxk.AppendChild(declarationbxk);
            XmlNode nodebxk = itembxk.CreateNode(XmlNodeType.Element, "operator_collection", "");
            itembxk.AppendChild(nodebxk);
            try
            {
                // Every dictionary must hold id, operator_no, operation, operator_type and
                // display. A missing key throws KeyNotFoundException, which the catch below logs,
                // and the method still returns whatever was built up to that point. An empty list
                // yields only the declaration and an empty operator_collection element.
                foreach (Dictionary<string, string> dict in list)
                {

                    // The operator element is attached before its fields are filled, so a failed
                    // lookup leaves it in the output with only the fields added before the
                    // failure.
                    XmlNode firstChild1bxk = itembxk.CreateNode(XmlNodeType.Element, "operator", "");
                    nodebxk.AppendChild(firstChild1bxk);
                    XmlElement idElement = itembxk.CreateElement("id");
                    idElement.InnerText = dict["id"];
                    firstChild1bxk.AppendChild(idElement);

                    XmlElement operatorNoElement = itembxk.CreateElement("operator_no");
                    operatorNoElement.InnerText = dict["operator_no"];
                    firstChild1bxk.AppendChild(operatorNoElement);

                    XmlElement operationElement = itembxk.CreateElement("operation");
                    operationElement.InnerText = dict["operation"];
                    firstChild1bxk.AppendChild(operationElement);

                    XmlElement operatorTypeElement = itembxk.CreateElement("operator_type");
                    operatorTypeElement.InnerText = dict["operator_type"];
                    firstChild1bxk.AppendChild(operatorTypeElement);

                    XmlElement displayElement = itembxk.CreateElement("display");
                    displayElement.InnerText = dict["display"];
                    firstChild1bxk.AppendChild(displayElement);

                }

            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("生成管理员xml异常:" + ex.ToString());
            }
            // The returned string includes the declaration, whether or not the loop finished.
            return itembxk.InnerXml;



        }

        /// <summary>
        /// 发布商品分类信息下载
        /// </summary>
        /// <returns></returns>
        public String BuildDefaultXml()
        {
            XmlDocument child0bxk;
            XmlDeclaration declarationbxk;
            XmlNode nodebxk, firstChild1bxk = default(XmlNode);
            XmlElement firstChild2bxk = default(XmlElement);

            child0bxk = new XmlDocument();

            declarationbxk = child0bxk.CreateXmlDeclaration("1.0", "utf-8", "");
            child0bxk.AppendChild(declarationbxk);
            nodebxk = child0bxk.CreateNode(XmlNodeType.Element, "commodity_category_download_rep", "");
            child0bxk.AppendChild(nodebxk);
            firstChild1bxk = child0bxk.CreateNode(XmlNodeType.Element, "rep_head", "");
            nodebxk.AppendChild(firstChild1bxk);
            firstChild2bxk = child0bxk.CreateElement("req_time");
            // The request time comes from the instance field firstValue, so the output depends on
            // what was stored there before this call.
            firstChild2bxk.InnerText = this.firstValue;

            firstChild1bxk.AppendChild(firstChild2bxk);
            SqliteDataAccess.SqliteQueryService common = new SqliteDataAccess.SqliteQueryService();
            XmlElement rep_timebxk = child0bxk.CreateElement("rep_time");
            // A new query service is created on each call, and its string result becomes the
            // response time.
            rep_timebxk.InnerText = common.GetStringValue();

            firstChild1bxk.AppendChild(rep_timebxk);
            // rep_detail is added with no content.
            XmlElement repDetailElement = child0bxk.CreateElement("rep_detail");
            firstChild1bxk.AppendChild(repDetailElement);

            return child0bxk.InnerXml;
        }

    }
}
