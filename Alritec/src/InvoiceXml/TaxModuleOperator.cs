/*
 * Builds XML documents, each declared as GBK, from lists of invoice records. The work has two
 * layers. The inner documents hold a Declaration/Header with the taxpayer identity values,
 * followed by one node per record. The outer envelopes hold a Control/Header with attributes and
 * an Input section, which carries an inner document as Base64 text. All builders share the tax
 * card and the identity strings that the constructor reads once, plus a board number that is
 * fetched on first use. Each builder returns null for a null or empty list, and logs then rethrows
 * any exception.
 */
using System;
using System.Collections.Generic;
using Alritec.Fwkp.BusinessObject;
using Alritec.Framework.MainForm.UpDown;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core.Util;
using System.Xml;
using log4net;
using App.Logging;
using App.Storage;
using TaxDeviceConfig;
using TaxCardAccess;
using TaxInvoiceSync;

using Fpxx = Alritec.Fwkp.BusinessObject.InvoiceRecord;
using FPLX = Alritec.Fwkp.BusinessObject.InvoiceType2;
namespace InvoiceXml
{
    partial class InvoiceXmlHandler
    {
        /// <summary>
        /// The constructor creates this card once. The header checks read its TaxCode live, while
        /// the fields below are copies taken at construction.
        /// </summary>
        private TaxCard taxCard;
        private InvoiceManager invoiceRepository;
        private DzdzxxClassDal electronicInvoiceData;
        private TaxCardRepository codeCalculator;
        /// <summary>
        /// Holds the result of GetInvControlNum. The envelope headers write it to AccountName, and
        /// the inner documents write it to StartTime.
        /// </summary>
        private string branchCode;
        private string billingMachineNumber;
        /// <summary>
        /// Holds the tax code as it was at construction. It goes into the AccountName element of
        /// the inner documents and the BillType attribute of the envelopes.
        /// </summary>
        private string firstValue;
        private string extraData;
        /// <summary>
        /// Stays null after construction. The envelope builders fill it on first use and reuse it
        /// afterwards; an empty result is fetched again on the next call.
        /// </summary>
        private string boardNumber;

        /// <summary>
        /// Takes the tax card of the program and the taxpayer, machine and device numbers that
        /// every request and record of this class carries.
        /// </summary>
        public InvoiceXmlHandler()
        {
            // The identity fields below depend on this card, so it must be created before they are
            // read.
            taxCard = Alritec.Framework.Plugin.Core.TaxCardFactory.CreateTaxCard();
            invoiceRepository = new InvoiceManager();
            electronicInvoiceData = new DzdzxxClassDal();
            codeCalculator = new TaxCardRepository();
            firstValue = taxCard.TaxCode;
            billingMachineNumber = taxCard.Machine.ToString();
            branchCode = taxCard.GetInvControlNum();
            extraData = ProductName.xfVersion;
        }

        /// <summary>
        /// Produces the inner document for HYFP collection. Each record is turned into a node by
        /// BuildInvoiceXml, and every non-null node is appended under Header, not under
        /// Declaration. Records that give null are skipped without notice.
        /// </summary>
        private XmlDocument GetRule35CollectXMLDocument(List<Fpxx> fpList)
        {
            // A list with one or more records builds a document. A null or empty list skips all
            // work and returns null.
            if (fpList != null && fpList.Count >= 1)
            {
                XmlDocument doc = new XmlDocument();
                // Any exception is logged and then rethrown to the caller.
                try
                {
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "GBK", "");
                    doc.AppendChild(xmldecl);

                    XmlNode declarationNode = doc.CreateNode(XmlNodeType.Element, "Declaration", "");
                    doc.AppendChild(declarationNode);
                    XmlNode declarationHeaderNode = doc.CreateNode(XmlNodeType.Element, "Header", "");
                    declarationNode.AppendChild(declarationHeaderNode);

                    XmlElement accountNameNode = doc.CreateElement("AccountName");
                    // The element named AccountName receives the tax code, and the two elements
                    // below receive the machine number and the control number. The envelopes map
                    // these values to differently named attributes.
                    accountNameNode.InnerText = firstValue;
                    declarationHeaderNode.AppendChild(accountNameNode);

                    XmlElement taxpayerTypeNode = doc.CreateElement("TaxpayerType");
                    taxpayerTypeNode.InnerText = billingMachineNumber;
                    declarationHeaderNode.AppendChild(taxpayerTypeNode);

                    XmlElement startTimeNode = doc.CreateElement("StartTime");
                    startTimeNode.InnerText = branchCode;
                    declarationHeaderNode.AppendChild(startTimeNode);

                    for (int i = 0; i < fpList.Count; i++)
                    {
                        // The per-record builder gets this same document by reference, so the
                        // nodes it creates can be appended here. XmlNode.AppendChild throws for a
                        // node created by another XmlDocument.
                        XmlNode tmpFP = BuildInvoiceXml(fpList[i], ref doc);
                        if (tmpFP != null)
                        {
                            declarationHeaderNode.AppendChild(tmpFP);
                        }
                    }

                }
                catch (Exception ex)
                {
                    FileLogger.LogSafe("表头归集金额：" + ex.ToString());
                    throw;
                }
                return doc;
            }
            return null;
        }

        /// <summary>
        /// Builds an envelope in the order Control, Header, Body, Input. Under Input come the
        /// record count and a Base64 copy of the inner document that the list overload of
        /// BuildInvoiceXml builds from the whole list.
        /// </summary>
        private XmlDocument BuildSummaryXml(List<Alritec.Fwkp.BusinessObject.InvoiceRecord> fpList)
        {
             if (fpList != null && fpList.Count >= 1)
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "GBK", "");
                    doc.AppendChild(xmldecl);

                    XmlNode control = doc.CreateNode(XmlNodeType.Element, "Control", "");
                    XmlElement eleControl = (XmlElement)control;
                    // The version attribute is a fixed literal. Only the Header attributes below
                    // vary with the machine and the card.
                    eleControl.SetAttribute("Version", "20150817");
                    doc.AppendChild(control);

                    XmlNode header = doc.CreateNode(XmlNodeType.Element, "Header", "");
                    XmlElement eleHeader = (XmlElement)header;
                    eleHeader.SetAttribute("InterfaceCode", "0");
                    eleHeader.SetAttribute("AccountName", branchCode);
                    eleHeader.SetAttribute("BillType", firstValue);
                    eleHeader.SetAttribute("TaxpayerType", billingMachineNumber);
                    // The board number is fetched from ToolUtil only when the cached field is null
                    // or empty. Later envelopes built by this handler reuse it.
                    if (string.IsNullOrEmpty(boardNumber))
                    {
                        boardNumber = ToolUtil.GetBaseBoardNumber();
                    }
                    eleHeader.SetAttribute("REQUESTCODE", boardNumber);
                    // If a property is not stored, PropertyUtil returns the given default, which
                    // is an empty string here. Only DATAEXCHANGEID has a non-empty default.
                    eleHeader.SetAttribute("REQUESTTIME", PropertyUtil.GetValue("MachineLogoutTime", ""));
                    eleHeader.SetAttribute("RESPONSECODE", PropertyUtil.GetValue("MachineLoginTime", ""));
                    eleHeader.SetAttribute("RESPONSETIME", UpdateServerUtil.GetMacAddress());
                    eleHeader.SetAttribute("VERSION", ProductName.xfVersion);
                    eleHeader.SetAttribute("DATAEXCHANGEID", PropertyUtil.GetValue("DEFAULT_LOCATION", "T437960100"));
                    string gdslxBs;
                    // The header attribute is "1" only when the tax code is exactly 15 characters
                    // and characters 9-10 (index 8, length 2) are "37"; any other length,
                    // including 18, yields "0". A null TaxCode throws here and the exception is
                    // passed on to the caller.
                    if ((taxCard.TaxCode.Length == 15) && ("37".Equals(taxCard.TaxCode.Substring(8, 2))))
                    {
                        gdslxBs = "1";
                    }
                    else
                    {
                        gdslxBs = "0";
                    }
                    eleHeader.SetAttribute("IFGENERATESEQUOTEINVOICE", gdslxBs);
                    control.AppendChild(header);
                    XmlNode body = doc.CreateNode(XmlNodeType.Element, "Body", "");
                    header.AppendChild(body);
                    XmlNode input = doc.CreateNode(XmlNodeType.Element, "Input", "");
                    XmlElement eleInput = (XmlElement)input;
                    eleInput.SetAttribute("Type", "0");
                    body.AppendChild(input);

                    XmlElement accountNameNode = doc.CreateElement("INVOICECOUNT");
                    // INVOICECOUNT always holds the literal "ALL", and VOLUMNNO holds the number
                    // of records; a list of 3 gives "3".
                    accountNameNode.InnerText = "ALL";
                    input.AppendChild(accountNameNode);

                    XmlElement taxpayerTypeNode = doc.CreateElement("VOLUMNNO");
                    taxpayerTypeNode.InnerText = fpList.Count.ToString() ;
                    input.AppendChild(taxpayerTypeNode);
                    XmlDocument de = new XmlDocument();
                   

                    string hiddenXmlElement = "";
                    // If BuildInvoiceXml returns null, reading InnerXml throws, and the catch logs
                    // and rethrows the exception.
                    de = BuildInvoiceXml(fpList);
                    // If the bytes are null or empty, the detail element is still written, but
                    // with empty text.
                    byte[] bytes = ToolUtil.GetBytes(de.InnerXml.ToString());
                    if (bytes != null && bytes.Length > 0)
                    {
                        hiddenXmlElement = Convert.ToBase64String(bytes);
                    }
                    // The detail element is added last, after the count elements, so it is the
                    // final child of Input.
                    XmlElement hiddenXml = doc.CreateElement("XML数据明细");
                    hiddenXml.InnerText = hiddenXmlElement;
                    input.AppendChild(hiddenXml);
                }
                catch (Exception ex)
                {
                    FileLogger.LogSafe("表头归集金额：" + ex.ToString());
                    throw;
                }
                return doc;
            }
            return null;
        }

        /// <summary>
        /// Builds the COLLECT envelope for HYFP or JDCFP. It picks the inner builder by invoice
        /// type, saves the inner document to CollectInvoices.xml, and embeds it as Base64 in an
        /// Item whose Name is "XML数据明细". Unlike the summary, its Header has no TaxpayerType
        /// attribute, and Input hangs directly under Header with no Body.
        /// </summary>
        private XmlDocument BuildDeclarationXml(List<Alritec.Fwkp.BusinessObject.InvoiceRecord> fpList, FPLX selectInvoiceType)
        {
            if (fpList != null && fpList.Count >= 1)
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "GBK", "");
                    doc.AppendChild(xmldecl);

                    XmlNode control = doc.CreateNode(XmlNodeType.Element, "Control", "");
                    XmlElement eleControl = (XmlElement)control;
                    eleControl.SetAttribute("Version", "4101");
                    eleControl.SetAttribute("Type", "COLLECT");
                    // The DataType attribute depends on a runtime setting: "COMPENSATE" when
                    // RuntimeSettings.IsLoggingEnabled is true, otherwise "1.0".
                    if (RuntimeSettings.IsLoggingEnabled)
                    {
                        eleControl.SetAttribute("DataType", "COMPENSATE");
                    }
                    else
                    {
                        eleControl.SetAttribute("DataType", "1.0");
                    }
                    doc.AppendChild(control);

                    XmlNode header = doc.CreateNode(XmlNodeType.Element, "Header", "");
                    XmlElement eleHeader = (XmlElement)header;
                    eleHeader.SetAttribute("InterfaceCode", "0");
                    eleHeader.SetAttribute("AccountName", branchCode);
                    eleHeader.SetAttribute("BillType", firstValue);
                    if (string.IsNullOrEmpty(boardNumber))
                    {
                        boardNumber = ToolUtil.GetBaseBoardNumber();
                    }
                    eleHeader.SetAttribute("REQUESTCODE", boardNumber);
                    eleHeader.SetAttribute("REQUESTTIME", PropertyUtil.GetValue("MachineLogoutTime", ""));
                    eleHeader.SetAttribute("RESPONSECODE", PropertyUtil.GetValue("MachineLoginTime", ""));
                    eleHeader.SetAttribute("RESPONSETIME", UpdateServerUtil.GetMacAddress());
                    eleHeader.SetAttribute("VERSION", ProductName.xfVersion);
                    eleHeader.SetAttribute("DATAEXCHANGEID", PropertyUtil.GetValue("DEFAULT_LOCATION", "T437960100"));
                    string gdslxBs;
                    // Applies the same 15-character, index-8 "37" test as the summary header, and
                    // a null TaxCode throws here in the same way.
                    if ((taxCard.TaxCode.Length == 15) && ("37".Equals(taxCard.TaxCode.Substring(8, 2))))
                    {
                        gdslxBs = "1";
                    }
                    else
                    {
                        gdslxBs = "0";
                    }
                    eleHeader.SetAttribute("IFGENERATESEQUOTEINVOICE", gdslxBs);
                    control.AppendChild(header);

                    XmlNode body = doc.CreateNode(XmlNodeType.Element, "Input", "");
                    XmlElement elebody = (XmlElement)body;
                    elebody.SetAttribute("Type", "0");
                    header.AppendChild(body);
                    // Any invoice type other than HYFP or JDCFP leaves the INVOICETYPE value
                    // empty. The document is still built.
                    string propertyName = "";
                    if (selectInvoiceType == FPLX.HYFP)
                    {
                        propertyName = "MACHINECOLLECTINVOICES";
                    }
                    else if (selectInvoiceType == FPLX.JDCFP)
                    {
                        propertyName = "COLLECTINVOICES";
                    }
                    XmlElement CollectInTable = doc.CreateElement("Item");
                    CollectInTable.SetAttribute("Name", "INVOICETYPE");
                    CollectInTable.SetAttribute("Value", propertyName);
                    body.AppendChild(CollectInTable);

                    // For types other than HYFP or JDCFP, doc2 stays this new empty document. Its
                    // empty InnerXml is what gets saved and encoded.
                    XmlDocument doc2 = new XmlDocument();
                    if (selectInvoiceType == FPLX.HYFP)
                    {
                        // The outer check already guarantees a non-empty list, so
                        // GetRule35CollectXMLDocument returns a document here rather than null.
                        doc2 = GetRule35CollectXMLDocument(fpList);
                    }
                    else if (selectInvoiceType == FPLX.JDCFP)
                    {
                        doc2 = BuildInvoiceXml3(fpList);
                    }
                    // The inner document is written to storage before it is encoded. If saving
                    // throws, the envelope is not returned, and the catch logs and rethrows.
                    DataStorage.SaveXml(doc2, "CollectInvoices.xml");
                    string xml1 = "";
                    byte[] zpBytes = ToolUtil.GetBytes(doc2.InnerXml.ToString());
                    if (zpBytes != null && zpBytes.Length > 0)
                    {
                        xml1 = Convert.ToBase64String(zpBytes);
                    }
                    XmlElement hiddenXml1 = doc.CreateElement("Item");
                    hiddenXml1.SetAttribute("Name", "XML数据明细");
                    hiddenXml1.SetAttribute("Value", xml1);
                    body.AppendChild(hiddenXml1);
                }
                catch (Exception ex)
                {
                    FileLogger.LogSafe("表头归集金额：" + ex.ToString());
                    throw;
                }
                return doc;
            }
            return null;
        }

        /// <summary>
        /// Has the same structure as GetRule35CollectXMLDocument, but each record's node comes from
        /// BuildInvoiceNode. The selectInvoiceType argument is accepted but not read in this
        /// method.
        /// </summary>
        private XmlDocument BuildDetailXml(List<Fpxx> fpList, FPLX selectInvoiceType)
        {
            if (fpList != null && fpList.Count >= 1)
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "GBK", "");
                    doc.AppendChild(xmldecl);

                    XmlNode declarationNode = doc.CreateNode(XmlNodeType.Element, "Declaration", "");
                    doc.AppendChild(declarationNode);
                    XmlNode declarationHeaderNode = doc.CreateNode(XmlNodeType.Element, "Header", "");
                    declarationNode.AppendChild(declarationHeaderNode);

                    XmlElement accountNameNode = doc.CreateElement("AccountName");
                    accountNameNode.InnerText = firstValue;
                    declarationHeaderNode.AppendChild(accountNameNode);

                    XmlElement taxpayerTypeNode = doc.CreateElement("TaxpayerType");
                    taxpayerTypeNode.InnerText = billingMachineNumber;
                    declarationHeaderNode.AppendChild(taxpayerTypeNode);

                    XmlElement startTimeNode = doc.CreateElement("StartTime");
                    startTimeNode.InnerText = branchCode;
                    declarationHeaderNode.AppendChild(startTimeNode);

                    for (int i = 0; i < fpList.Count; i++)
                    {
                        // Passing the document by reference lets BuildInvoiceNode create nodes
                        // owned by this document. Records that give a null node are left out.
                        XmlNode tmpFP = BuildInvoiceNode(fpList[i], ref doc);
                        if (tmpFP != null)
                        {
                            declarationHeaderNode.AppendChild(tmpFP);
                        }
                    }

                }
                catch (Exception ex)
                {
                    FileLogger.LogSafe("表头归集金额：" + ex.ToString());
                    throw;
                }
                return doc;
            }
            return null;
        }

        /// <summary>
        /// Returns true only for a tax code of exactly 15 characters whose 9th and 10th characters
        /// (index 8 and 9) are both "4". For example, a 15-character code with "44" at those
        /// positions gives true, while an 18-character code or a null code gives false.
        /// </summary>
        public bool IsSpecialTaxCode()
        {
            string taxCode = taxCard.TaxCode;
            // The null check comes first, so a null tax code returns false instead of throwing,
            // unlike the header checks in the envelope builders. Because && short-circuits, the
            // length test runs before the indexers and stops shorter codes from going out of
            // range.
            return taxCode != null && taxCode.Length == 15
                && string.Compare(taxCode[8].ToString(), "4", true) == 0 
                && string.Compare(taxCode[9].ToString(), "4", true) == 0;
        }

    }
}
