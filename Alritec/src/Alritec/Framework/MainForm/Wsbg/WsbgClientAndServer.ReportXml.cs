/*
 * Builds an XML document with a single Business root holding a CompanyInfo element, filled with
 * identity, clock and device values read from the shared taxCard object. It then adds a BGInfo
 * block built from the passed model and list, encrypts it with AES and stores it as Base64 text.
 * While building BGInfo it also sets the shared zsbg_ss flag from the account in a certificate
 * read through GetUserPinFromName and GetCertDetail, and clears ReadZS when that account is empty;
 * zsbg_ss ends up as the IsContainCA element. A failure while requesting remote reset data shows a
 * message, clears WsbgInfo.WsbgSucessFlag and returns null. Any other exception is logged, clears
 * ReadZS and returns the partly built document.
 */
using Alritec.Framework.MainForm.UpDown;
using Alritec.Framework.MainForm.Wsbg;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Util;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Alritec.FrameWork.MainForm.Wsbg
{
    public partial class WsbgClientAndServer
    {
        public static XmlDocument FormXMLByModel(BGXXModel bgxxModel, List<FpModel> fpList)
        {
            // The document is created outside the try block so that the outer catch can still
            // return whatever was appended before a failure.
            XmlDocument xmlDocument = new XmlDocument();
            // This object is used only near the end of the method, to supply the SQInfo text.
            DzdzxxClassDal dzdzxxClassDal = new DzdzxxClassDal();
            try
            {
                // An empty standalone argument leaves the standalone attribute out of the
                // declaration.
                xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", ""));
                // Business is the only root element, and everything below is appended under
                // CompanyInfo.
                var node = xmlDocument.CreateNode(XmlNodeType.Element, "Business", "");
                xmlDocument.AppendChild(node);
                XmlNode xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, "CompanyInfo", "");
                node.AppendChild(xmlNode);
                XmlElement xmlElement = xmlDocument.CreateElement("ClientType");
                xmlElement.InnerText = "INV-U";
                xmlNode.AppendChild(xmlElement);
                XmlElement xmlElement2 = xmlDocument.CreateElement("Version");
                xmlElement2.InnerText = ProductName.innerVersion;
                xmlNode.AppendChild(xmlElement2);
                XmlElement xmlElement3 = xmlDocument.CreateElement("TaxCode");
                xmlElement3.InnerText = taxCard.TaxCode;
                xmlNode.AppendChild(xmlElement3);
                XmlElement xmlElement4 = xmlDocument.CreateElement("TaxCompressCode");
                xmlElement4.InnerText = taxCard.CompressCode;
                xmlNode.AppendChild(xmlElement4);
                XmlElement xmlElement5 = xmlDocument.CreateElement("TaxCardFXBZ");
                xmlElement5.InnerText = taxCard.SQInfo.FXBZ;
                xmlNode.AppendChild(xmlElement5);
                XmlElement xmlElement6 = xmlDocument.CreateElement("TaxCardDHYBZ");
                xmlElement6.InnerText = taxCard.SQInfo.DHYBZ;
                xmlNode.AppendChild(xmlElement6);
                // GetCardClock is called before RetCode is read, so RetCode reflects this clock
                // read.
                DateTime dateTime = taxCard.GetCardClock();
                string text2;
                // A zero RetCode means the clock just read is used, and any other code falls back
                // to TaxClock. Either way the text is 14 digits: a four-digit year, then two
                // digits each for month, day, 24-hour hour, minute and second.
                if (taxCard.RetCode == 0)
                {
                    text2 = dateTime.ToString("yyyyMMddHHmmss");
                }
                else
                {
                    text2 = taxCard.TaxClock.ToString("yyyyMMddHHmmss");
                }
                XmlElement xmlElement7 = xmlDocument.CreateElement("TaxCardTime");
                xmlElement7.InnerText = text2;
                xmlNode.AppendChild(xmlElement7);
                XmlElement xmlElement8 = xmlDocument.CreateElement("Svrbh");
                xmlElement8.InnerText = taxCard.GetHashTaxCode();
                xmlNode.AppendChild(xmlElement8);
                XmlElement xmlElement9 = xmlDocument.CreateElement("TaxTaxCompressCode");
                // Machine is written through ToString, so its text form depends on that member's
                // type.
                xmlElement9.InnerText = taxCard.Machine.ToString();
                xmlNode.AppendChild(xmlElement9);
                XmlElement xmlElement10 = xmlDocument.CreateElement("DeviceVer");
                // Only DriverVersion is taken from the state info returned for the false argument.
                xmlElement10.InnerText = taxCard.GetStateInfo(false).DriverVersion;
                xmlNode.AppendChild(xmlElement10);
                XmlElement xmlElement11 = xmlDocument.CreateElement("InvControlNum");
                xmlElement11.InnerText = taxCard.GetInvControlNum();
                xmlNode.AppendChild(xmlElement11);
                XmlElement xmlElement12 = xmlDocument.CreateElement("HashTaxCompressCode");
                // Carries the same CompressCode value as TaxCompressCode; no hashing is applied to
                // it here.
                xmlElement12.InnerText = taxCard.CompressCode;
                xmlNode.AppendChild(xmlElement12);
                XmlElement xmlElement13 = xmlDocument.CreateElement("RegionCode");
                xmlElement13.InnerText = taxCard.RegionCode;
                xmlNode.AppendChild(xmlElement13);
                XmlElement xmlElement14 = xmlDocument.CreateElement("IsHaveCA");
                // The shared shbg flag is mapped to Y or N.
                if (shbg)
                {
                    xmlElement14.InnerText = "Y";
                }
                else
                {
                    xmlElement14.InnerText = "N";
                }
                xmlNode.AppendChild(xmlElement14);
                // BGInfo is first filled with plain child elements, then its whole content is
                // replaced by encrypted text. It is attached to CompanyInfo only after that
                // encryption.
                XmlElement xmlElement15 = xmlDocument.CreateElement("BGInfo");
                // Child elements are written only when bgxx_number is positive or fpList has
                // entries. Otherwise BGInfo stays empty and its empty content is still encrypted
                // below. fpList must not be null: a null list throws here, the outer catch runs,
                // and the document is returned without BGInfo.
                if (bgxx_number > 0 || fpList.Count > 0)
                {
                    // Each optional field is compared with the empty string only, so a null value
                    // is not skipped by these checks.
                    if ("" != bgxxModel.TaxpayerId)
                    {
                        XmlElement xmlElement19 = xmlDocument.CreateElement("TaxCode");
                        xmlElement19.InnerText = bgxxModel.TaxpayerId;
                        xmlElement15.AppendChild(xmlElement19);
                        // A taxpayer id sets zsbg_ss to Y, but the authority checks further down
                        // can still turn it to N.
                        zsbg_ss = "Y";
                    }
                    if ("" != bgxxModel.TaxpayerName)
                    {
                        XmlElement xmlElement20 = xmlDocument.CreateElement("Nsrmc");
                        xmlElement20.InnerText = bgxxModel.TaxpayerName;
                        xmlElement15.AppendChild(xmlElement20);
                        zsbg_ss = "Y";
                        // In this branch the certificate account affects only ReadZS, not zsbg_ss.
                        string zhex509 = GetUserPinFromName();
                        Logger.Debug("读到的UsbKey证书是：" + zhex509);
                        string uersid = TaxChange.TaxCgUtils.GetCertDetail(zhex509, ClientID, ClientSecret).UserID;
                        Logger.Debug("获取证书中的账户是：" + uersid);
                        // A null or empty UserID clears ReadZS. Nothing in this method sets it
                        // back to true.
                        if (uersid == null || uersid == string.Empty)
                        {
                            Logger.Debug("读到的账户为空，这是个空白证书");
                            ReadZS = false;
                        }
                    }
                    if ("" != bgxxModel.TaxAuthorityCode)
                    {
                        XmlElement xmlElement21 = xmlDocument.CreateElement("Ssswjgdm");
                        xmlElement21.InnerText = bgxxModel.TaxAuthorityCode;
                        xmlElement15.AppendChild(xmlElement21);
                        // bool_ssqk starts as Y, so an empty account leaves the outcome to the
                        // earlier value of zsbg_ss.
                        string bool_ssqk = "Y";
                        string zhex509 = GetUserPinFromName();
                        Logger.Debug("读到的UsbKey证书是：" + zhex509);
                        string uersid = TaxChange.TaxCgUtils.GetCertDetail(zhex509, ClientID, ClientSecret).UserID;
                        Logger.Debug("获取证书中的账户是：" + uersid);
                        if (uersid != null && uersid != string.Empty)
                        {
                            // The text after the first '@' is parsed as an integer code. Without
                            // an '@', IndexOf returns -1 and Substring(0) parses the whole
                            // account. Text that is not numeric makes int.Parse throw, which the
                            // outer catch handles.
                            int atpos = uersid.IndexOf("@");
                            Logger.Debug("账户中@的位置是" + atpos);
                            int acc = int.Parse(uersid.Substring(atpos + 1));
                            Logger.Debug("账户的证书税务局机关代码:" + acc);
                            // The accepted ranges are 500 to 999 inclusive, or 50001 to 99999. For
                            // an account of x@512, atpos is 1 and acc is 512, which gives Y. For
                            // x@50000, acc fails the second range because it requires more than
                            // 50000, and it is above 999, which gives N.
                            if ((acc >= 500 && acc <= 999) || (acc > 50000 && acc <= 99999))
                            {
                                bool_ssqk = "Y";
                            }
                            else
                            {
                                bool_ssqk = "N";
                            }
                            Logger.Debug("最后判断结果是：" + bool_ssqk);
                        }
                        else
                        {
                            Logger.Debug("读到的账户为空，这是个空白证书");
                            ReadZS = false;
                        }
                        // N forces zsbg_ss to N. Y keeps zsbg_ss only if it is already Y, and any
                        // other earlier value becomes N.
                        if (bool_ssqk == "N")
                        {
                            zsbg_ss = "N";//如果证书上的机关代码不对，那么证书不上送
                        }
                        else
                        {
                            if (zsbg_ss == "Y")
                            {
                                zsbg_ss = "Y";
                            }
                            else
                            {
                                zsbg_ss = "N";
                            }

                        }
                    }
                    // This repeats the certificate check for the authority name. When both
                    // authority fields are present, both checks must pass: a failure in either
                    // sets zsbg_ss to N, and the later check cannot raise it back to Y.
                    if ("" != bgxxModel.TaxAuthorityName)
                    {
                        XmlElement xmlElement22 = xmlDocument.CreateElement("Swjgmc");
                        xmlElement22.InnerText = bgxxModel.TaxAuthorityName;
                        xmlElement15.AppendChild(xmlElement22);

                        //证书是否上送
                        string bool_ssqk = "Y";
                        string zhex509 = GetUserPinFromName();
                        Logger.Debug("读到的UsbKey证书是：" + zhex509);
                        string uersid = TaxChange.TaxCgUtils.GetCertDetail(zhex509, ClientID, ClientSecret).UserID;
                        Logger.Debug("获取证书中的账户是：" + uersid);
                        if (uersid != null && uersid != string.Empty)
                        {
                            int atpos = uersid.IndexOf("@");
                            Logger.Debug("账户中@的位置是" + atpos);
                            int acc = int.Parse(uersid.Substring(atpos + 1));
                            Logger.Debug("账户的证书税务局机关代码:" + acc);
                            if ((acc >= 500 && acc <= 999) || (acc > 50000 && acc <= 99999))
                            {
                                bool_ssqk = "Y";
                            }
                            else
                            {
                                bool_ssqk = "N";
                            }
                            Logger.Debug("最后判断结果是：" + bool_ssqk);
                        }
                        else
                        {
                            Logger.Debug("读到的账户为空，这是个空白证书");
                            ReadZS = false;
                        }
                        if (bool_ssqk == "N")
                        {
                            zsbg_ss = "N";//如果证书上的机关代码不对，那么证书不上送
                        }
                        else
                        {
                            if (zsbg_ss == "Y")
                            {
                                zsbg_ss = "Y";
                            }
                            else
                            {
                                zsbg_ss = "N";
                            }

                        }
                    }
                    // The remaining scalar fields are copied in this fixed order, each under the
                    // same non-empty rule.
                    if ("" != bgxxModel.TaxpayerType)
                    {
                        XmlElement xmlElement23 = xmlDocument.CreateElement("Nsrxz");
                        xmlElement23.InnerText = bgxxModel.TaxpayerType;
                        xmlElement15.AppendChild(xmlElement23);
                    }
                    if ("" != bgxxModel.Region)
                    {
                        XmlElement xmlElement24 = xmlDocument.CreateElement("Tdqy");
                        xmlElement24.InnerText = bgxxModel.Region;
                        xmlElement15.AppendChild(xmlElement24);
                    }
                    if ("" != bgxxModel.PilotEnterpriseFlag)
                    {
                        XmlElement xmlElement25 = xmlDocument.CreateElement("Syncpfpqybs");
                        xmlElement25.InnerText = bgxxModel.PilotEnterpriseFlag;
                        xmlElement15.AppendChild(xmlElement25);
                    }
                    if ("" != bgxxModel.SourceEnterpriseFlag)
                    {
                        XmlElement xmlElement26 = xmlDocument.CreateElement("Tlysqybs");
                        xmlElement26.InnerText = bgxxModel.SourceEnterpriseFlag;
                        xmlElement15.AppendChild(xmlElement26);
                    }
                    if ("" != bgxxModel.ElectronicInvoiceFlag)
                    {
                        XmlElement xmlElement27 = xmlDocument.CreateElement("Dzfpbs");
                        xmlElement27.InnerText = bgxxModel.ElectronicInvoiceFlag;
                        xmlElement15.AppendChild(xmlElement27);
                    }
                    if ("" != bgxxModel.GoodsCodeScope)
                    {
                        XmlElement xmlElement28 = xmlDocument.CreateElement("Spbmtsqy");
                        xmlElement28.InnerText = bgxxModel.GoodsCodeScope;
                        xmlElement15.AppendChild(xmlElement28);
                    }
                    if ("" != bgxxModel.EnterpriseType)
                    {
                        XmlElement xmlElement29 = xmlDocument.CreateElement("Qylx");
                        xmlElement29.InnerText = bgxxModel.EnterpriseType;
                        xmlElement15.AppendChild(xmlElement29);
                    }
                    if ("" != bgxxModel.TaxScaleFlagReason)
                    {
                        XmlElement xmlElement30 = xmlDocument.CreateElement("Hyyy");
                        xmlElement30.InnerText = bgxxModel.TaxScaleFlagReason;
                        xmlElement15.AppendChild(xmlElement30);
                    }
                    // hysqxxList_Temp is shared class state, not a parameter. Each entry becomes
                    // one XMLGrpBody holding its code and name.
                    if (hysqxxList_Temp != null && hysqxxList_Temp.Count > 0)
                    {
                        XmlElement xmlElement31 = xmlDocument.CreateElement("Hysqxx");
                        xmlElement15.AppendChild(xmlElement31);
                        for (int j = 0; j < hysqxxList_Temp.Count; j++)
                        {
                            XmlElement XMLGrpBody = xmlDocument.CreateElement("XMLGrpBody");
                            xmlElement31.AppendChild(XMLGrpBody);
                            XmlElement xmlElement32 = xmlDocument.CreateElement("Hysqdm");
                            xmlElement32.InnerText = hysqxxList_Temp[j].HysqCode;
                            XMLGrpBody.AppendChild(xmlElement32);
                            XmlElement xmlElement33 = xmlDocument.CreateElement("Hysqmc");
                            xmlElement33.InnerText = hysqxxList_Temp[j].HysqName;
                            XMLGrpBody.AppendChild(xmlElement33);
                        }
                    }
                    if ("" != bgxxModel.RefinedOilEnterpriseFlag)
                    {
                        XmlElement xmlElement34 = xmlDocument.CreateElement("Cpyqybz");
                        xmlElement34.InnerText = bgxxModel.RefinedOilEnterpriseFlag;
                        xmlElement15.AppendChild(xmlElement34);
                    }
                    if ("" != bgxxModel.RefinedOilStartTime)
                    {
                        XmlElement xmlElement35 = xmlDocument.CreateElement("Cpyqssj");
                        xmlElement35.InnerText = bgxxModel.RefinedOilStartTime;
                        xmlElement15.AppendChild(xmlElement35);
                    }
                    if ("" != bgxxModel.RefinedOilEndTime)
                    {
                        XmlElement xmlElement36 = xmlDocument.CreateElement("Cpyjzsj");
                        xmlElement36.InnerText = bgxxModel.RefinedOilEndTime;
                        xmlElement15.AppendChild(xmlElement36);
                    }
                    // Each FpModel becomes one Jctygzxx element whose four children are written in
                    // a fixed order.
                    if (fpList.Count > 0)
                    {
                        XmlElement xmlElement37 = xmlDocument.CreateElement("JctygzxxList");
                        xmlElement15.AppendChild(xmlElement37);
                        for (int k = 0; k < fpList.Count; k++)
                        {
                            XmlElement xmlElement38 = xmlDocument.CreateElement("Jctygzxx");
                            xmlElement37.AppendChild(xmlElement38);
                            XmlElement xmlElement39 = xmlDocument.CreateElement("Fpzl_dm");
                            xmlElement39.InnerText = fpList[k].InvoiceTypeCode;
                            xmlElement38.AppendChild(xmlElement39);
                            XmlElement xmlElement40 = xmlDocument.CreateElement("Dzzgkpxe");
                            xmlElement40.InnerText = fpList[k].ElectronicCode;
                            xmlElement38.AppendChild(xmlElement40);
                            XmlElement xmlElement41 = xmlDocument.CreateElement("Lxkpsx");
                            xmlElement41.InnerText = fpList[k].BillingSerial;
                            xmlElement38.AppendChild(xmlElement41);
                            XmlElement xmlElement42 = xmlDocument.CreateElement("Lxkpljxe");
                            xmlElement42.InnerText = fpList[k].BillingSequence;
                            xmlElement38.AppendChild(xmlElement42);
                        }
                    }
                }
                // The inner XML of BGInfo is turned into bytes and encrypted with
                // AES_Crypt.Encrypt. Both the key and the IV are built from the same string.
                byte[] bytes = ToolUtil.GetBytes(xmlElement15.InnerXml);
                byte[] key = ToolUtil.GetBytes("AlritecTaxSoftware12312309");
                byte[] iv = ToolUtil.GetBytes("AlritecTaxSoftware12312309");
                byte[] inArray = AES_Crypt.Encrypt(bytes, key, iv);
                // Setting InnerText replaces all child elements with a single text node, so BGInfo
                // carries only the Base64 of the ciphertext.
                xmlElement15.InnerText = Convert.ToBase64String(inArray);
                xmlNode.AppendChild(xmlElement15);

                // The element is created before the try block but appended only when reset data is
                // returned.
                XmlElement xmlElement16 = xmlDocument.CreateElement("RemoteReset");
                try
                {
                    // When remote reset is not supported, only a debug line is logged and no
                    // RemoteReset element is added.
                    if (taxCard.IsRemoteResetTaxCard())
                    {
                        byte[] array2 = taxCard.ApplyRemoteResetTaxCard();
                        xmlElement16.InnerText = Convert.ToBase64String(array2);
                        xmlNode.AppendChild(xmlElement16);
                    }
                    else
                    {
                        Logger.Debug("当前税控板（静态库状态）不支持远程重置。");
                    }
                }
                catch
                {
                    // The message includes taxCard.RetCode as it stands after the failing call.
                    MessageManager.ShowMsgBox("INP-241222", new string[]
                    {
                        string.Concat("错误码：", taxCard.RetCode)
                    });
                    WsbgInfo.WsbgSucessFlag = false;
                    // This is the only path that returns null, so callers must check for null as
                    // well as for WsbgSucessFlag.
                    xmlDocument = null;
                    return xmlDocument;
                }
                XmlElement xmlElement17 = xmlDocument.CreateElement("SQInfo");
                // The SQInfo text comes from GetSQXX and is appended after BGInfo and any
                // RemoteReset element.
                xmlElement17.InnerText = dzdzxxClassDal.GetSQXX();
                xmlNode.AppendChild(xmlElement17);
                XmlElement xmlElement18 = xmlDocument.CreateElement("IsContainCA");
                // IsContainCA carries the final value of zsbg_ss. If the BGInfo branch did not
                // run, it holds whatever value zsbg_ss had before this call.
                xmlElement18.InnerText = zsbg_ss;
                xmlNode.AppendChild(xmlElement18);
            }
            catch (Exception ex)
            {
                // This catch leaves WsbgSucessFlag untouched and does not null the document. The
                // caller therefore gets every element appended before the exception, which can
                // mean no BGInfo, SQInfo or IsContainCA.
                ReadZS = false;
                Logger.Debug("预处理BusinessContact出错！" + ex.ToString());
            }
            return xmlDocument;
        }
    }
}
