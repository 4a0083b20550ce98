/*
 * Turns tax-invoice server responses into stored invoice records, re-checks stored records for
 * read timeouts, and builds the request document that carries this machine's identity.
 * SaveInvoiceResponse decodes a Base64 payload found in a response, reads code, number and status
 * values from the decoded XML and inserts records through invoiceRepository. UpdateInvoiceStatus
 * looks up records by the text of the same tag that GetFirstNodeText reads, and marks overdue ones
 * as failed. The methods share instance fields such as billingMachineNumber, firstValue and
 * branchCode with the rest of this partial class, and exceptions inside their try blocks are
 * logged through FileLogger rather than rethrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.MainForm.UpDown;
using log4net;
using System.Xml;
using TaxCardAccess;
using StringLookup;
using TaxInvoiceSync;
using SqliteDataAccess;
using App.Logging;
using TaxDeviceConfig;
using InvoiceStatusRecords;
using InvoiceStatusActions;
using InvoiceStatusStore;


namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        #region 添加发票任务
        /// <summary>
        /// 添加发票文件
        /// </summary>
        /// <param name="doc">发票文件</param>
        /// <param name="FPSLH">发票授权码</param>
        /// <param name="fplx">发票类型</param>
        public void SaveInvoiceResponse(XmlDocument doc, string FPSLH, string fplx)
        {
            // All work depends on StringTable.IsValid(700); when it returns false the response is
            // ignored and nothing is logged.
            if (StringTable.IsValid(700))
            {
                // A missing argument ends the call silently, so the caller gets no sign that
                // nothing was stored.
                if (doc == null || string.IsNullOrEmpty(FPSLH) || string.IsNullOrEmpty(fplx))
                {
                    return;
                }
                // 存储发票
                InvoiceRecord fp = new InvoiceRecord();
                // Both timestamps start at the same moment; UpdateInvoiceStatus later measures the
                // timeout as the gap between FPSQHRecieveTime and FpUploadTime.
                fp.FpKPJH = billingMachineNumber;
                fp.FpNSRSBH = firstValue;
                fp.FpSBBH = branchCode;
                fp.FPSLH = FPSLH;
                fp.FPStatus = StringTable.GetString(24594);
                fp.FpUploadTime = DateTime.Now.ToString();
                fp.FPSQHRecieveTime = DateTime.Now.ToString();
                fp.ISFpDownFailed = false;
                fp.IsFpUpFailed = false;
                fp.SetSpzFlag(false);
                // The incoming type label is mapped to a numeric type code. A label matching none
                // of the three leaves Fplx unset, and that value still feeds the DZSYH key
                // computed below.
                if (fplx.Equals(StringTable.GetString(40056)))
                {
                    fp.Fplx = 11.ToString();
                }
                else if (fplx.Equals(StringTable.GetString(40066)))
                {
                    fp.Fplx = 12.ToString();
                }
                else if (fplx.Equals(StringTable.GetString(40234)))
                {
                    fp.Fplx = 42.ToString();
                }
                // Invalid Base64, malformed decoded XML or a child node without the name attribute
                // all throw into the catch below, so records inserted before the failure stay
                // stored.
                try
                {
                    XmlNodeList nodelist = doc.GetElementsByTagName(StringTable.GetString(40076));
                    string fpbm = string.Empty;
                    // Only the first node that passes the attribute check is processed: every path
                    // inside that branch ends in a break, so later nodes are never read.
                    for (int k = 0; k < nodelist.Count; k++)
                    {
                        //有发票
                        if (nodelist[k].Attributes[StringTable.GetString(11866)].Value.Equals(StringTable.GetString(39978), StringComparison.CurrentCultureIgnoreCase)
                            && nodelist[k].Attributes[StringTable.GetString(11866)].Value.Equals(StringTable.GetString(39978), StringComparison.CurrentCultureIgnoreCase))
                        {
                            // A missing payload attribute leaves fpbm empty, which ends the scan
                            // at the next check.
                            if (nodelist[k].Attributes[StringTable.GetString(40106)] != null)
                            {
                                fpbm = nodelist[k].Attributes[StringTable.GetString(40106)].Value;
                            }
                            if (string.IsNullOrEmpty(fpbm))
                            {
                                break;
                            }
                            //发票
                            byte[] fpxml = Convert.FromBase64String(fpbm);
                            // Convert.FromBase64String throws FormatException on bad input rather
                            // than returning null, so decoding errors go to the catch instead of
                            // this check.
                            if (fpxml == null || fpxml.Length < 1)
                            {
                                break;
                            }
                            //解码
                            string fp_string = ToolUtil.GetString(fpxml);
                            //发票
                            XmlDocument fpdoc = new XmlDocument();
                            fpdoc.LoadXml(fp_string);
                            // Each matching element of the decoded document is treated as one
                            // invoice whose children are told apart by their name attribute.
                            XmlNodeList fpdoc_sublist = fpdoc.GetElementsByTagName(StringTable.GetString(43356));
                            if (fpdoc_sublist != null && fpdoc_sublist.Count >= 1)
                            {
                                for (int j = 0; j < fpdoc_sublist.Count; j++)
                                {
                                    XmlNodeList sublist = fpdoc_sublist[j].ChildNodes;
                                    if (sublist != null && sublist.Count >= 1)
                                    {
                                        for (int i = 0; i < sublist.Count; i++)
                                        {
                                            // ischeck is reset for each child, so a record can
                                            // only be saved on the child that carries the status
                                            // value. Code and number persist across children and
                                            // elements until a save clears them, so they must
                                            // appear at or before that child.
                                            bool ischeck = false;
                                            if (sublist[i].Attributes[StringTable.GetString(11866)].Value.Equals(StringTable.GetString(43382), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                fp.FPDM = sublist[i].InnerText;
                                            }
                                            if (sublist[i].Attributes[StringTable.GetString(11866)].Value.Equals(StringTable.GetString(43394), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                fp.FPNO = sublist[i].InnerText;
                                            }
                                            if (sublist[i].Attributes[StringTable.GetString(11866)].Value.Equals(StringTable.GetString(43710), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                // Either of two status texts sets ZFBZ to false; any
                                                // other text, including an empty one, sets it to
                                                // true. ZFBZ is not cleared after a save, so it
                                                // carries over to the next element.
                                                if (sublist[i].InnerText.Equals(StringTable.GetString(2132)) || sublist[i].InnerText.Equals(StringTable.GetString(2850)))
                                                {
                                                    fp.ZFBZ = false;
                                                }
                                                else
                                                {
                                                    fp.ZFBZ = true;
                                                }
                                                ischeck = true;
                                            }
                                            //判断发票 发票代码或号码
                                            if (!string.IsNullOrEmpty(fp.FPDM) && !string.IsNullOrEmpty(fp.FPNO) && ischeck)
                                            {
                                                // DZSYH is derived from number, code and type
                                                // through codeCalculator. After the insert, code,
                                                // number and key are cleared so the next element
                                                // starts fresh, while identity, status and ZFBZ are
                                                // reused from the same object.
                                                fp.DZSYH = codeCalculator.GetStringByKey(fp.FPNO, fp.FPDM, fp.Fplx);
                                                invoiceRepository.SaveInvoiceRecord(fp, RecordAction.Insert);
                                                fp.FPNO = string.Empty;
                                                fp.FPDM = string.Empty;
                                                fp.DZSYH = string.Empty;
                                                // Once a record is saved, the remaining children of
                                                // that element are skipped.
                                                break;
                                            }
                                        }
                                    }
                                }
                                // After all decoded elements are handled, the scan of response
                                // nodes stops.
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    FileLogger.LogSafe(StringTable.GetString(47050) + ex.ToString());
                }
            }
        }
        #endregion


        #region 更新发票任务
        /// <summary>
        /// 更新发票状态 --- 超时时返回结果
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public string UpdateInvoiceStatus(XmlDocument doc)
        {
            // The result stays empty unless at least one matching record is found to have timed
            // out.
            string ret = string.Empty;
            if (doc == null)
            {
                return ret;
            }
            // The XmlNodeList indexer returns null when no such element exists, so the null check
            // below covers a missing tag.
            XmlNode fpmsg = doc.GetElementsByTagName(StringTable.GetString(26642))[0];
            if (fpmsg == null)
            {
                return ret;
            }
            string sqm = fpmsg.InnerText;
            //校验
            try
            {
                //查询授权码是否存在
                DataTable addfptable;
                // RowFilter is shared state on the table's default view. Filtering, copying and
                // resetting therefore happen under one lock; without the reset, later users of the
                // view would still see only the filtered rows.
                lock (DataStore.InvoiceTable)
                {
                    // Single quotes are doubled so the value fits inside a quoted filter literal;
                    // for example, a'b becomes a''b.
                    DataStore.InvoiceTable.DefaultView.RowFilter = StringTable.GetString(44736) + sqm.Replace("'", "''") + StringTable.GetString(2316);
                    // ToTable(true, ...) keeps only distinct rows over the three columns, so
                    // duplicate rows for the same invoice are visited once.
                    addfptable = DataStore.InvoiceTable.DefaultView.ToTable(true, new string[] { StringTable.GetString(44754), StringTable.GetString(25878), StringTable.GetString(44766) });
                    DataStore.InvoiceTable.DefaultView.RowFilter = "";
                }
                if (addfptable == null || addfptable.Rows.Count < 1)
                {
                    return ret;
                }
                InvoiceRecord fp = new InvoiceRecord();
                TaxCardRepository yu = new TaxCardRepository();
                for (int k = 0; k < addfptable.Rows.Count; k++)
                {
                    // fp is replaced by the lookup result on each pass and is null when nothing
                    // was found, so it is recreated before the columns are assigned.
                    if (fp == null)
                    {
                        fp = new InvoiceRecord();
                    }
                    fp.FPNO = addfptable.Rows[k][StringTable.GetString(44754)].ToString();
                    fp.FPDM = addfptable.Rows[k][StringTable.GetString(25878)].ToString();
                    fp.Fplx = addfptable.Rows[k][StringTable.GetString(44766)].ToString();
                    // The lookup uses only number and code; the record it returns is the one that
                    // gets updated.
                    fp = invoiceRepository.FindInvoiceRecord(DataStore.InvoiceTable, fp.FPNO, fp.FPDM);
                    if (fp != null)
                    {
                        // The receive time is overwritten on every check, so the elapsed time
                        // grows with each call until it reaches the limit. Both timestamps are
                        // written with DateTime.ToString and read back with DateTime.Parse under
                        // the current culture; a parse failure goes to the catch.
                        fp.FPSQHRecieveTime = DateTime.Now.ToString();
                        FileLogger.LogMessage(StringTable.GetString(47094) + fp.FPSQHRecieveTime + StringTable.GetString(47176) + fp.FpUploadTime);
                        // Elapsed time is measured in whole minutes against ReadTimeoutMinutes.
                        // For example, an upload at 10:00 checked at 10:05 gives 5, which is
                        // marked failed if the setting is 5 or less.
                        if ((DateTime.Parse(fp.FPSQHRecieveTime) - DateTime.Parse(fp.FpUploadTime)).TotalMinutes >= RuntimeSettings.ReadTimeoutMinutes)
                        {
                            fp.ISFpDownFailed = true;
                            fp.FPStatus = StringTable.GetString(2132);
                            fp.SetSpzFlag(false);
                            ret = StringTable.GetString(2850);
                        }
                        // The record is updated whether or not it timed out, so the new receive
                        // time is always saved.
                        invoiceRepository.SaveInvoiceRecord(fp, RecordAction.Update);
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(47212) + ex.ToString());
            }
            return ret;
        }

        #endregion

        #region 开发票

        /// <summary>
        /// 开票文件-添加头部
        /// </summary>
        /// <returns></returns>
        public XmlDocument BuildRequestXml()
        {
            //创建文件
            XmlDocument doc = new XmlDocument();
            SQXXLIST fpdoc=new SQXXLIST();
            try
            {
                //创建xml声明语句
                doc.AppendChild(doc.CreateXmlDeclaration(StringTable.GetString(17050), StringTable.GetString(5642), ""));

                //添加根元素
                XmlNode fpRoot = doc.CreateNode(XmlNodeType.Element, StringTable.GetString(27998), "");
                doc.AppendChild(fpRoot);

                //添加其他元素
                XmlNode fpmain = doc.CreateNode(XmlNodeType.Element, StringTable.GetString(26940), "");
                fpRoot.AppendChild(fpmain);

                XmlElement nsrsbh = doc.CreateElement(StringTable.GetString(28052));
                nsrsbh.InnerText = firstValue;
                fpmain.AppendChild(nsrsbh);

                //添加开票机号
                XmlElement kpjh = doc.CreateElement(StringTable.GetString(28068));
                kpjh.InnerText = billingMachineNumber;
                fpmain.AppendChild(kpjh);

                XmlElement sbbh = doc.CreateElement(StringTable.GetString(28080));
                sbbh.InnerText = branchCode;
                fpmain.AppendChild(sbbh);

                XmlElement extra = doc.CreateElement(StringTable.GetString(30336));
                extra.InnerText = extraData;
                fpmain.AppendChild(extra);

                XmlElement venderid = doc.CreateElement(StringTable.GetString(30426));
                // The hashed tax code and the SQXX value come from the taxCard and
                // electronicInvoiceData fields.
                venderid.InnerText = taxCard.GetHashTaxCode();
                fpmain.AppendChild(venderid);

                XmlElement strSQXXCL1 = doc.CreateElement(StringTable.GetString(30510));
                strSQXXCL1.InnerText = electronicInvoiceData.GetSQXX();
                fpmain.AppendChild(strSQXXCL1);

                // The two extra elements are added only when logging is enabled; the second one is
                // left empty.
                if (RuntimeSettings.IsLoggingEnabled)
                {
                    SqliteQueryService info = new SqliteQueryService();
                    XmlElement UpInfo = doc.CreateElement(StringTable.GetString(42898));
                    UpInfo.InnerText = info.GetStringValue();
                    fpmain.AppendChild(UpInfo);

                    XmlElement FpMorInfo = doc.CreateElement(StringTable.GetString(40934));
                    fpmain.AppendChild(FpMorInfo);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the partly built document is still
                // returned, so it may lack the elements that follow the failing step.
                FileLogger.LogSafe(StringTable.GetString(47246) + ex.Message);
            }
            return doc;
        }

        /// <summary>
        /// 返回上传数据中指定节点的值
        /// </summary>
        /// <param name="doc">上传XML文件</param>
        public string GetFirstNodeText(XmlDocument doc)
        {
            string ret = string.Empty;
            if (doc == null)
            {
                return ret;
            }
            try
            {
                // This reads the same tag that UpdateInvoiceStatus uses and returns the text of
                // its first occurrence. The result is empty when the document is null, the tag is
                // absent or an exception is caught.
                XmlNodeList nodelists = doc.GetElementsByTagName(StringTable.GetString(26642));
                if (nodelists == null || nodelists.Count < 1)
                {
                    return ret;
                }
                ret = nodelists[0].InnerText;
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(StringTable.GetString(47288) + ex.ToString());
            }
            return ret;
        }

        #endregion
    }
}
