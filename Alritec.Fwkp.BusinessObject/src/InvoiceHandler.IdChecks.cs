/*
 * Checks identity numbers, area codes and double-byte text for invoice data, and builds the byte
 * and string fields that go with an invoice. EncryptWithIdeaKey hashes the invoice code, the
 * 7-digit invoice number and a 2-byte length with MD5, sets that digest as the key on the shared
 * IDEA_Ctypt object, and then encrypts the data, so key setting and Crypto must stay paired in
 * that order. The identity checks share one pattern: null becomes empty, the length is checked,
 * any prefix characters go to IsHexDigit, six characters go to IsValidAreaCode, and the remainder
 * goes to IsValidCode. FillBitRows packs a string of '1' flags into bytes from index 1 on, and
 * BuildPrintFlagString joins lookup strings chosen by invoice type and category.
 */
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class InvoiceHandler
    {
        /// <summary>
        /// 将非数字字符映射为字母
        /// </summary>
        /// <param name="strings">原字符串</param>
        /// <returns>映射后的字符串</returns>
        private string MapDigitsToLetters(string strings)
        {
            StringBuilder sb = null;
            int i;

            {
                sb = new StringBuilder();

                // Each character yields exactly one output character, so the output has the same
                // length as the input; a null argument throws when Length is read.
                for (i = 0; i < strings.Length; i++)
                {
                    char ch = strings[i];

                    if (ch >= '0' && ch <= '9')
                    {
                        sb.Append(ch);
                    }
                    else
                    {
                        // A non-digit becomes 'A' plus its position in the lookup string, so
                        // position 0 gives 'A' and position 2 gives 'C'; a character not found
                        // there has IndexOf -1 and yields '@'.
                        sb.Append((char)('A' + ResourceStrings.StringLookup.GetString(21722).IndexOf(ch)));
                    }
                }
            }

            string aa = sb.ToString();

            return aa;
        }

        //数据加密函数
        private byte[] EncryptWithIdeaKey(byte[] data, InvoiceRecord fp, ushort Length)
        {
            byte[] tmpdata, byChange = null;
            MD5 md5;
            byte[] mdata, cipherData, encrytbuf;

            {
                // A zero length is rejected before any key material is built, so a zero length
                // never reaches the key.
                if (Length == 0)
                {
                    throw new ArgumentException(ResourceStrings.StringLookup.GetString(21738));
                }
                // The length is written big-endian: 300 (0x012C) gives the bytes 0x01, 0x2C.
                byte[] bArrLen = new byte[] { (byte)(Length >> 8), (byte)Length };
                byChange = bArrLen;
                // The buffer is the code length plus 10. With a 10-character code it holds 20
                // bytes: bytes 0–16 are the code and the 7-digit number, bytes 17–18 are the
                // length, and byte 19 stays 0 but is still hashed.
                tmpdata = new byte[fp.fpdm.Length + 8 + 2];

                // The number is zero-padded to 7 digits, so 123 becomes "0000123".
                byte[] By2fpdm = System.Text.Encoding.ASCII.GetBytes(fp.fpdm + string.Format("{0:0000000}", fp.fphm));

                Array.Copy(By2fpdm, 0, tmpdata, 0, By2fpdm.Length);

                Array.Copy(byChange, 0, tmpdata, By2fpdm.Length, byChange.Length);
            }

            logger.DebugFormat("发票号码：{0}{1}，数据长度：{2:000}，用于信息对称加密数据：{3}", fp.fpdm, string.Format("{0:0000000}", fp.fphm), Length, BitConverter.ToString(tmpdata).Replace('-', ' '));

            md5 = MD5.Create();
            // The 16-byte MD5 digest becomes the IDEA key, so the key depends only on invoice
            // code, number and length, never on the data itself.
            mdata = md5.ComputeHash(tmpdata);
            logger.DebugFormat("MD5摘要数据：{0}", BitConverter.ToString(mdata).Replace('-', ' '));

            // The key is stored on the shared IDEA_Ctypt object, so it must be set immediately
            // before Crypto; any other key set in between would change the result.
            IDEA_Ctypt.SetCryptoKey(mdata);
            cipherData = IDEA_Ctypt.Crypto(data);
            logger.DebugFormat("加密后数据：{0}", BitConverter.ToString(cipherData).Replace('-', ' '));

            encrytbuf = cipherData;
            return encrytbuf;
        }

        /// <summary>
        /// Returns true only for exactly six ASCII digits. Null and empty are treated as empty and
        /// fail the length check, so "110105" passes while "11010X" and "1101" fail.
        /// </summary>
        private bool IsValidAreaCode(string SFZH)
        {
            if (!string.IsNullOrEmpty(SFZH))
            {
            }
            else
            {
                SFZH = string.Empty;
            }

            if (SFZH.Length != 6)
            {
                return false;
            }
            int i = 0;

            // The do-while body runs at least once, which is only valid because the length check
            // above guarantees that index 0 exists.
            do
            {
                if ("1234567890".IndexOf(SFZH[i]) < 0)
                {
                    return false;
                }
                i++;
            }
            while (i < SFZH.Length);

            return true;
        }

        //密码区赋值【Length.HB】
        private void FillBitRows(string asString, ref byte[] abyData)
        {
            
            

            // Null or empty input leaves abyData untouched.
            if (asString != null && asString.Length > 0)
            {
                int count = asString.Length;
                // Index 0 of abyData is never written; packing starts at index 1.
                int nCount = 1;//数组下标默认为从1开头
                if (count > 0)
                {
                    // nCount ends one past the last target index. For 10 characters it is 1 + 1 +
                    // 1 = 3, so bytes 1 and 2 are written and byte 3 is cleared below.
                    nCount = nCount + count / 8;
                    if (count % 8 > 0)
                    { nCount = nCount + 1; }
                    string s1, s2;
                    // The input is consumed in chunks of 8 characters, s1 being the current chunk
                    // and s2 the rest.
                    if (asString.Length > 8)
                    { s1 = asString.Substring(0, 8); s2 = asString.Substring(8); }
                    else { s1 = asString.Substring(0); s2 = ""; }
                    for (int j = 1; j < nCount; j++)
                    {
                        // An index beyond the array is skipped with a logged error instead of
                        // throwing, so a short array silently loses the later chunks.
                        if (j < abyData.Length)
                        {
                            // The byte is cleared first so that OR-ing in bits cannot keep old
                            // contents.
                            abyData[j] = 0;
                            for (int i = 0; i < s1.Length; i++)
                            {
                                byte by = 0x01;
                                // Character i of the chunk sets bit 7 - i, so the first character
                                // is the high bit: "10100000" gives 0xA0. A short final chunk
                                // leaves its low bits 0, so "11" gives 0xC0, and any character
                                // other than '1' leaves its bit clear.
                                if (s1[i] == '1')
                                { by <<= (7 - i); abyData[j] |= by; }
                            }
                            // Advances to the next chunk of up to 8 characters; an empty s2 gives
                            // an empty s1, which writes a zero byte.
                            if (s2.Length > 8)
                            { s1 = s2.Substring(0, 8); s2 = s2.Substring(8); }
                            else { s1 = s2.Substring(0); s2 = ""; }
                        }
                        else
                        {
                            logger.Error("起始编码区信息长度小于sSBBH+sLxrq+sMi,密码填充发生溢出");

                        }
                    }
                    // The byte just after the packed flags is cleared when the array has this
                    // index.
                    if (nCount < abyData.Length)
                    { abyData[nCount] = 0; }
                }
            }
        }

        /// <summary>
        /// Walks the bytes returned by ToolUtil.GetBytes and returns false at the first disallowed
        /// byte or pair, logging surrounding text from ExtractContext. Null or empty input logs an
        /// error and returns false. flag is never changed, so reaching the end returns true.
        /// </summary>
        private bool IsValidGb2312Text(string sLxrq)
        {
            if (sLxrq == null || sLxrq.Length <= 0)
            {
                logger.Error("bytes_Lxrq_Checkout函数出错，Lxrq变量为空");
                return false;
            }
            bool flag = true;
            int i = 0;
            int bytesLength;
            byte[] bytes;
            byte c1, c2;
            bytes = ToolUtil.GetBytes(sLxrq);
            bytesLength = bytes.Length;
            while (i < bytesLength)
            {
                // Bytes up to 0x80 count as single characters, and only printable 32–126, tab (9)
                // and line feed (10) are accepted, so a carriage return (13) fails.
                if (bytes[i] <= 0x80)
                {
                    #region 对应0x01-0x7f asc字符集部分
                    if (!(bytes[i] >= 32 && bytes[i] <= 126 || bytes[i] == 10 || bytes[i] == 9))
                    {
                        logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                        return false;
                    }
                    #endregion 
                }
                else
                {
                    // A higher byte is taken as the lead of a pair; i moves to the trail byte, and
                    // the i++ at the end of the loop then steps past both bytes.
                    c1 = bytes[i];
                    i++;
                    if (i > bytesLength)
                    {
                        logger.Error("关键双字节字符集已经溢出：" + "双字节");
                        return false;
                    }
                    c2 = bytes[i];
                    // For leads 0x81–0xAF the trail must be 0x40–0xFE other than 0x7F, and the
                    // switch then removes extra gaps per lead. For example, A1 A1 is rejected
                    // while A1 A2 passes.
                    if (c1 >= 0x81 && c1 <= 0xAF)
                    {
                        if (c2 > 0xFE || c2 == 0x7F || c2 < 0x40)
                        {
                            logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                            return false;
                        }
                        // Leads 0x81–0xA0 have no case here, so only the general trail range above
                        // applies to them.
                        switch (c1)
                        {
                            #region (c1)大于0x80的推荐双字节字符集
                            case 0xA1:
                                if (c2 <= 0xA1)
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            case 0xA2:
                                if (c2 < 0x40 || (c2 >= 0xAB && c2 <= 0xB0) || (c2 >= 0xE3 && c2 <= 0xE4) || (c2 >= 0xEF && c2 <= 0xF0) || (c2 >= 0xFD && c2 <= 0xFE))
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            case 0xA3:
                                if (c2 > 0xFE || c2 < 0x40)
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            case 0xA4:
                                if (c2 >= 0xF4 || c2 < 0x40)
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            case 0xA5:
                                if (c2 >= 0xF7 || c2 < 0x40)
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            case 0xA6:
                                if (c2 < 0x40 || (c2 >= 0xB9 && c2 <= 0xC0) || (c2 >= 0xD9 && c2 <= 0xDF) || c2 == 0xF3 || (c2 >= 0xF6 && c2 <= 0xFE))
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            case 0xA7:
                                if (c2 < 0x40 || (c2 >= 0xC2 && c2 <= 0xD0) || (c2 >= 0xF2 && c2 <= 0xFE))
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            case 0xA8:
                                if (c2 < 0x40 || (c2 >= 0x96 && c2 <= 0xA0) || (c2 >= 0xC1 && c2 <= 0xC4) || (c2 >= 0xEA && c2 <= 0xFE))
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            case 0xA9:
                                if (c2 < 0x40 || c2 == 0x58 || (c2 >= 0x5D && c2 <= 0x5F) || (c2 >= 0x97 && c2 <= 0xA3) || (c2 >= 0xF5 && c2 <= 0xFE))
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            // Leads 0xAA–0xAF accept trails 0x40–0xA0 only, with 0x7F already
                            // excluded above.
                            case 0xAA:
                            case 0xAB:
                            case 0xAC:
                            case 0xAD:
                            case 0xAE:
                            case 0xAF:
                                if (c2 > 0xA0 || c2 < 0x40)
                                {
                                    logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                                    return false;
                                }
                                break;
                            #endregion
                        }
                    }
                    else if (c1 >= 0xB0 && c1 <= 0xF7)
                    {
                        // Leads 0xB0–0xF7 accept any trail 0x40–0xFE except 0x7F.
                        if (c2 > 0xFE || c2 == 0x7F || c2 < 0x40)
                        {
                            logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                            return false;
                        }
                    }
                    else if (c1 > 0xF7)
                    {
                        // Leads 0xF8–0xFE accept trails 0x40–0xA0 except 0x7F, and lead 0xFF is
                        // always rejected.
                        if (c1 == 0xFF || c2 > 0xA0 || c2 == 0x7F || c2 < 0x40)
                        {
                            logger.Error("大于0x80的推荐双字节字符集之后出现越界：" + ExtractContext(sLxrq, i, 6));
                            return false;
                        }
                    }
                }
                i++;
            }
            return flag;
        }

        /// <summary>
        /// Builds a string from a fixed order of segments, each a lookup string chosen from fields
        /// of fp. Next comes a two-digit template number for JSFP, or a fixed lookup string
        /// otherwise, and nine '0' characters close it. Every segment's position depends on the
        /// lengths of those before it, so reordering or inserting a segment shifts all later ones.
        /// </summary>
        private string BuildPrintFlagString(InvoiceRecord fp)
        {
            StringBuilder sb = new StringBuilder();

            {
                sb.Append(ResourceStrings.StringLookup.GetString(480));
            }
            {
                // Lookup 486 is used only when hzfw is set and the type is ZYFP or PTFP.
                if (fp.hzfw && (fp.fplx == InvoiceType2.ZYFP || fp.fplx == InvoiceType2.PTFP))
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(486));
                }
                else
                { sb.Append(ResourceStrings.StringLookup.GetString(480)); }
            }
            {
                string s1 = ResourceStrings.StringLookup.GetString(480);
                // The first matching ZYFP category wins; any other type or category keeps the
                // default lookup 480.
                if (fp.fplx == InvoiceType2.ZYFP && fp.zyfpLx == InvoiceCategory.XT_YCL)
                { s1 = ResourceStrings.StringLookup.GetString(486); }
                else if (fp.fplx == InvoiceType2.ZYFP && fp.zyfpLx == InvoiceCategory.XT_CCP)
                { s1 = ResourceStrings.StringLookup.GetString(438); }
                else if ((fp.fplx == InvoiceType2.ZYFP && (fp.zyfpLx == InvoiceCategory.SNY || fp.zyfpLx == InvoiceCategory.SNY_DDZG || fp.zyfpLx == InvoiceCategory.RLY || fp.zyfpLx == InvoiceCategory.RLY_DDZG)))
                { s1 = ResourceStrings.StringLookup.GetString(4578); }
                else if ((fp.fplx == InvoiceType2.ZYFP && fp.zyfpLx == InvoiceCategory.XT_JSJHJ))
                { s1 = ResourceStrings.StringLookup.GetString(6430); }
                else if ((fp.fplx == InvoiceType2.ZYFP && fp.zyfpLx == InvoiceCategory.XT_CPJGF))
                { s1 = ResourceStrings.StringLookup.GetString(6444); }
                sb.Append(s1);
            }
            {
                sb.Append(ResourceStrings.StringLookup.GetString(480));
            }
            {
                if (fp.fplx == InvoiceType2.JDCFP)
                {
                    // For JDCFP, isNewJdcfp selects lookup 438, otherwise 486.
                    sb.Append(fp.isNewJdcfp ? ResourceStrings.StringLookup.GetString(438) : ResourceStrings.StringLookup.GetString(486));
                }
                else
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(480));
                }
            }

            {
                // This segment depends only on the category, whatever the invoice type.
                if (fp.zyfpLx == InvoiceCategory.NCP_XS)
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(486));
                }
                else if (fp.zyfpLx == InvoiceCategory.NCP_SG)
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(438));
                }
                else
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(480));
                }
            }

            if (fp.fplx == InvoiceType2.JSFP)
            {

                // The template index defaults to 0 when the dictionary is empty or lacks dy_mb,
                // giving "01"; a stored index of 4 gives "05".
                int nTmplateIndex = 0;
                Dictionary<string, int> dic = ToolUtil.GetJsPrintTemplate();
                if (dic.Count > 0)
                {
                    if (dic.ContainsKey(fp.dy_mb)) { nTmplateIndex = dic[fp.dy_mb]; }
                }
                string sTemp = (nTmplateIndex + 1).ToString("00");
                sb.Append(sTemp);

            }
            else
            {
                sb.Append(ResourceStrings.StringLookup.GetString(11392));
            }

            // CEZS on ZYFP, PTFP or DZFP takes priority over the tax-rate test below.
            if ((fp.fplx == InvoiceType2.ZYFP || fp.fplx == InvoiceType2.PTFP || fp.fplx == InvoiceType2.DZFP) && fp.zyfpLx == InvoiceCategory.CEZS)
            {
                sb.Append(ResourceStrings.StringLookup.GetString(438));
            }
            else
            {
                // Otherwise lookup 486 needs a non-empty sLv passing the Text2.Contains test with
                // "hy", type ZYFP and a category other than HYSY.
                if (!string.IsNullOrEmpty(fp.sLv) && FieldFormatter.Text2.Contains("hy", fp.sLv) && fp.fplx == InvoiceType2.ZYFP && fp.zyfpLx != InvoiceCategory.HYSY)
                { sb.Append(ResourceStrings.StringLookup.GetString(486)); }
                else { sb.Append(ResourceStrings.StringLookup.GetString(480)); }
            }

            sb.Append(ResourceStrings.StringLookup.GetString(480));

            if (fp.zyfpLx == InvoiceCategory.CPY)
            {
                // For CPY, lookup 438 needs taxCard.SQInfo.CPYBZ to equal that same lookup string,
                // type ZYFP and isRed; any other CPY invoice gets 486.
                if (taxCard.SQInfo.CPYBZ == ResourceStrings.StringLookup.GetString(438) && fp.fplx == InvoiceType2.ZYFP && fp.isRed)
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(438));
                }
                else
                {
                    sb.Append(ResourceStrings.StringLookup.GetString(486));
                }
            }
            else
            {
                sb.Append(ResourceStrings.StringLookup.GetString(480));
            }

            // Nine '0' characters close the string.
            sb.Append('0', 9);

            string aa = sb.ToString();

            return aa;



        }

        /// <summary>
        /// Accepts 16–18 characters when the first six pass IsValidAreaCode, and hands the
        /// remaining 10–12 characters to IsValidCode; null or empty returns false.
        /// </summary>
        private bool IsValidIdCardNumber(string sSf)
        {
            if (string.IsNullOrEmpty(sSf))
            {
                sSf = string.Empty;
            }
            if (sSf.Length >= 16 && sSf.Length <= 18)
            {
                string Head6String = sSf.Substring(0, 6);
                if (IsValidAreaCode(Head6String))
                {
                    string RemainString = sSf.Substring(6);
                    return IsValidCode(RemainString);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same as the plain check, but the first character must pass IsHexDigit; the area code is
        /// at positions 1–6 and IsValidCode gets everything from position 7.
        /// </summary>
        private bool IsValidLetterPrefixedId(string sSfzh)
        {
            if (string.IsNullOrEmpty(sSfzh))
            {
                sSfzh = string.Empty;
            }
            if (sSfzh.Length >= 16 && sSfzh.Length <= 18)
            {
                string PartString = sSfzh.Substring(0, 1);
                if (IsHexDigit(PartString[0]))
                {
                    string Head6String = sSfzh.Substring(1, 6);
                    if (IsValidAreaCode(Head6String))
                    {
                        string RemainString = sSfzh.Substring(7);
                        return IsValidCode(RemainString);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The first two characters must each pass IsHexDigit, the area code is at positions 2–7,
        /// and IsValidCode gets the rest from position 8; an 18-character input leaves 10
        /// characters for it.
        /// </summary>
        private bool IsValidTwoLetterPrefixedId(string sSfzh)
        {
            if (!string.IsNullOrEmpty(sSfzh))
            {
            }
            else
            {
                sSfzh = string.Empty;
            }
            if (sSfzh.Length >= 16 && sSfzh.Length <= 18)
            {
                string PartString = sSfzh.Substring(0, 2);

                if (IsHexDigit(PartString[0]) && IsHexDigit(PartString[1]))
                {
                    string Head6String = sSfzh.Substring(2, 6);

                    if (IsValidAreaCode(Head6String))
                    {
                        string RemainString = sSfzh.Substring(8);
                        return IsValidCode(RemainString);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for exactly 15 ASCII digits; null or empty returns false.
        /// </summary>
        private bool IsValidFifteenDigitId(string sSfzh)
        {

            //判断15位身份证
            if (string.IsNullOrEmpty(sSfzh))
            {
                sSfzh = string.Empty;
            }
            if (sSfzh.Length == 15)
            {

                for (int i = 0; i < sSfzh.Length; i++)
                {
                    if ("1234567890".IndexOf(sSfzh[i]) < 0)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for 18 characters whose first 17 are ASCII digits and whose last passes
        /// IsHexDigit.
        /// </summary>
        private bool IsValidEighteenCharId(string sSfzh)
        {
            if (string.IsNullOrEmpty(sSfzh))
            {
                sSfzh = string.Empty;

            }

            //判断18位身份证
            if (sSfzh.Length == 18)
            {

                int i;

                i = 0;
                // The loop stops before index 17 so that the final character is judged by
                // IsHexDigit instead of the digit test.
                while (i < sSfzh.Length-1)
                {
                    if ("1234567890".IndexOf(sSfzh[i]) < 0)
                    {
                        return false;
                    }

                    i++;
                }

                return IsHexDigit(sSfzh[17]);
            }

            return false;
        }

        /// <summary>
        /// Null gives 0. Otherwise the trimmed ToString text is parsed, and a failed parse leaves
        /// num at 0 because TryParse zeroes its out value, so "12.5" gives 12.5 and "abc" gives 0.
        /// </summary>
        public static decimal ObjectToDecimal(object value)
        {
            decimal num;
            if (value == null)
            {
                return 0.0M;
            }
            decimal.TryParse(value.ToString().Trim(), out num);


            return num;
        }
    }
}
