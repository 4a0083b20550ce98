/*
 * Helpers of the invoice XML handler that decode Base64 payloads from XML, read node text, look up
 * codes, import invoice rows and update the local SQLite invoice-type table. ImportInvoiceRecords
 * turns each row found for a serial number into an invoice record and saves it through
 * invoiceRepository, using the same numeric type codes that GetInvoiceTypeCode gives for enum
 * values. SaveInvoiceRecord and UpdateInvoiceStatus both update yhp_impfpzl through
 * GetInvoiceTypeCode, setting zt or yzt respectively. ResolveAllNames flags each row by calling
 * ResolveInvoiceName, which falls back to SelectMatchingRowValue. Most methods catch their own
 * exceptions, log them and return a default instead of rethrowing.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using System.Collections.Generic;

using TaxCardAccess;
using App.Logging;
using InvoiceStatusRecords;
using InvoiceStatusActions;

using Alritec.FTaxBase;
using Alritec.Framework.Dao;


namespace InvoiceXml
{

    internal partial class InvoiceXmlHandler
    {
        /// <summary>
        /// 从XML中取出Base64编码的内容并解码
        /// </summary>
        /// <param name="sfxml">XML文本</param>
        /// <returns>解码后的内容</returns>
        public String DecodeXmlPayload(string sfxml)
        {
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the input are not fetched
            // while loading.
            xDoc.XmlResolver = null;
            string rl = "";
            try
            {
                xDoc.LoadXml(sfxml);
                // Only the first Base64_Sfxml element is decoded. If there is none, the list
                // indexer returns null and reading InnerText throws; the catch logs it and the
                // method returns "", as it does for malformed XML or bad Base64.
                XmlNodeList xmlSfxml = xDoc.GetElementsByTagName("Base64_Sfxml");
                rl = Alritec.Framework.Plugin.Core.Util.ToolUtil.GetString(Alritec.Framework.Plugin.Core.Util.ToolUtil.FromBase64String(xmlSfxml[0].InnerText));

            }
            catch (Exception ex)
            {
                FileLogger.LogSafe(("SfxmlToFpPlat错误：") + ex.ToString());
            }
            return rl;
        }

        private string TrimTrailingSuffix(string strxml)
        {
            //去掉字符串后两位");
            while (strxml.EndsWith("\");"))
            {
                // Each pass removes two characters although the matched suffix has three, so
                // "abc\");" becomes "abc\"", which no longer matches, and the loop stops after one
                // pass.
                strxml = strxml.Substring(0, strxml.Length - 2);
            }
            return strxml;
        }

        private string RemoveLastTwoChars(string strtemp)
        {
            // Length 3 or more loses two characters ("abc" gives "a"); null, empty and strings of
            // one or two characters all give "".
            if (strtemp != null && strtemp.Length > 2)
            {
                strtemp = strtemp.Substring(0, strtemp.Length - 2);
            }
            else
            {
                strtemp = "";
            }
            return strtemp;
        }

        private string ResolveInvoiceName(string strID, List<Dictionary<String, Object>> jsondata, DataTable dt)
        {
            // Returns "Y" as soon as any entry's bzdm equals strID. If an entry lacks a bzdm key,
            // the lookup throws, the catch logs it and the table lookup below decides the result.
            // ResolveAllNames passes null here, so its calls always go straight to the table.
            if (strID != "" && jsondata != null && jsondata.Count >= 1)
            {
                try
                {
                    for (int i = 0; i < jsondata.Count; i++)
                    {
                        if (strID == jsondata[i]["bzdm"].ToString())
                        {
                            return "Y";
                        }
                    }
                }
                catch (Exception e)
                {
                    FileLogger.LogSafe("错误信息BzdmTOJm" + e.ToString());
                }
                return SelectMatchingRowValue(strID, dt);
            }
            else
            {
                return SelectMatchingRowValue(strID, dt);
            }
        }

        private string SelectMatchingRowValue(string strID, DataTable dt)
        {
            if (strID != null && strID != "" && dt != null && dt.Rows.Count >= 1)
            {
                try
                {
                    // Single quotes are doubled so the id stays one literal in the DataTable
                    // filter: O'Neil becomes MCZSHZSSLBM='O''Neil'.
                    DataRow[] rowsjgbm = dt.Select("MCZSHZSSLBM='" + strID.Replace("'", "''") + "'");
                    if (rowsjgbm != null && rowsjgbm.Length > 0)
                    {
                        return "Y";
                    }
                }
                catch (Exception e)
                {
                    FileLogger.LogSafe("错误信息GetSprice" + e.ToString());
                }
                // "N" covers no matching row, an empty or null id, an empty table and a failed
                // Select.
                return "N";
            }
            else
            {
                return "N";
            }
        }

        private List<Dictionary<String, Object>> ResolveAllNames(List<Dictionary<String, Object>> jsondata)
        {
            SqliteDataAccess.SqliteQueryService getinvoice = new SqliteDataAccess.SqliteQueryService();
            // The table is read once and shared by every row's lookup.
            DataTable dts = getinvoice.QueryDataTable();
            try
            {
                for (int i = 0; i < jsondata.Count; i++)
                {
                    // Each row's bzdm is looked up in the SQLite table. One failing row stops the
                    // loop, and the rows after it keep no Flag.
                    jsondata[i]["Flag"] = ResolveInvoiceName(jsondata[i]["bzdm"].ToString(), null, dts);
                }
            }
            catch (Exception e)
            {
                FileLogger.LogSafe("错误信息JC" + e.ToString());
            }
            return jsondata;
        }

        public void ImportInvoiceRecords(string fpqqlsh)
        {
            // Only an empty string skips the import.
            if (fpqqlsh != "") //执行多张解析
            {
                FileLogger.LogMessage("Alritec.Fwkp.Print InvoiceLst" + fpqqlsh);
                try
                {
                    TaxCardRepository Fplxdm = new TaxCardRepository();

                    //根据流水号查询相关记录
                    DataTable dt = Fplxdm.QueryDataTable(fpqqlsh);
                    if (dt != null && dt.Rows.Count >= 1)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            InvoiceRecord print = new InvoiceRecord();
                            print.DZSYH = dr["Dzsyh"].ToString();
                            print.FPDM = dr["Fpdm"].ToString();
                            print.FpKPJH = dr["Kpjh"].ToString();
                            // Type names map to the same codes GetInvoiceTypeCode returns: 2, 0,
                            // 11, 12, 51 and 41. Any other name is stored unchanged as the type.
                            if (dr["Fpzl"].ToString() == "增值税普通发票")
                            {
                                print.Fplx = 2.ToString();
                            }
                            else if (dr["Fpzl"].ToString() == "增值税专用发票")
                            {
                                print.Fplx = 0.ToString();
                            }
                            else if (dr["Fpzl"].ToString() == "货物运输业")
                            {
                                print.Fplx = 11.ToString();
                            }
                            else if (dr["Fpzl"].ToString() == "货物运输业增值税专用发票")
                            {
                                print.Fplx = 12.ToString();
                            }
                            else if (dr["Fpzl"].ToString() == "解缆发票")
                            {
                                print.Fplx = 51.ToString();
                            }
                            else if (dr["Fpzl"].ToString() == "机动车")
                            {
                                print.Fplx = 41.ToString();
                            }
                            else
                            {
                                print.Fplx = dr["Fpzl"].ToString();
                            }
                            print.FPNO = dr["Fphm"].ToString();
                            // firstValue and branchCode are fields of this class and are copied
                            // into every record.
                            print.FpNSRSBH = firstValue;
                            print.FpSBBH = branchCode;
                            print.FPSLH = fpqqlsh;
                            print.FPSQHRecieveTime = System.DateTime.Now.ToString();
                            print.FPStatus = "发票待打印";
                            print.FpUploadTime = dr["UpdDate"].ToString();
                            // SetSpzFlag(true) is called before the failure flags and ZFBZ are set.
                            // The record is saved through invoiceRepository afterwards with all
                            // fields filled in.
                            print.SetSpzFlag(true);
                            print.ISFpDownFailed = false;
                            print.IsFpUpFailed = false;
                            // Besides "Y" and "N", Convert.ToBoolean accepts "True"/"False" in any
                            // case or a boolean value. Other text throws FormatException, which
                            // the outer catch logs. That ends the loop, so rows before it stay
                            // saved and rows after it are not imported.
                            if (dr["Zfbz"].ToString() == "Y")
                            {
                                print.ZFBZ = true;
                            }
                            else
                                if (dr["Zfbz"].ToString() == "N")
                                {
                                    print.ZFBZ = false;
                                }
                                else
                                {
                                    print.ZFBZ = Convert.ToBoolean(dr["Zfbz"]);
                                }

                            invoiceRepository.SaveInvoiceRecord(print, RecordAction.Insert);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FileLogger.LogSafe("*****DC1118--001*****错误!Print" + ex.ToString());
                }
            }
        }

        private string ExtractNodeText(XmlNode xNode)
        {
            if (xNode == null)
            {
                // A null node gives "" rather than throwing.
                return "";
            }
            else if (xNode.InnerText.IndexOf("<![CDATA[") > -1)
            {
                // The text between the 9-character "<![CDATA[" prefix and "]]>". If "]]>" is
                // missing, IndexOf returns -1, the length goes negative and Substring throws.
                return xNode.InnerText.Substring(xNode.InnerText.IndexOf("<![CDATA[") + 9, xNode.InnerText.IndexOf("]]>") - xNode.InnerText.IndexOf("<![CDATA[") - 9);
            }
            else
            {
                return xNode.InnerText;
            }
        }

        private void ShowServiceStatusMessage(List<string> strList, bool nullisok)
        {
            // The list's contents are not read; only whether it has entries decides whether the
            // service is queried.
            if (strList == null || strList.Count < 1)
            {
                return;
            }
            Dictionary<string, bool> dicFpStatus = new Dictionary<string, bool>();
            try
            {
                String str = "";
                object[] args = new object[0];
                // The public service returns a dictionary of flags as its first result. A missing
                // key or a result of another type throws, and the catch logs it without showing
                // anything.
                object[] objs = Alritec.Framework.Plugin.Core.Service.ServiceFactory.InvokePubService("ServiceFpClear", args);
                dicFpStatus = objs[0] as Dictionary<string, bool>;
                bool xzisok = dicFpStatus["Xz_issuccess"];
                bool uploadisok = dicFpStatus["Yzx_issuccess"];
                bool unupload = dicFpStatus["Wsc_success"];
                if (uploadisok || xzisok || unupload)
                {
                    str += "存在未处理的发票数据；";
                    str += "\r\n";
                }

                if (str != "")
                {
                    // Whenever any of the three flags is true, the collected text is replaced by
                    // this single message. It is shown only when nullisok is false.
                    str = "线下导入失败，请使用专用工具导入！";
                    if (!nullisok)
                        Alritec.Framework.Plugin.Core.MessageBoxHelper.Show(str);
                }
            }
            catch (Exception e)
            {
                FileLogger.LogSafe("onlineDownLoadErrPrint：" + e.ToString());
            }
        }

        private bool IsVersionAtMost(string strfirst, string strlast)
        {
            bool rtn = false;
            string Apciteacher = "";
            string Spciteacher = "";
            string Strs = "";
            string Strs1 = "";
            // Each version is split at the first ▲ into a major and a minor part; without ▲, the
            // minor part is "".
            if (strfirst.Contains("▲"))
            {
                Strs = strfirst.Substring(0, strfirst.IndexOf("▲"));
                Strs1 = strfirst.Substring(strfirst.IndexOf("▲") + 1, strfirst.Length - strfirst.IndexOf("▲") - 1);
            }
            else
            {
                Strs = strfirst;
                Strs1 = "";
            }
            if (strlast.Contains("▲"))
            {
                Apciteacher = strlast.Substring(0, strlast.IndexOf("▲"));
                Spciteacher = strlast.Substring(strlast.IndexOf("▲") + 1, strlast.Length - strlast.IndexOf("▲") - 1);
            }
            else
            {
                Apciteacher = strlast;
                Spciteacher = "";
            }
            // True when the first major is smaller, or the majors are equal and the first minor is
            // not larger. Example: "3▲5" against "3▲7" gives 0 and then -2, so true. Non-numeric
            // parts make int.Parse throw FormatException, which is not caught here. An empty minor
            // part only throws when the majors are equal.
            if ((int.Parse(Strs) - int.Parse(Apciteacher)) < 0)
            {
                rtn = true;
            }
            else
            {
                if ((int.Parse(Strs) - int.Parse(Apciteacher)) == 0 && (int.Parse(Strs1) - int.Parse(Spciteacher)) <= 0)
                {
                    rtn = true;
                }
            }
            return rtn;
        }

        private Alritec.Fwkp.BusinessObject.InvoiceRecord QueryInvoiceInfo(string fpdm, int fphm, string strkpsj, string mm, DateTime dekpsj)
        {
            Alritec.Fwkp.BusinessObject.InvoiceRecord newInvoice = new Alritec.Fwkp.BusinessObject.InvoiceRecord();
            InvDetail invoice = taxCard.QueryInvInfo(fpdm, fphm, strkpsj, mm, dekpsj);
            // RetCode on taxCard is read after the query and is the only failure test. Any nonzero
            // value logs both codes and returns null, so callers must check for null.
            if (taxCard.RetCode != 0)
            {
                FileLogger.LogMessage("查询发票信息失败！ " + "ErrCode" + taxCard.ErrCode + ",RetCode" + taxCard.RetCode);
                return null;
            }
            else
            {
                newInvoice.RepairInv(invoice, -1);
                return newInvoice;
            }
        }

        private void SaveInvoiceRecord(int fpzllx, string fpzldm, Alritec.Fwkp.BusinessObject.InvoiceType2 fpLx)
        {
            // Updates existing rows only. If no row matches fpqlb and the mapped type code,
            // nothing is changed or logged, and no row is inserted.
            IBaseDAO baseDao = BaseDAOFactory.GetBaseDAOSQLite();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string strFplx = GetInvoiceTypeCode(fpLx);
            parameters.Add("fpqlb", fpzllx);
            parameters.Add("fpzldm", fpzldm);
            parameters.Add("fplx", strFplx);
            parameters.Add("zt", 2);
            // zhxgsj takes the MaxCacheEntries runtime setting here, unlike UpdateInvoiceStatus,
            // which writes a timestamp.
            parameters.Add("zhxgsj", TaxDeviceConfig.RuntimeSettings.MaxCacheEntries);
            try
            {
                if ((baseDao.updateSQL("UPDATE yhp_impfpzl SET fpzldm=@fpzldm,zt=@zt,zhxgsj=@zhxgsj WHERE fpqlb=@fpqlb AND fplx=@fplx", parameters) > 0))
                {
                    // fpqlb is zero-padded to eight digits only in the log text: 123 is logged as
                    // 00000123.
                    FileLogger.LogMessage("修改发票种类号码区成功！fpqlb=" + parameters["fpqlb"].ToString().PadLeft(8, '0') + ",fpzldm=" + parameters["fpzldm"].ToString() + ",zt=" + parameters["zt"].ToString() + ",zhxgsj=" + parameters["zhxgsj"].ToString());

                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("发票种类号码区表操作失败！" + ex.ToString());
            }
        }

        private string GetInvoiceTypeCode(Alritec.Fwkp.BusinessObject.InvoiceType2 fplx)
        {
            string strFplx;
            // The enum value's name is compared ignoring case, so ZP and PTFP both give "2". An
            // unlisted value passes through as its own name.
            if (fplx.ToString().Equals("ZP", StringComparison.CurrentCultureIgnoreCase))
            {
                strFplx = "2";
            }
            else if (fplx.ToString().Equals("ZZS", StringComparison.CurrentCultureIgnoreCase))
            {
                strFplx = "0";
            }
            else if (fplx.ToString().Equals("HY", StringComparison.CurrentCultureIgnoreCase))
            {
                strFplx = "11";
            }
            else if (fplx.ToString().Equals("HYZYFP", StringComparison.CurrentCultureIgnoreCase))
            {
                strFplx = "12";
            }
            else if (fplx.ToString().Equals("PTFP", StringComparison.CurrentCultureIgnoreCase))
            {
                strFplx = "2";
            }
            else if (fplx.ToString().Equals("JSP", StringComparison.CurrentCultureIgnoreCase))
            {
                strFplx = "51";
            }
            else if (fplx.ToString().Equals("DJPFP", StringComparison.CurrentCultureIgnoreCase))
            {
                strFplx = "41";
            }
            else
            {
                strFplx = fplx.ToString();
            }
            return strFplx;
        }

        private void UpdateInvoiceStatus(int fpzllx, string fpzldm, Alritec.Fwkp.BusinessObject.InvoiceType2 fpLx, string strFpLXName)
        {
            IBaseDAO baseDao = BaseDAOFactory.GetBaseDAOSQLite();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string strFplx = GetInvoiceTypeCode(fpLx);
            parameters.Add("fplx", strFplx);
            parameters.Add("fpzldm", fpzldm);
            parameters.Add("fpqlb", fpzllx);
            parameters.Add("yzt", 2);
            // Stored as the bracketed time in yyyy-MM-dd HH:mm:ss form followed by the type name.
            // This method sets yzt, while SaveInvoiceRecord sets zt.
            parameters.Add("zhxgsj", "[" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]" + strFpLXName);
            try
            {
                if (baseDao.updateSQL("update yhp_impfpzl set fpzldm=@fpzldm,yzt=@yzt,zhxgsj=@zhxgsj where fplx=@fplx and fpqlb=@fpqlb", parameters) > 0)
                {
                    FileLogger.LogMessage("修改发票种类号码区成功！" + strFpLXName);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("修改发票种类号码区失败！" + ex.ToString());
            }
        }

        private bool EncodingRoundTripMatches(string strfirst, string strlast)
        {
            // Encoding to UTF-8 and decoding back returns the same text for well-formed strings,
            // so the result is usually plain ordinal equality with strlast. Unpaired surrogates
            // come back as U+FFFD and then fail to match. A null strfirst makes GetBytes throw.
            byte[] strsrc = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(strfirst);
            string jmstrfirst = System.Text.Encoding.GetEncoding("UTF-8").GetString(strsrc);
            return jmstrfirst == strlast;
        }
    }
}
