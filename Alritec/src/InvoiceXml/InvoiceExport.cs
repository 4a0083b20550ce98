/*
 * Reads bank-interface XML messages whose content sits under a siteTransactionMsg element. Two
 * parsers pull the platform order number and the message id, plus either a detail value or a
 * refund reason. Each returns as soon as the order number and that second value are both known.
 * Two importers fill one shared InvoiceRecord with the accept number, a fixed status and header
 * fields, and map the invoice type in each platformFpXXlist to a stored code. Once number, code
 * and type are all present, they insert at most one record per list through invoiceRepository.
 * ImportEncodedInvoices first Base64-decodes an embedded XML document, and both importers log and
 * swallow any exception.
 */
using System;
using System.Text;
using System.Xml;
using InvoiceStatusRecords;
using TaxCardAccess;
using TaxInvoiceSync;
using App.Logging;
using InvoiceType = Alritec.FTaxBase.InvoiceType;

namespace InvoiceXml
{
    partial class InvoiceXmlHandler
    {
        #region 解析网银接口资料
        /// <remarks>
        /// 函数功能——解析网银接口资料
        /// 参数——message是XML格式报文内容
        /// 参数——detail是待时户名
        /// 参数——messageId是平台消息唯一标识
        /// </remarks>
        public string ParseInvoiceCode(XmlDocument message, ref string detail, out string messageId)
        {      
            // Holds the platformOrderNo text and is the value returned at either exit; it stays
            // empty when the element is absent or message is null.
            string EvveroPass = string.Empty;
            // The out parameter is set up front so every path, a null message included, leaves it
            // empty rather than unassigned.
            messageId = string.Empty;
            if (message != null)
            {
                // Only the first siteTransactionMsg element is read. If none exists, the
                // XmlNodeList indexer yields null and the ChildNodes access throws. Nothing in
                // this method catches that, so the exception reaches the caller.
                XmlNodeList m1 = message.GetElementsByTagName("siteTransactionMsg")[0].ChildNodes;
                if (m1 != null)
                {
                    foreach (XmlNode m2 in m1)
                    {
                        // Element names are matched ignoring case under the current culture, so
                        // "PlatformOrderNo" matches as well.
                        if (string.Equals(m2.Name, "platformOrderNo", StringComparison.CurrentCultureIgnoreCase))
                        {
                            EvveroPass = m2.InnerText;
                        }
                        else if (string.Equals(m2.Name, "platformUniqueMsgId", StringComparison.CurrentCultureIgnoreCase))
                        {
                            messageId = m2.InnerText;
                        }
                        else if(string.Equals(m2.Name,"platformOrderInfo",StringComparison.CurrentCultureIgnoreCase))
                        {
                            XmlNodeList m3 = m2.ChildNodes;
                            if (m3 != null)
                            {
                                foreach (XmlNode m4 in m3)
                                {
                                    if (string.Equals(m4.Name, "Detail", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        detail = m4.InnerText;
                                    }
                                    // The early-return test runs once for each child of
                                    // platformOrderInfo, after the Detail check. Because detail is
                                    // a ref parameter, a non-empty value passed in by the caller
                                    // also passes the test, so the method can return at the first
                                    // child without reading any Detail. Trace: platformOrderNo,
                                    // then platformOrderInfo holding Detail, then
                                    // platformUniqueMsgId. This returns at Detail and leaves
                                    // messageId empty.
                                    if (!string.IsNullOrEmpty(EvveroPass) && !string.IsNullOrEmpty(detail))
                                    {
                                        return EvveroPass;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when the early return never fires, for example when platformOrderInfo comes
            // before platformOrderNo. The order number found by then is still returned, and detail
            // keeps the last value assigned.
            return EvveroPass;
        }
        /// <remarks>
        /// 函数功能——解析网银接口退票资料
        /// 参数——message是XML格式报文内容
        /// 参数——refundReason是退票原因
        /// 参数——messageId是平台消息唯一标识
        /// </remarks>
        public string ParseInvoiceNumber(XmlDocument message, ref string refundReason, out string messageId)
        {
            // Same role as in ParseInvoiceCode: the platformOrderNo text, returned at either exit.
            string EvveroPass = string.Empty;
            messageId = string.Empty;
            if (message != null)
            {
                // Same first-element rule as ParseInvoiceCode: a message without
                // siteTransactionMsg throws here, and the exception is not caught.
                XmlNodeList m1 = message.GetElementsByTagName("siteTransactionMsg")[0].ChildNodes;
                if (m1 != null)
                {
                    foreach (XmlNode m2 in m1)
                    {
                        if (string.Equals(m2.Name, "platformOrderNo", StringComparison.CurrentCultureIgnoreCase))
                        {
                            EvveroPass = m2.InnerText;
                        }
                        else if (string.Equals(m2.Name, "platformUniqueMsgId", StringComparison.CurrentCultureIgnoreCase))
                        {
                            messageId = m2.InnerText;
                        }
                        else
                        {
                            // Every element other than the order number and the message id falls
                            // into this branch, so the refund description is recognised at any
                            // position among its siblings.
                            if (string.Equals(m2.Name, "bankRefundTransferErrorDesc", StringComparison.CurrentCultureIgnoreCase))
                            {
                                refundReason = m2.InnerText;
                            }
                            // The return test runs only for elements in this else branch, never
                            // straight after platformOrderNo or platformUniqueMsgId is read.
                            // Trace: bankRefundTransferErrorDesc, then platformOrderNo, then any
                            // other element. This returns at the third element. With no later
                            // element, the loop ends and the final statement returns the same
                            // order number. A non-empty refundReason passed in by the caller also
                            // passes the test.
                            if (!string.IsNullOrEmpty(EvveroPass) && !string.IsNullOrEmpty(refundReason))
                            {
                                return EvveroPass;
                            }
                        }
                    }
                }
            }
            // Returns the last platformOrderNo seen, or an empty string if there was none.
            return EvveroPass;
        }
        #endregion

        #region 解析接口信息，将信息保存至数据库中
        /// <remarks>
        /// 函数功能——解析网银接口资料，将信息保存至数据库中
        /// 参数——message是XML格式报文内容
        /// 参数——acceptNo是待时户名
        /// </remarks>
        public void ImportInvoices(XmlDocument message, string acceptNo)
        {
            if (message != null)
            {
                // The try covers the whole parse and every save, so a failure at any point ends
                // the import without reaching the caller.
                try
                {
                    XmlNodeList outPar;
                    // A message without siteTransactionMsg makes the indexer yield null, and the
                    // resulting NullReferenceException is caught and logged below.
                    outPar = message.GetElementsByTagName("siteTransactionMsg")[0].ChildNodes;
                    if (outPar != null)
                    {
                        new TaxCardRepository();
                        // One record object serves the whole message. The fields set here, and any
                        // header fields read later, are carried into every save.
                        InvoiceRecord invoiceRecord = new InvoiceRecord();
                        invoiceRecord.FPSLH = acceptNo;
                        // DateTime.Now.ToString() formats with the current culture, so the stored
                        // text follows the machine's regional settings.
                        invoiceRecord.FpUploadTime = DateTime.Now.ToString();
                        invoiceRecord.FPStatus = "invoice_back";
                        invoiceRecord.FPSQHRecieveTime = DateTime.Now.ToString();
                        invoiceRecord.ISFpDownFailed = false;
                        invoiceRecord.IsFpUpFailed = false;
                        invoiceRecord.SetSpzFlag(false);
                        // Header fields are applied only when their elements are reached. A header
                        // element that comes after platformFpXXlist in document order is therefore
                        // missing from the record saved for that list.
                        foreach (XmlNode item in outPar)
                        {
                            if (string.Equals(item.Name, "platformReqFpNSRSBH", StringComparison.CurrentCultureIgnoreCase))
                            {
                                invoiceRecord.FpNSRSBH = item.InnerText;
                            }
                            else if (string.Equals(item.Name, "platformReqFpKPJH", StringComparison.CurrentCultureIgnoreCase))
                            {
                                invoiceRecord.FpKPJH = item.InnerText;
                            }
                            else if (string.Equals(item.Name, "platformReqFpKJR", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // The platformReqFpKJR value is stored in FpSBBH.
                                invoiceRecord.FpSBBH = item.InnerText;
                            }
                            else if (string.Equals(item.Name, "platformFpXXlist", StringComparison.CurrentCultureIgnoreCase))
                            {
                                XmlNodeList invoiceNodes = item.ChildNodes;
                                if (invoiceNodes != null)
                                {
                                    // Clearing these at the start of each list stops values left
                                    // from an earlier list from combining with the new one.
                                    invoiceRecord.FPNO = string.Empty;
                                    invoiceRecord.FPDM = string.Empty;
                                    invoiceRecord.Fplx = string.Empty;
                                    bool numberFound = false;
                                    foreach (XmlNode invoiceNode in invoiceNodes)
                                    {
                                        // Names compare ignoring case, so "platformFphm" here and
                                        // "platformFpHm" in the check further down match the same
                                        // element. One number element both fills FPNO here and
                                        // sets ZFBZ and numberFound below.
                                        if (string.Equals(invoiceNode.Name, "platformFphm", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            invoiceRecord.FPNO = invoiceNode.InnerText;
                                        }
                                        if (string.Equals(invoiceNode.Name, "platformFplx", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            string kind = invoiceNode.InnerText;
                                            // Each case compares the incoming text with the enum
                                            // value's integer written in decimal, and stores that
                                            // same string. The match is exact text, so a leading
                                            // zero or a space fails unless it appears as one of
                                            // the literal alternatives below.
                                            if (string.Equals(kind, Convert.ToString((int)InvoiceType.Vehicle), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Vehicle).ToString();
                                            }
                                            else if (string.Equals(kind, Convert.ToString((int)InvoiceType.Special), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Special).ToString();
                                            }
                                            else if (string.Equals(kind, Convert.ToString((int)InvoiceType.Ticket), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Ticket).ToString();
                                            }
                                            else if (string.Equals(kind, Convert.ToString((int)InvoiceType.Normal), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Normal).ToString();
                                            }
                                            else if (string.Equals(kind, Convert.ToString((int)InvoiceType.Edi), StringComparison.CurrentCultureIgnoreCase) || string.Equals(kind, "02", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                // Reached for the Edi integer or the literal "02";
                                                // both are stored as the Edi code.
                                                invoiceRecord.Fplx = ((int)InvoiceType.Edi).ToString();
                                            }
                                            else if (string.Equals(kind, Convert.ToString((int)InvoiceType.Es), StringComparison.CurrentCultureIgnoreCase) || string.Equals(kind, "02", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Es).ToString();
                                            }
                                            else if (string.Equals(kind, Convert.ToString((int)InvoiceType.Invoice), StringComparison.CurrentCultureIgnoreCase) || string.Equals(kind, "99", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                // The literal "99" is stored as the Invoice code.
                                                // Text that matches no branch leaves Fplx empty, so
                                                // nothing is saved for this list.
                                                invoiceRecord.Fplx = ((int)InvoiceType.Invoice).ToString();
                                            }
                                        }
                                        if (string.Equals(invoiceNode.Name, "platformFpDM", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            invoiceRecord.FPDM = invoiceNode.InnerText;
                                        }
                                        if (string.Equals(invoiceNode.Name, "platformFpHm", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            // ZFBZ is true only when the number text equals
                                            // "0000000002", ignoring case; any other number sets
                                            // it false.
                                            invoiceRecord.ZFBZ = invoiceNode.InnerText.Equals("0000000002", StringComparison.CurrentCultureIgnoreCase);
                                            numberFound = true;
                                        }
                                        // A save needs a number element, plus a non-empty number,
                                        // type and code. These may come in any order: the save
                                        // happens on the element that completes them.
                                        if (numberFound && !String.IsNullOrEmpty(invoiceRecord.FPNO) && !String.IsNullOrEmpty(invoiceRecord.Fplx) && !String.IsNullOrEmpty(invoiceRecord.FPDM))
                                        {
                                            // DZSYH is derived from number, code and type by the
                                            // class's codeCalculator, immediately before the
                                            // insert that stores it.
                                            invoiceRecord.DZSYH = codeCalculator.GetStringByKey(invoiceRecord.FPNO, invoiceRecord.FPDM, invoiceRecord.Fplx);
                                            invoiceRepository.SaveInvoiceRecord(invoiceRecord, InvoiceStatusActions.RecordAction.Insert);
                                            // Number, code and DZSYH are cleared after the insert.
                                            // Fplx is not cleared here, but the reset at the start
                                            // of the next list covers it.
                                            invoiceRecord.FPDM = string.Empty;
                                            invoiceRecord.FPNO = string.Empty;
                                            invoiceRecord.DZSYH = string.Empty;
                                            // Leaving the inner loop means at most one record is
                                            // inserted per platformFpXXlist, and any later
                                            // children of that list are ignored.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is logged and swallowed. Records already inserted before
                    // the failure stay in place, and the caller gets no signal that the import
                    // stopped.
                    FileLogger.LogSafe("网银接口获取发票解析错误:" + ex.ToString());
                }
            }
        }

        /// <remarks>
        /// 函数功能——解析网银接口资料，将信息保存至数据库中
        /// 参数——message是XML格式报文内容
        /// 参数——acceptNo是待时户名
        /// </remarks>
        public void ImportEncodedInvoices(XmlDocument message, string acceptNo)
        {
            if (message != null)
            {
                try
                {
                    XmlNodeList outPar;
                    // Looks for elements whose tag name is literally CDATASection. The text of the
                    // first such element must be Base64.
                    outPar = message.GetElementsByTagName("CDATASection");
                    // A missing element makes outPar[0] null and throws a NullReferenceException,
                    // and invalid Base64 throws a FormatException. Both are caught and logged at
                    // the end.
                    byte[] data = Convert.FromBase64String(outPar[0].InnerText);
                    XmlDocument doc = new XmlDocument();
                    // With XmlResolver set to null, LoadXml does not fetch external resources,
                    // such as DTDs or entities, that the decoded text refers to.
                    doc.XmlResolver = null;
                    // The decoded bytes become a string through ToolUtil.GetString and are parsed
                    // as a second document. All later lookups read doc, not message.
                    doc.LoadXml(Alritec.Framework.Plugin.Core.Util.ToolUtil.GetString(data));


                    // As in ImportInvoices, only the first siteTransactionMsg of the decoded
                    // document is read, and its absence throws into the catch below.
                    outPar = doc.GetElementsByTagName("siteTransactionMsg")[0].ChildNodes;
                    if (outPar != null)
                    {
                        new TaxCardRepository();
                        // One record is shared across the message, as in ImportInvoices, so its
                        // fixed fields and any headers read before a list go into that list's
                        // save.
                        InvoiceRecord invoiceRecord = new InvoiceRecord();
                        invoiceRecord.FPSLH = acceptNo;
                        invoiceRecord.FpUploadTime = DateTime.Now.ToString();
                        invoiceRecord.FPStatus = "invoice_back";
                        invoiceRecord.FPSQHRecieveTime = DateTime.Now.ToString();
                        invoiceRecord.ISFpDownFailed = false;
                        invoiceRecord.IsFpUpFailed = false;
                        invoiceRecord.SetSpzFlag(false);
                        foreach (XmlNode item in outPar)
                        {
                            if (string.Equals(item.Name, "platformReqFpNSRSBH", StringComparison.CurrentCultureIgnoreCase))
                            {
                                invoiceRecord.FpNSRSBH = item.InnerText;
                            }
                            else if (string.Equals(item.Name, "platformReqFpKPJH", StringComparison.CurrentCultureIgnoreCase))
                            {
                                invoiceRecord.FpKPJH = item.InnerText;
                            }
                            else if (string.Equals(item.Name, "platformReqFpKJR", StringComparison.CurrentCultureIgnoreCase))
                            {
                                invoiceRecord.FpSBBH = item.InnerText;
                            }
                            else if (string.Equals(item.Name, "platformFpXXlist", StringComparison.CurrentCultureIgnoreCase))
                            {
                                XmlNodeList outparChild;
                                outparChild = item.ChildNodes;
                                if (outparChild != null)
                                {
                                    // Cleared for each list so a partial set left from an earlier
                                    // list cannot trigger a save.
                                    invoiceRecord.FPNO = string.Empty;
                                    invoiceRecord.FPDM = string.Empty;
                                    invoiceRecord.Fplx = string.Empty;
                                    // Does the job of numberFound in ImportInvoices. It is set by
                                    // the platformFpHm check, which, because names compare
                                    // ignoring case, matches the same element that fills FPNO.
                                    bool code;
                                    code = false;
                                    foreach (XmlNode node in outparChild)
                                    {
                                        if (string.Equals(node.Name, "platformFphm", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            invoiceRecord.FPNO = node.InnerText;
                                        }
                                        // The same types as in ImportInvoices, "99" included. Any
                                        // other value leaves Fplx empty, and the invoice unsaved.
                                        if (string.Equals(node.Name, "platformFplx", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            if (string.Equals(node.InnerText, Convert.ToString((int)InvoiceType.Vehicle), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Vehicle).ToString();
                                            }
                                            else if (string.Equals(node.InnerText, Convert.ToString((int)InvoiceType.Special), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Special).ToString();
                                            }
                                            else if (string.Equals(node.InnerText, Convert.ToString((int)InvoiceType.Ticket), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Ticket).ToString();
                                            }
                                            else if (string.Equals(node.InnerText, Convert.ToString((int)InvoiceType.Normal), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Normal).ToString();
                                            }
                                            else if (string.Equals(node.InnerText, Convert.ToString((int)InvoiceType.Edi), StringComparison.CurrentCultureIgnoreCase) || string.Equals(node.InnerText, "02"))
                                            {
                                                // Reached for the Edi integer or the literal "02".
                                                // Unlike the type checks above, the literal
                                                // comparison here uses ordinal, case-sensitive
                                                // equality.
                                                invoiceRecord.Fplx = ((int)InvoiceType.Edi).ToString();
                                            }
                                            else if (string.Equals(node.InnerText, Convert.ToString((int)InvoiceType.Es), StringComparison.CurrentCultureIgnoreCase) || string.Equals(node.InnerText, "02"))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Es).ToString();
                                            }
                                            else if (string.Equals(node.InnerText, Convert.ToString((int)InvoiceType.Invoice), StringComparison.CurrentCultureIgnoreCase) || string.Equals(node.InnerText, "99"))
                                            {
                                                invoiceRecord.Fplx = ((int)InvoiceType.Invoice).ToString();
                                            }
                                        }
                                        if (string.Equals(node.Name, "platformFpDM", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            invoiceRecord.FPDM = node.InnerText;
                                        }
                                        if (string.Equals(node.Name, "platformFpHm", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            // Same ZFBZ rule as in ImportInvoices: true only for
                                            // the text "0000000002", false for any other number.
                                            if (node.InnerText.Equals("0000000002", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                invoiceRecord.ZFBZ = true;
                                            }
                                            else
                                            {
                                                invoiceRecord.ZFBZ = false;
                                            }
                                            code = true;
                                        }
                                        // The same four conditions as in ImportInvoices, with the
                                        // number-element flag tested last.
                                        if (!String.IsNullOrEmpty(invoiceRecord.FPNO) && !String.IsNullOrEmpty(invoiceRecord.Fplx) && !String.IsNullOrEmpty(invoiceRecord.FPDM) && code)
                                        {
                                            invoiceRecord.DZSYH = codeCalculator.GetStringByKey(invoiceRecord.FPNO, invoiceRecord.FPDM, invoiceRecord.Fplx);
                                            // Logged before the insert, so the log records each
                                            // attempted save even when the insert throws.
                                            FileLogger.LogMessage("请求编号平台：" + invoiceRecord.FPDM +
                                                ",发票号码：" + invoiceRecord.FPNO +
                                                ",发票类型：" + invoiceRecord.Fplx);
                                            invoiceRepository.SaveInvoiceRecord(invoiceRecord, InvoiceStatusActions.RecordAction.Insert);
                                            invoiceRecord.FPDM = string.Empty;
                                            invoiceRecord.FPNO = string.Empty;
                                            invoiceRecord.DZSYH = string.Empty;
                                            // Ends the list after one insert, so at most one
                                            // record per platformFpXXlist is stored and later
                                            // children are skipped.
                                            break;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed as in ImportInvoices, including
                    // decoding and parse failures of the embedded document.
                    FileLogger.LogSafe("网银接口获取发票解析错误:" + ex.ToString());
                }
            }
        }
        #endregion
    }
}
