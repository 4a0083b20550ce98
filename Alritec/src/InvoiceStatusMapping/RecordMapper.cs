/*
 * Converts invoice rows from a DataTable into string-keyed dictionaries of several shapes, and
 * applies a mapped dictionary back to the stored invoice records. Three converters copy the FPHM,
 * FPHXZ, SZE, FPZT and isUse columns under short keys. They differ in whether HM_Num is parsed to
 * an int and in how HM is filled. ToLookupDictionary also resolves an FPDM value by searching one
 * of two shared lists in RuntimeSettings, chosen by its mode argument. SaveRecord finds the stored
 * record by padded number and FPHXZ, then either flags and updates it or deletes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using App.Logging;
using TaxDeviceConfig;
using TaxInvoiceSync;
using InvoiceStatusActions;
using InvoiceStatusRecords;
using InvoiceStatusStore;

namespace InvoiceStatusMapping
{
    /// <summary>
    /// Holds no fields; each method builds its result anew and reads shared lists only through
    /// RuntimeSettings.
    /// </summary>
    class RecordMapper
    {
        /// <summary>
        /// 将数据转换成字典类型
        /// </summary>
        public Dictionary<string, object> ToRecordDictionary(DataRow fpjs)
        {
            // A null row yields null rather than an empty dictionary; SaveRecord returns early on
            // either null or empty input.
            if (fpjs == null) { return null; }
                FileLogger.LogMessage("发票代码:" + fpjs["FPHXZ"].ToString() + "发票号码:" + fpjs["FPHM"].ToString() + "发票种类:" + fpjs["FPZT"].ToString() + "发票状态:" + fpjs["FPZL_DM"].ToString());
            Dictionary<string, object> djson = new Dictionary<string, object>();
            // When FPZL_DM is "02" the HM key gets a fixed constant instead of the column value.
            // Every other type code is copied as is, so HM holds a string in one case and the raw
            // column object in the other.
            if (fpjs["FPZL_DM"].ToString() == "02")
            {
                djson.Add("HM", "2017041820070000");
            }
            else
            {
                djson.Add("HM", fpjs["FPZL_DM"]);
            }

            // Int32.Parse drops leading zeros, so FPHM "00001234" becomes 1234. A non-numeric or
            // out-of-range number throws here, and this method does not catch it.
            djson.Add("HM_Num", Int32.Parse(fpjs["FPHM"].ToString()));
            djson.Add("FPHXZ", fpjs["FPHXZ"]);
            djson.Add("SL", fpjs["SZE"]);

            string fpzt = string.Empty;
            // Case-insensitive matching turns known status codes into their upper-case spelling,
            // e.g. "ewm" becomes "EWM". Unmatched values, including empty ones, pass through
            // unchanged.
            if (fpjs["FPZT"].ToString().Equals("0", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "0";
            }
            else if (fpjs["FPZT"].ToString().Equals("1", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "1";
            }
            else if (fpjs["FPZT"].ToString().Equals("2", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "2";
            }
            else if (fpjs["FPZT"].ToString().Equals("3", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "3";
            }
            else if (fpjs["FPZT"].ToString().Equals("HM", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "HM";
            }
            else if (fpjs["FPZT"].ToString().Equals("EWM", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "EWM";
            }
            else if (fpjs["FPZT"].ToString().Equals("GP", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "GP";
            }
            else
            {
                fpzt = fpjs["FPZT"].ToString();
            }

            djson.Add("ZT", fpzt);

            string LB = string.Empty;
            // Convert.ToBoolean accepts a bool or the text "True"/"False"; DBNull or other text
            // throws. The flag is stored as one of two fixed labels, not as a bool.
            if (Convert.ToBoolean(fpjs["isUse"]))
            {
                LB = "用过";
            }
            else
            {
                LB = "未用";
            }
            djson.Add("isUse", LB);

            return djson;
        }

        /// <summary>
        /// 将数据转换成字典类型
        /// </summary>
        public Dictionary<string, object> ToSummaryDictionary(DataRow fpjs)
        {
            if (fpjs == null) { return null; }

            Dictionary<string, object> djson = new Dictionary<string, object>();
            djson.Add("FPHXZ", fpjs["FPHXZ"]);
            // Both the parsed int and the original FPHM text are kept, so the zero-padded form
            // stays available alongside the numeric one.
            djson.Add("HM_Num", Int32.Parse(fpjs["FPHM"].ToString()));
            djson.Add("FPHM", fpjs["FPHM"]);
            djson.Add("SL", fpjs["SZE"]);
            string fpzt = string.Empty;
            if (fpjs["FPZT"].ToString().Equals("0", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "0";
            }
            else if (fpjs["FPZT"].ToString().Equals("1", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "1";
            }
            else if (fpjs["FPZT"].ToString().Equals("2", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "2";
            }
            else if (fpjs["FPZT"].ToString().Equals("3", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "3";
            }
            else if (fpjs["FPZT"].ToString().Equals("HM", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "HM";
            }
            else if (fpjs["FPZT"].ToString().Equals("EWM", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "EWM";
            }
            else if (fpjs["FPZT"].ToString().Equals("GP", StringComparison.CurrentCultureIgnoreCase))
            {
                fpzt = "GP";
            }
            else
            {
                fpzt = fpjs["FPZT"].ToString();
            }
            djson.Add("ZT", fpzt);
            string LB = string.Empty;
            if (Convert.ToBoolean(fpjs["isUse"]))
            {
                LB = "用过";
            }
            else
            {
                LB = "未用";
            }
            djson.Add("isUse", LB);
            return djson;
        }

        /// <summary>
        /// 将数据转换成字典类型
        /// </summary>
        public Dictionary<string, object> ToCompactDictionary(DataRow fpjs)
        {
            // Nothing is parsed here. HM_Num stays as text with any leading zeros and ZT is the
            // raw FPZT text, so this form cannot fail on a non-numeric number.
            if (fpjs == null) { return null; }
            Dictionary<string, object> djson = new Dictionary<string, object>();
            djson.Add("HM_Num", fpjs["FPHM"].ToString());
            djson.Add("FPHXZ", fpjs["FPHXZ"]);
            djson.Add("HM", fpjs["FPZL_DM"]);
            djson.Add("SL", fpjs["SZE"]);
            djson.Add("ZT", fpjs["FPZT"].ToString());
            string LB = string.Empty;
            if (Convert.ToBoolean(fpjs["isUse"]))
            {
                LB = "用过";
            }
            else
            {
                LB = "未用";
            }
            djson.Add("isUse", LB);
            return djson;
        }

        /// <summary>
        /// 保存操作报文数据
        /// </summary>
        public void SaveRecord(Dictionary<string, object> json)
        {
            // Requires the HM_Num, FPHXZ and HM keys; a missing key throws KeyNotFoundException.
            if (json == null || json.Count < 1) { return; }

            InvoiceManager invOldDao = new InvoiceManager();
            // The number is left-padded to eight digits before the lookup, e.g. HM_Num 1234 is
            // looked up as "00001234". When no record matches, nothing is changed.
            InvoiceRecord invOld = invOldDao.FindInvoiceRecord(DataStore.InvoiceTable, json["HM_Num"].ToString().PadLeft(8, '0'), json["FPHXZ"].ToString());
            if (invOld == null) { return; }
            // Only an HM value of exactly "HM" (case-sensitive) flags and updates the record.
            // Every other value deletes it, including the fixed constant that ToRecordDictionary
            // sets for type "02".
            if (json["HM"].ToString() == "HM")
            {
                invOld.SetSpzFlag(true);
                invOldDao.SaveInvoiceRecord(invOld, RecordAction.Update);
            }
            else
            {
                invOldDao.SaveInvoiceRecord(invOld, RecordAction.Delete);
            }
        }
        /// <summary>
        /// 将数据转换成字典类型并查找发票代码
        /// </summary>
        public Dictionary<string, string> ToLookupDictionary(DataRow fpjs, string mode)
        {
            if (fpjs == null) { return null; }

            Dictionary<string, string> djson = new Dictionary<string, string>();
            // Any exception is logged and swallowed, so the caller may get a partly filled
            // dictionary. For example, it holds only FPHXZ, HM_Num and HM if the number fails to
            // parse.
            try
            {
                djson.Add("FPHXZ", fpjs["FPHXZ"].ToString());
                djson.Add("HM_Num", fpjs["FPHM"].ToString());
                djson.Add("HM", fpjs["FPZL_DM"].ToString());
                // Mode "02" searches PendingRecords through FindPrimaryCode; any other mode, null
                // included, searches ProcessedRecords. The number is parsed and printed again
                // without leading zeros, so "00001234" is searched as "1234".
                if (mode == "02")
                {
                    djson.Add("FPDM", FindPrimaryCode(fpjs["FPHXZ"].ToString(), int.Parse(fpjs["FPHM"].ToString()).ToString()));
                }
                else
                {
                    djson.Add("FPDM", FindSecondaryCode(fpjs["FPHXZ"].ToString(), int.Parse(fpjs["FPHM"].ToString()).ToString()));
                }

                string fpzt = string.Empty;
                // Uses the same normalization as the other converters but has no GP branch, so
                // "gp" stays lower case here.
                if (fpjs["FPZT"].ToString().Equals("0", StringComparison.CurrentCultureIgnoreCase))
                {
                    fpzt = "0";
                }
                else if (fpjs["FPZT"].ToString().Equals("1", StringComparison.CurrentCultureIgnoreCase))
                {
                    fpzt = "1";
                }
                else if (fpjs["FPZT"].ToString().Equals("2", StringComparison.CurrentCultureIgnoreCase))
                {
                    fpzt = "2";
                }
                else if (fpjs["FPZT"].ToString().Equals("3", StringComparison.CurrentCultureIgnoreCase))
                {
                    fpzt = "3";
                }
                else if (fpjs["FPZT"].ToString().Equals("HM", StringComparison.CurrentCultureIgnoreCase))
                {
                    fpzt = "HM";
                }
                else if (fpjs["FPZT"].ToString().Equals("EWM", StringComparison.CurrentCultureIgnoreCase))
                {
                    fpzt = "EWM";
                }
                else
                {
                    fpzt = fpjs["FPZT"].ToString();
                }

                djson.Add("ZT", fpzt);

                // Runs only after every key is added. An unresolved code logs as nothing after the
                // arrow.
                FileLogger.LogMessage("发票" + fpjs["FPHXZ"].ToString() + "-" + fpjs["FPHM"].ToString() + "发票种类:" + fpzt + "发票状态:" + fpjs["FPZL_DM"].ToString() + "－>" + djson["FPDM"]);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("发票写入数据报错:"+ex.ToString());
            }
            return djson;
        }

        /// <summary>
        /// Scans PendingRecords in order and returns the FPDM of the first entry whose FPHXZ and
        /// HM_Num text both equal the arguments. The comparison is exact, so "01234" does not match
        /// "1234". It returns an empty string when nothing matches or when the scan throws; the
        /// exception is only logged.
        /// </summary>
        public string FindPrimaryCode(string fpzldm,string fphm)
        {
            string fpdm = "";
            try
            {
                for (int i = 0; i < RuntimeSettings.PendingRecords.Count; i++)
                {
                    if (RuntimeSettings.PendingRecords[i]["FPHXZ"].ToString() == fpzldm && RuntimeSettings.PendingRecords[i]["HM_Num"].ToString() == fphm)
                    {
                        fpdm = RuntimeSettings.PendingRecords[i]["FPDM"].ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("获取发票代码报错:" + ex.ToString());
            }

            return fpdm;
        }
        /// <summary>
        /// Performs the same search as FindPrimaryCode but over ProcessedRecords, with its own log
        /// message on failure. An empty result looks the same as a matching entry whose FPDM is
        /// empty.
        /// </summary>
        public string FindSecondaryCode(string fpzldm, string fphm)
        {
            string fpdm = "";
            try
            {
                for (int i = 0; i < RuntimeSettings.ProcessedRecords.Count; i++)
                {
                    if (RuntimeSettings.ProcessedRecords[i]["FPHXZ"].ToString() == fpzldm && RuntimeSettings.ProcessedRecords[i]["HM_Num"].ToString() == fphm)
                    {
                        fpdm = RuntimeSettings.ProcessedRecords[i]["FPDM"].ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("获取已处理发票代码报错:" + ex.ToString());
            }

            return fpdm;
        }
    }
}
