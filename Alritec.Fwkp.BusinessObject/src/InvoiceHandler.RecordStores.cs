/*
 * Builds and prints a sample invoice signature for debugging, stores encrypted key records in two
 * places, and provides two text helpers. One store keeps each record as a row of the SQLite table
 * userkeys: a 64-byte header produced by AES_crypt, followed by content encrypted with AES_Crypt,
 * all base64-encoded. Its save path calls the load path first to choose between update and insert.
 * The other store keeps every record in one file, keyka, under the dacp folder of the install
 * path, as a single AES_crypt-processed string of ';'-separated entries that is read, edited and
 * rewritten in full on each write. The store methods and ExtractContext catch their own exceptions
 * and report failure as false or an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Util;
using System.IO;
using Alritec.Framework.Dao;


namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// 发票业务逻辑操作
    /// </summary>
    public partial class InvoiceHandler
    {
        #region 调试用方法
        /// <summary>
        /// 方法调试，发票签名
        /// </summary>
        private static void PrintSignatureSample()
        {

            // Runs only in debug mode; otherwise nothing is built or printed.
            if (!Debug.Debugging)
            {
                return;
            }

            // An instance is needed because GetInvSignString is called on the handler object.
            InvoiceHandler handler = new InvoiceHandler();
            InvoiceRecord fpxx = new InvoiceRecord();
            fpxx.bz = "抵714222232323232332";
            fpxx.fhr = "复核人";
            fpxx.fplx = InvoiceType2.ZYFP;
            fpxx.fpdm = "1231212112";
            fpxx.fphm = "12312123";
            fpxx.kprq = "201512-12 15:21:22";
            fpxx.gfdzdh = "弄好";
            fpxx.gfmc = "  何人比,人家";
            fpxx.gfsh = "11111111111111111111";
            fpxx.gfyhzh = "111111111111111111112111";
            fpxx.hzfw = true;
            fpxx.je = "1000";
            fpxx.kpr = "开票人";
            fpxx.se = "1111";
            fpxx.skr = "收款人";
            fpxx.sLv = "0.02"; //税率
            fpxx.xfmc = "";
            fpxx.xfdzdh = "弄好23213232323232132312阿三大实打实大";
            fpxx.xfyhzh = "222222222222222222212321231";
            fpxx.zyfpLx = InvoiceCategory.ZYFP;

            //明细项
            List<Dictionary<InvoiceItemField, string>> mxxxs = new List<Dictionary<InvoiceItemField, string>>();

            //明细1
            Dictionary<InvoiceItemField, string> mx1 = new Dictionary<InvoiceItemField, string>(11);
            // Each item row fills the same 11 InvoiceItemField keys, matching the dictionary's
            // initial capacity; the four rows differ only in their SPMC and JLDW values.
            mx1[InvoiceItemField.SPMC] = "测试商品1";
            mx1[InvoiceItemField.JLDW] = "个";
            mx1[InvoiceItemField.GGXH] = "";
            mx1[InvoiceItemField.SL] = "1";
            mx1[InvoiceItemField.DJ] = "1000";
            mx1[InvoiceItemField.JE] = "1000";
            mx1[InvoiceItemField.SLV] = "0.02";
            mx1[InvoiceItemField.SE] = "23.0";
            mx1[InvoiceItemField.HSJBZ] = "0";
            mx1[InvoiceItemField.SPSM] = "";
            mx1[InvoiceItemField.FPHXZ] = "0";
            mxxxs.Add(mx1);

            //明细2
            Dictionary<InvoiceItemField, string> mx2 = new Dictionary<InvoiceItemField, string>(11);
            mx2[InvoiceItemField.SPMC] = "测试商品1";
            mx2[InvoiceItemField.JLDW] = "包";
            mx2[InvoiceItemField.GGXH] = "";
            mx2[InvoiceItemField.SL] = "1";
            mx2[InvoiceItemField.DJ] = "1000";
            mx2[InvoiceItemField.JE] = "1000";
            mx2[InvoiceItemField.SLV] = "0.02";
            mx2[InvoiceItemField.SE] = "23.0";
            mx2[InvoiceItemField.HSJBZ] = "0";
            mx2[InvoiceItemField.SPSM] = "";
            mx2[InvoiceItemField.FPHXZ] = "0";
            mxxxs.Add(mx2);

            //明细3
            Dictionary<InvoiceItemField, string> mx3 = new Dictionary<InvoiceItemField, string>(11);
            mx3[InvoiceItemField.SPMC] = "测试商品1";
            mx3[InvoiceItemField.JLDW] = "";
            mx3[InvoiceItemField.GGXH] = "";
            mx3[InvoiceItemField.SL] = "1";
            mx3[InvoiceItemField.DJ] = "1000";
            mx3[InvoiceItemField.JE] = "1000";
            mx3[InvoiceItemField.SLV] = "0.02";
            mx3[InvoiceItemField.SE] = "23.0";
            mx3[InvoiceItemField.HSJBZ] = "0";
            mx3[InvoiceItemField.SPSM] = "";
            mx3[InvoiceItemField.FPHXZ] = "0";
            mxxxs.Add(mx3);


            //明细4
            Dictionary<InvoiceItemField, string> mx4 = new Dictionary<InvoiceItemField, string>(11);
            mx4[InvoiceItemField.SPMC] = "测试商品4";
            mx4[InvoiceItemField.JLDW] = "";
            mx4[InvoiceItemField.GGXH] = "";
            mx4[InvoiceItemField.SL] = "1";
            mx4[InvoiceItemField.DJ] = "1000";
            mx4[InvoiceItemField.JE] = "1000";
            mx4[InvoiceItemField.SLV] = "0.02";
            mx4[InvoiceItemField.SE] = "23.0";
            mx4[InvoiceItemField.HSJBZ] = "0";
            mx4[InvoiceItemField.SPSM] = "";
            mx4[InvoiceItemField.FPHXZ] = "0";
            mxxxs.Add(mx4);

            fpxx.Mxxx = mxxxs;

            // Qdxx is left null, so only the Mxxx item list is populated for this sample.
            fpxx.Qdxx = null;

            // The resulting string is written to the console under a heading line.
            string sbbz = handler.GetInvSignString(fpxx);


            Console.WriteLine("--------防伪指令-----");
            Console.WriteLine(sbbz);

        }
        #endregion

        #region 密，签名相关
        /// <summary>
        /// 存储密文到数据库
        /// </summary>
        private static bool SaveEncryptedRecord(string key, Boolean fg, Object mm)
        {
            try
            {
                // Stored plaintext is the value, then FIRST_SPLIT, then the flag's text, such as
                // "abc" + separator + "True".
                string content = mm + SplitUtil.FIRST_SPLIT + fg;
                // The first 32 bytes of Invoice.TypeByte are used as the AES key and bytes 32 to
                // 47 as the IV. If TypeByte has fewer than 48 bytes, Array.Copy throws and the
                // method returns false.
                byte[] keyType = Invoice.TypeByte;
                byte[] midKey = new byte[32];
                Array.Copy(keyType, 0, midKey, 0, 32);
                byte[] midVec = new byte[16];
                Array.Copy(keyType, 32, midVec, 0, 16);

                // TypeByte is passed through AES_crypt, and the first 64 bytes of the result
                // become the row header. LoadDecryptedRecord passes that header back through
                // AES_crypt with false and takes the key and IV from it, so the header must hold
                // at least 64 bytes.
                keyType = AES_crypt(keyType, true);
                byte[] byteContent = Encoding.Default.GetBytes(content);
                byteContent = AES_Crypt.Encrypt(byteContent, midKey, midVec);

                // The row layout is the 64-byte header followed by the ciphertext, base64-encoded
                // as one string.
                byte[] realContent = new byte[byteContent.Length + 64];
                Array.Copy(keyType, 0, realContent, 0, 64);
                Array.Copy(byteContent, 0, realContent, 64, byteContent.Length);
                content = Convert.ToBase64String(realContent);


                // The existence test reuses LoadDecryptedRecord, so a row that cannot be read or
                // decrypted also counts as absent and leads to the insert branch.
                if (LoadDecryptedRecord(key) != "")
                {
                    string sql = "update userkeys set us_key=@us_key where ID=@ID";
                    IBaseDAO baseDAO = BaseDAOFactory.GetBaseDAOSQLite();
                    // The result of querySQL is not checked; only an exception turns the return
                    // value into false.
                    baseDAO.querySQL(sql, new Dictionary<string, Object>() { { "us_key", content }, { "ID", key } });
                    return true;
                }
                else
                {
                    string sql = "insert into userkeys(ID,us_key) values(@ID,@us_key)";
                    IBaseDAO baseDAO = BaseDAOFactory.GetBaseDAOSQLite();
                    baseDAO.querySQL(sql, new Dictionary<string, Object>() { { "ID", key }, { "us_key", content } });
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// 从数据看读取密文
        /// </summary>
        private static string LoadDecryptedRecord(string key)
        {
            try
            {
                // Only the first matching row is used.
                string sql = "select * from userkeys where ID=@ID";
                IBaseDAO baseDAO = BaseDAOFactory.GetBaseDAOSQLite();
                ArrayList arrList = baseDAO.querySQL(sql, new Dictionary<string, Object>() { { "ID", key } });
                string value = "";

                if (arrList.Count != 0)
                {
                    Dictionary<string, Object> map = arrList[0] as Dictionary<string, Object>;
                    byte[] midContent = Convert.FromBase64String(map["us_key"].ToString());

                    // A stored value shorter than 64 bytes makes this array size negative, which
                    // throws, and the method returns "".
                    byte[] content = new byte[midContent.Length - 64];
                    byte[] keyType = new byte[64];
                    Array.Copy(midContent, 0, keyType, 0, 64);
                    Array.Copy(midContent, 64, content, 0, content.Length);

                    // This reverses the save layout: the header goes back through AES_crypt, then
                    // its bytes 0 to 31 serve as the key and 32 to 47 as the IV.
                    keyType = AES_crypt(keyType, false);
                    byte[] midKey = new byte[32];
                    byte[] midVec = new byte[16];
                    Array.Copy(keyType, 0, midKey, 0, 32);
                    Array.Copy(keyType, 32, midVec, 0, 16);

                    content = AES_Crypt.Decrypt(content, midKey, midVec, null);
                    // The result has the key prepended. A record saved for key "k" with "abc" and
                    // true reads back as "k" + separator + "abc" + separator + "True".
                    value = key + SplitUtil.FIRST_SPLIT + Encoding.Default.GetString(content);
                }
                return value;
            }
            catch (Exception)
            {
                // Any failure, such as bad base64 or a decryption error, returns "", the same as
                // when no row exists.
                return "";
            }

        }

        /// <summary>
        /// 写文件密钥
        /// </summary>
        private static bool WriteEncryptedCache(string _key, Boolean isTrue, Object Value)
        {
            try
            {
                string strPath = Path.Combine(PropertyUtil.GetValue("InstallPath"), "dacp");
                string filename = strPath + @"\keyka";
                // FindCachedEntry runs first and also creates the dacp folder if it is missing,
                // which the FileStream opened next depends on.
                bool KeyIsExit = FindCachedEntry(_key) != "";
                // OpenOrCreate gives an empty file on first use; the whole content is then read
                // into bb.
                FileStream fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                Byte[] bb = new byte[fs.Length];
                fs.Read(bb, 0, bb.Length);
                // A new entry joins key, value and flag with FIRST_SPLIT.
                string Values = _key + SplitUtil.FIRST_SPLIT + Value + SplitUtil.FIRST_SPLIT + isTrue;
                // With an empty file, the new entry alone is encrypted and written.
                if (fs.Length != 0)
                {

                    byte[] cc = AES_crypt(bb, false);
                    string m = Encoding.Default.GetString(cc);
                    string[] tn = m.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    String tnt = @"tmpDefMp;";
                    // When the key exists, the first entry beginning with the key text is
                    // replaced, and Values is cleared so the new entry is not also put at the
                    // front.
                    if (KeyIsExit)
                    {
                        for (int i = 0; i < tn.Length; i++)
                        {
                            if (tn[i].StartsWith(_key)) { tn[i] = Values; Values = ""; break; }
                        }
                    }
                    // Every entry is appended, each preceded by "tmpDefMp;". For example, a file
                    // holding "A;B" plus a new entry N for an absent key becomes
                    // "NtmpDefMp;AtmpDefMp;B".
                    for (int i = 0; i < tn.Length; i++)
                    {
                        Values = Values + tnt + tn[i];
                    }
                }

                // The whole string goes through AES_crypt with true and is written starting at
                // offset 0 of the existing file.
                byte[] f2 = AES_crypt(Encoding.Default.GetBytes((Values)), true);

                // The earlier Read left the position at the end of the file, so it is rewound
                // before writing.
                fs.Seek(0, SeekOrigin.Begin);
                fs.Write(f2, 0, f2.Length);
                fs.Close();
                return true;
            }
            catch (Exception)
            {
                // Any failure, including a decryption error on existing content, returns false.
                return false;
            }
        }

        /// <summary>
        /// 读取文件中记录的key
        /// </summary>
        private static string FindCachedEntry(string key)
        {
            try
            {
                string strPath = System.IO.Path.Combine(PropertyUtil.GetValue("InstallPath"), "dacp");
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }
                string filename = strPath + @"\keyka";
                FileStream fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                Byte[] bb = new byte[fs.Length];
                fs.Read(bb, 0, bb.Length);
                // A new or empty file means no entries, so "" is returned.
                if (fs.Length == 0)
                {
                    fs.Close();
                    return "";
                }
                byte[] cc = AES_crypt(bb, false);
                string m = Encoding.Default.GetString(cc);

                // The entry returned is the whole stored text (key, value and flag). Matching is
                // by prefix, so key "ab" also matches an entry stored for "abc".
                string[] tn = m.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < tn.Length; i++)
                {
                    if (tn[i].StartsWith(key))
                    {
                        fs.Close();
                        return tn[i];
                    }
                }
                fs.Close();
                return "";
            }
            catch (Exception)
            {
                // Decryption or file errors are reported as "", the same as a missing key.
                return "";
            }
        }
        #endregion


        /// <summary>
        /// Rounds half away from zero to the given number of decimal places. For example, 2.345
        /// with 2 digits gives 234.5 + 0.5 = 235, which is 2.35; -2.345 gives -234.5 - 0.5 = -235,
        /// which is -2.35. The scale factor is computed as a double and then converted to decimal.
        /// </summary>
        private static Decimal RoundToDecimals(Decimal value, double digit)
        {
            decimal penny = value < 0 ? -0.5m : 0.5m;
            decimal multipler = Convert.ToDecimal(Math.Pow(10, digit));
            decimal result = Decimal.Truncate(value * multipler + penny);
            return result / multipler;
        }

        /// <summary>
        /// Returns the text of a byte window around byte offset lengthBegin, extending lengthEnd
        /// bytes (6 by default) to each side and clamped to the text.
        /// </summary>
        private static string ExtractContext(string str, int lengthBegin, int lengthEnd = 6)
        {
            string strText = string.Empty;
            try
            {
                // Null or empty input returns "".
                if (string.IsNullOrEmpty(str))
                {
                    return strText;
                }
                // Builds a mask with one character per source byte: "中中" for two-byte
                // characters and "a" for one-byte ones, used to test the window's edge characters.
                StringBuilder stb = new StringBuilder();
                for (int i = 0; i < str.Length; i++)
                {
                    if (ToolUtil.GetByteCount(str[i].ToString()) == 2)
                    {
                        stb.Append("中中");
                    }
                    else
                    {
                        stb.Append("a");
                    }
                }
                string newStr = stb.ToString();
                // All offsets below are byte positions within ToolUtil.GetBytes(str).
                byte[] by = ToolUtil.GetBytes(str);
                int begin;
                int end = by.Length;
                // The start is clamped at 0. For example, lengthBegin 4 with lengthEnd 6 gives
                // begin 0.
                if (lengthBegin - lengthEnd >= 0)
                {
                    begin = lengthBegin - lengthEnd;
                }
                else
                {
                    begin = 0;
                }

                // The end is clamped to the byte length. With 10 bytes and lengthBegin 8, end is
                // 10 rather than 14. If lengthBegin is past the end, begin exceeds end, Substring
                // throws, and "" is returned.
                if (lengthBegin + lengthEnd <= by.Length)
                {
                    end = lengthBegin + lengthEnd;
                }
                else
                {
                    end = by.Length;
                }

                // The mask holds one character per byte, so it is indexed with the byte offsets
                // directly.
                string checkStr = newStr.Substring(begin, end - begin);
                // A window starting or ending on a single-byte character is widened by one byte on
                // that side. A side already at the edge of the text is not widened.
                if (checkStr.StartsWith("a") && begin > 0)
                {
                    begin -= 1;
                }

                checkStr = newStr.Substring(begin, end - begin);
                if (checkStr.EndsWith("a") && end < by.Length)
                {
                    end += 1;
                }
                // This is the only assignment of strText, so any earlier exception leaves the
                // result "".
                strText = ToolUtil.GetString(by, begin, end - begin);
            }
            catch (Exception)
            {
            }
            return strText;
        }
    }
}
