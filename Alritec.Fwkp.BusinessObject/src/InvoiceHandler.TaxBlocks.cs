/*
 * Builds the tax-control data attached to an invoice. BuildHeaderBytes converts the record with
 * ConvertInvoiceToZH and encodes it with BuildTaxBlock when the cached convertedInvoice and
 * encodedInvoice fields are empty, and stores both there. It then packs a 32-byte header from an
 * MD5 of the encoded block, a random value also kept in encryptionKeyId, two bytes of an MD5 over
 * BuildInvoiceContent's text, and the item count. BuildTaxBlock and BuildSingleTaxBlock turn
 * buyer, seller and item name, unit and rate fields into per-field length bytes plus per-character
 * bitmaps. GetSplitLineCount and SplitTextLines measure names and units against fixed print
 * widths, and ValidateGoodsItems rejects items needing more than three lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using DocumentModels;
namespace Alritec.Fwkp.BusinessObject {
    /// <summary>
    /// 发票处理程序。用于处理有关发票的一切事务。
    /// </summary>
    public partial class InvoiceHandler  {
        /// <summary>
        /// Packs three values into an object array: slot 0 is 1 when zyfpLx is InvoiceCategory.CPY
        /// and 0 otherwise, slot 1 is a list with one string per detail item, and slot 2 is a 1 or
        /// 0 flag. A null or empty Mxxx still puts an empty list in slot 1, not null.
        /// </summary>
        private object[] BuildInvoiceParams(InvoiceRecord fpxx) {
            object[] ret = new object[3];
            if (fpxx.zyfpLx == InvoiceCategory.CPY) {
                ret[0] = 1;
            }
            else {
                ret[0] = 0;
            }
            List<string> fpxxs = new List<string>();
            if (fpxx.Mxxx != null && fpxx.Mxxx.Count > 0) {
                foreach (Dictionary<InvoiceItemField, string> hwxx in fpxx.Mxxx) {
                    // Each entry joins the item's FLBM, SL and JLDW values with the same looked-up
                    // separator; an item missing any of those keys throws KeyNotFoundException.
                    fpxxs.Add(hwxx[InvoiceItemField.FLBM] + ResourceStrings.StringLookup.AJHOYSOkPT(8970) + hwxx[InvoiceItemField.SL] + ResourceStrings.StringLookup.AJHOYSOkPT(8970) + hwxx[InvoiceItemField.JLDW]);
                }
            }

            ret[1] = fpxxs;
            
            //是否为防伪税控
            if (fpxx.yysbz != null && fpxx.yysbz.Length > 10 && fpxx.yysbz[10] == '2') {
                // The flag is set only when yysbz has at least 11 characters and the one at index
                // 10 is '2'; null or shorter values give 0.
                ret[2] = 1;
            }
            else {
                ret[2] = 0;
            }
            return ret;
        }

        /// <summary>
        /// Makes str iLength wide as measured by ToolUtil.GetByteCount, padding with cDefault on
        /// the left when place is true and on the right otherwise; a null str becomes iLength
        /// copies of cDefault. Example: "42" with iLength 5, if GetByteCount reports 2, becomes
        /// "00042", or "42000" with place false.
        /// </summary>
        private string PadOrTruncate(string str, int iLength, bool place = true, char cDefault = '0') {
            if (str == null) {
                return new string(cDefault, iLength);
            }
            int iRealLength = Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(str);
            if (iRealLength < iLength) {
                if (place) {
                    // The pad count is the byte shortfall, so each missing byte adds one cDefault
                    // character.
                    return new StringBuilder().Append(new string(cDefault, iLength - iRealLength)).Append(str).ToString();
                }
                else {
                    return new StringBuilder(str).Append(new string(cDefault, iLength - iRealLength)).ToString();
                }
            }
            else {
                if (iRealLength > iLength) {
                    // Truncation cuts by characters, not bytes; Math.Min keeps Substring in range
                    // when multi-byte characters push the byte count past iLength while the
                    // character count stays below it, in which case str comes back whole.
                    return str.Substring(0, Math.Min(iLength, str.Length));
                }
                else {
                    return str;
                }
            }
        }

        /// <summary>
        /// Returns true only if every character of str, upper-cased, appears in a looked-up set of
        /// allowed characters; null or empty input has nothing to check and returns true.
        /// </summary>
        private bool IsValidCode(string str) {
            if (string.IsNullOrEmpty(str)) {
                str = string.Empty;
            }
            // Upper-casing first lets a lower-case letter pass whenever its upper-case form is in
            // the set.
            str = str.ToUpper();

            for (int i = 0; i < str.Length; i++) {

                if (ResourceStrings.StringLookup.AJHOYSOkPT(15134).IndexOf(str[i]) < 0) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Produces the 32-byte header, or null when fpxx is null, hzfw is false, conversion fails,
        /// BuildInvoiceContent reports a problem, or anything throws. Layout: a looked-up ASCII
        /// prefix from offset 0, the 16-byte MD5 at 10–25, the random value at 26–27, two digest
        /// bytes at 28–29, the item count at 30, and zero at 31.
        /// </summary>
        private byte[] BuildHeaderBytes(InvoiceRecord fpxx) {
            try {
                // lastError starts each call as the looked-up value that BuildInvoiceContent's
                // result is compared with below; the null and hzfw returns leave it that way.
                lastError = ResourceStrings.StringLookup.AJHOYSOkPT(2406);

                if (fpxx == null) {
                    return null;
                }
                if (!fpxx.hzfw) {
                    return null;
                }

                // 首先要求进行转换，将不带中文的发票转换成为带中文的发票
                if (this.convertedInvoice == null) {
                    // convertedInvoice and encodedInvoice are instance fields filled only while
                    // null, so once set they are reused as they are by later calls, whatever fpxx
                    // is passed then.
                    this.convertedInvoice = ConvertInvoiceToZH(fpxx);
                    if (this.convertedInvoice == null) {
                        lastError = ResourceStrings.StringLookup.AJHOYSOkPT(15652);

                        return null;
                    }
                }

                // BuildTaxBlock returns null on an unusable tax rate; the GetRawData call below
                // then throws and the catch turns that into a null result.
                if (this.encodedInvoice == null) this.encodedInvoice = BuildTaxBlock(fpxx, this.convertedInvoice);

                // The 336-byte buffer is pre-filled with spaces (0x20) so its unused tail hashes
                // the same each time; the encoded length bytes go first and the title's bytes
                // right after them. If both together exceed 336 bytes, Array.Copy throws and the
                // method returns null.
                byte[] txnr = new byte[336];
                for (int i = 0; i < txnr.Length; txnr[i++] = 0x20) ;
                System.Array.Copy(this.encodedInvoice.GetRawData(), 0, txnr, 0, this.encodedInvoice.GetRawData().Length);

                byte[] xx = Alritec.Framework.Plugin.Core.Util.ToolUtil.GetBytes(this.encodedInvoice.GetTitle());
                System.Array.Copy(xx, 0, txnr, this.encodedInvoice.GetRawData().Length, xx.Length);
                
                byte[] head = new byte[32];
                // The prefix is copied at offset 0; any of its bytes past offset 9 are overwritten
                // by the digest copied at offset 10.
                byte[] cGeneration = Encoding.ASCII.GetBytes(ResourceStrings.StringLookup.AJHOYSOkPT(4964));
                System.Array.Copy(cGeneration, 0, head, 0, cGeneration.Length);

                MD5 md5 = MD5.Create();
                // 对开票点和发票数据进行MD5签名运算
                byte[] md5bytes = md5.ComputeHash(txnr);
                // 将生成的摘要交易代码添加到发票首部
                System.Array.Copy(md5bytes, 0, head, 10, md5bytes.Length);
                
                // 添加两个字节的安全验证码
                byte[] rndBytes = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                    rng.GetBytes(rndBytes);
                }
                // Reducing a random 32-bit value modulo 255 and adding 1 gives 1 to 255, so the
                // high byte written at offset 26 is always 0. Example: 1000 % 255 = 235, plus 1 =
                // 236, stored as 0x00, 0xEC.
                int iRandom = (int)(BitConverter.ToUInt32(rndBytes, 0) % 0xff) + 1;
                encryptionKeyId = (ushort)iRandom;
                byte[] rd = new byte[] { (byte)(iRandom >> 8), (byte)iRandom };
                System.Array.Copy(rd, 0, head, 26, rd.Length);
                // 将发票数据信息取出并进行安全验证码生成
                string invstr = string.Empty;
                // Only a result equal to the value lastError was reset to counts as success;
                // anything else is logged and gives null, and invstr is hashed only on success.
                string sreRet = BuildInvoiceContent(fpxx, out invstr, false);
                if (sreRet != ResourceStrings.StringLookup.AJHOYSOkPT(2406)) {
                    logger.Error(ResourceStrings.StringLookup.AJHOYSOkPT(21408) + sreRet);
                    return null;
                }

                byte[] invbytes = md5.ComputeHash(Alritec.Framework.Plugin.Core.Util.ToolUtil.GetBytes(invstr));
                // Only bytes 2 and 6 of the invoice-text digest are kept, at offsets 28 and 29.
                byte[] rand = new byte[] { invbytes[2], invbytes[6] };
                System.Array.Copy(rand, 0, head, 28, rand.Length);

                // 添加明细
                byte[] spnum = new byte[] { (byte)fpxx.Mxxx.Count };
                // The item count is cast to one byte, so counts above 255 wrap, e.g. 300 becomes
                // 44.
                System.Array.Copy(spnum, 0, head, 30, spnum.Length);

                return head;
            }
            catch (Exception e) {
                // Any exception, including overruns of the fixed buffers, is logged with its
                // message, lastError gets a separate looked-up value, and null is returned.
                logger.Error(ResourceStrings.StringLookup.AJHOYSOkPT(21466) + e.Message);
                lastError = ResourceStrings.StringLookup.AJHOYSOkPT(15640);
                return null;
            }
        }

        /// <summary>
        /// Checks every item in Mxxx, then every item in Qdxx when it is non-null, and returns the
        /// first error string found, or otherwise the looked-up value BuildHeaderBytes treats as
        /// success. An item fails when its name or unit gives GetSplitLineCount 3. Mxxx must be
        /// non-null.
        /// </summary>
        private String ValidateGoodsItems(InvoiceRecord fpxx) {
            int lineNo = 1;
            foreach (Dictionary<InvoiceItemField, string> fpxx_spxx in fpxx.Mxxx) {
                // A missing SPMC or JLDW key throws KeyNotFoundException; null values are measured
                // as empty strings, which always pass.
                String spName = fpxx_spxx[InvoiceItemField.SPMC];
                String spUnit = fpxx_spxx[InvoiceItemField.JLDW];
                if (spName == null) spName = string.Empty;
                if (spUnit == null) spUnit = string.Empty;
                
                // The name is tested before the unit, so an item failing both reports only the
                // name error.
                if (GetSplitLineCount(fpxx.fplx, SplittingField.Spmc, spName) == 3) {
                    logger.Error(ResourceStrings.StringLookup.AJHOYSOkPT(21494) + lineNo.ToString() + ResourceStrings.StringLookup.AJHOYSOkPT(21522));
                    return ResourceStrings.StringLookup.AJHOYSOkPT(21540);
                }
                if (GetSplitLineCount(fpxx.fplx, SplittingField.Jldw, spUnit) == 3) {
                    logger.Error(ResourceStrings.StringLookup.AJHOYSOkPT(21494) + lineNo.ToString() + ResourceStrings.StringLookup.AJHOYSOkPT(21552));
                    return ResourceStrings.StringLookup.AJHOYSOkPT(21570);
                }
                lineNo++;
            }

            if (fpxx.Qdxx != null) {
                // Numbering restarts at 1 for Qdxx, so logged line numbers count within each list.
                lineNo = 1;
                foreach (Dictionary<InvoiceItemField, string> fpxx_spxx in fpxx.Qdxx) {
                    String spName = fpxx_spxx[InvoiceItemField.SPMC];
                    String spUnit = fpxx_spxx[InvoiceItemField.JLDW];
                    if (spName == null) spName = string.Empty;
                    if (spUnit == null) spUnit = string.Empty;

                    if (GetSplitLineCount(fpxx.fplx, SplittingField.Spmc, spName) == 3) {
                        logger.Error(ResourceStrings.StringLookup.AJHOYSOkPT(21494) + lineNo.ToString() + ResourceStrings.StringLookup.AJHOYSOkPT(21522));
                        return ResourceStrings.StringLookup.AJHOYSOkPT(21540);
                    }
                    if (GetSplitLineCount(fpxx.fplx, SplittingField.Jldw, spUnit) == 3) {
                        logger.Error(ResourceStrings.StringLookup.AJHOYSOkPT(21494) + lineNo.ToString() + ResourceStrings.StringLookup.AJHOYSOkPT(21552));
                        return ResourceStrings.StringLookup.AJHOYSOkPT(21570);
                    }
                    lineNo++;
                }
            }

            return ResourceStrings.StringLookup.AJHOYSOkPT(2406);
        }

        /// <summary>
        /// Estimates the print lines inStr needs: 0 means the first line holds it, 1 two lines, 2
        /// three lines, and 3 anything longer. ZYFP and PTFP use identical bounds; any other type
        /// or field leaves them at 0, so a non-empty string returns 3. Null or empty input returns
        /// 0.
        /// </summary>
        private int GetSplitLineCount(InvoiceType2 type, SplittingField field, string inStr) {
            int iResult = 0;
            //该行可用字节数
            double iTotallength = 0;
            double iRightbound = 0, iLeftbound = 0, iRightboundTail = 0;

            if (string.IsNullOrEmpty(inStr)) {
                return iResult;
            }

            iRightbound = 0;
            iLeftbound = 0;
            iRightboundTail = 0;

            if (type == InvoiceType2.ZYFP) {
                if (field == SplittingField.Spmc) {
                    iRightbound = 194;
                    iLeftbound = 1;
                    iRightboundTail = 10;
                }
                else if (field == SplittingField.Jldw) {
                    iRightbound = 46;
                    iLeftbound = 1;
                    iRightboundTail = 1;
                }
            }
            else if (type == InvoiceType2.PTFP) {
                if (field == SplittingField.Spmc) {
                    iRightbound = 194;
                    iLeftbound = 1;
                    iRightboundTail = 10;
                }
                else if (field == SplittingField.Jldw) {
                    iRightbound = 46;
                    iLeftbound = 1;
                    iRightboundTail = 1;
                }
            }

            iTotallength = 0;//已累计字节数
            // On the first line a double-byte character, by ToolUtil.GetByteCount, costs 12 units
            // and a single-byte one 6, each plus iLeftbound, and the line ends before total +
            // width + 1.5 would pass iRightbound − 10. For Spmc that limit is 184, so 14 wide
            // characters fit (13 × 14 = 182); for Jldw it is 36, so 2 fit.
            int iMaxCharacterCount = 12;

            //计算商品首行
            int i = 0;
            for (i = 0; i < inStr.Length; i++) {
                char charTemp = inStr[i];
                double iCharacterCount = iMaxCharacterCount;
                int iByteCount = Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(charTemp.ToString());
                if (iByteCount == 1) {
                    //半角英文数字，占用半个中文汉字
                    iCharacterCount = iMaxCharacterCount / 2;
                }

                if (iTotallength + iCharacterCount + 1.5 > (iRightbound - 10)) {
                    //+1.5目的是保证不要太贴边
                    break;
                }
                else {
                    iTotallength = iTotallength + iCharacterCount + iLeftbound;
                }
            }
            if (i == inStr.Length) {
                //如果被循环完毕，那么意味着只有首行就足够打印商品名称和商品代码
                return iResult;
            }

            //计算商品尾行
            iMaxCharacterCount = 7;
            // The second pass restarts at index 0 with widths 7 for wide and 4 for narrow
            // characters (7 / 2 rounded up), against iRightbound − iRightboundTail. For Spmc the
            // limit is 184 and 23 wide characters fit, so names of 15 to 23 wide characters return
            // 1; for Jldw the limit is 45 and 5 fit.
            iTotallength = 0;//已累计字节数
            for (i = 0; i < inStr.Length; i++) {
                char charTemp = inStr[i];
                double iCharacterCount = iMaxCharacterCount;
                int iByteCount = Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(charTemp.ToString());
                if (iByteCount == 1) {
                    //半角英文数字，占用半个中文汉字
                    iCharacterCount = iMaxCharacterCount % 2 == 0 ? iMaxCharacterCount / 2 : iMaxCharacterCount / 2 + 1;
                }

                if (iTotallength + iCharacterCount > (iRightbound - iRightboundTail)) {
                    break;
                }
                else {
                    iTotallength = iTotallength + iCharacterCount + iLeftbound;
                }
            }
            if (i == inStr.Length) {
                //如果被循环完毕，那么意味着只有两行就足够打印商品名称和商品代码
                return 1;
            }

            //计算商品中间行
            iTotallength = 0;//已累计字节数
            // i is not reset, so this pass continues where the second stopped, with only the total
            // reset. A Spmc of up to 46 wide characters returns 2 and 47 returns 3; a Jldw of 10
            // returns 2 and 11 returns 3.
            for (; i < inStr.Length; i++) {
                char charTemp = inStr[i];
                double iCharacterCount = iMaxCharacterCount;
                int iByteCount = Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(charTemp.ToString());
                if (iByteCount == 1) {
                    //半角英文数字，占用半个中文汉字
                    iCharacterCount = iMaxCharacterCount % 2 == 0 ? iMaxCharacterCount / 2 : iMaxCharacterCount / 2 + 1;
                }

                if (iTotallength + iCharacterCount > (iRightbound - iRightboundTail)) {
                    break;
                }
                else {
                    iTotallength = iTotallength + iCharacterCount + iLeftbound;
                }
            }
            if (i == inStr.Length) {
                //如果被循环完毕，那么意味着只有三行就足够打印商品名称和商品代码
                return 2;
            }

            return 3;
        }

        /// <summary>
        /// Wraps inStr greedily using the first-line metrics of GetSplitLineCount for every line:
        /// 12 units per double-byte and 6 per single-byte character plus iLeftbound, closing a line
        /// before total + 1.5 would pass iRightbound − 10. Empty input yields one empty string;
        /// null inStr throws.
        /// </summary>
        private List<string> SplitTextLines(InvoiceType2 type, SplittingField field, string inStr) {
            //该行可用字节数
            double iTotallength = 0;
            double iRightbound = 0, iLeftbound = 0;
            //已累计的字符串
            string currentPrintStr = "";
            //输出字符串列表
            List<string> outStrList = new List<string>();

            iRightbound = 0;
            iLeftbound = 0;

            if (type == InvoiceType2.ZYFP) {
                if (field == SplittingField.Spmc) {
                    iRightbound = 194;
                    iLeftbound = 1;
                }
                else if (field == SplittingField.Jldw) {
                    iRightbound = 46;
                    iLeftbound = 1;
                }
            }
            else if (type == InvoiceType2.PTFP) {
                if (field == SplittingField.Spmc) {
                    iRightbound = 194;
                    iLeftbound = 1;
                }
                else if (field == SplittingField.Jldw) {
                    iRightbound = 46;
                    iLeftbound = 1;
                }
            }

            iTotallength = 0;//已累计字节数
            currentPrintStr = "";
            for (int i = 0; i < inStr.Length; i++) {
                char charTemp = inStr[i];
                double iCharacterCount = 12;
                int iByteCount = Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(charTemp.ToString());
                if (iByteCount == 1) {
                    //半角英文数字，占用半个中文汉字
                    iCharacterCount = 6;
                }

                // Example: for Spmc 14 wide characters fit per line, so 30 give lines of 14, 14
                // and 2. When a character cannot fit even on an empty line, as with an unknown
                // type or field whose bound is 0, an empty string is emitted before it.
                if (iTotallength + iCharacterCount + 1.5 > (iRightbound - 10)) {
                    //+1.5目的是保证不要太贴边
                    outStrList.Add(currentPrintStr);
                    currentPrintStr = charTemp.ToString();
                    // The new line's total starts as if the character had been added to an empty
                    // line, matching the else branch.
                    iTotallength = iCharacterCount + iLeftbound;
                }
                else {
                    currentPrintStr = currentPrintStr + charTemp.ToString();
                    iTotallength = iTotallength + iCharacterCount + iLeftbound;
                }
            }

            //输出当前已添加字符
            if (currentPrintStr.Length > 0) {
                outStrList.Add(currentPrintStr);
            }

            if (outStrList.Count == 0) {
                outStrList.Add("");
            }

            return outStrList;
        }
        
        /// <summary>
        /// 将Fpxx转换为Fpjhxx类型的信息
        /// </summary>
        /// <param name="fpxx"></param>
        /// <returns></returns>
        private DocumentRecord BuildTaxBlock(InvoiceRecord fpxx, InvoiceRecord fpxx_zh) {
            String allinfo = fpxx_zh.gfmc + fpxx_zh.xfmc;
            // Apart from fpxx's item count, every value comes from fpxx_zh. txInfo holds buyer,
            // seller, both item counts, then a name, unit, rate triple per item; txInfo_nonconvert
            // lacks fpxx's count, so its triples start at index 3 and txInfo's at 4.
            List<String> txInfo = new List<String>();
            List<String> txInfo_nonconvert = new List<String>();
            // sbMx starts with a looked-up head and gains one marker per item after the first: one
            // marker when the item's BZ number equals the previous item's, the other when it
            // differs. mxStruct is later read character by character, where '1' sets a bit.
            string sMxHead = ResourceStrings.StringLookup.AJHOYSOkPT(11392);
            StringBuilder sbMx = new StringBuilder(sMxHead);
            // 发票头信息
            txInfo.Add(fpxx_zh.gfmc);
            txInfo_nonconvert.Add(fpxx_zh.gfmc);
            txInfo.Add(fpxx_zh.xfmc);
            txInfo_nonconvert.Add(fpxx_zh.xfmc);
            // 发票商品明细数量
            txInfo.Add(fpxx.Mxxx.Count.ToString());
            txInfo.Add(fpxx_zh.Mxxx.Count.ToString());
            txInfo_nonconvert.Add(fpxx_zh.Mxxx.Count.ToString());
            
            int iLine = 1;
            int iprev = 0;
            foreach (Dictionary<InvoiceItemField, string> dictSpxx in fpxx_zh.Mxxx) {
                int hhbz = int.Parse(dictSpxx[InvoiceItemField.BZ]);
                if (iLine > 1) {
                    if (hhbz == iprev) {
                        sbMx.Append(ResourceStrings.StringLookup.AJHOYSOkPT(486));
                    } else {
                        sbMx.Append(ResourceStrings.StringLookup.AJHOYSOkPT(480));
                    }
                }
                iprev = hhbz;
                String xhmc = dictSpxx[InvoiceItemField.SPMC];
                String dw = dictSpxx[InvoiceItemField.JLDW];
                String sl = dictSpxx[InvoiceItemField.SL];
                // 追加报文
                allinfo = allinfo + xhmc + dw;
                // 目标信息
                txInfo.Add(xhmc);
                txInfo_nonconvert.Add(xhmc);
                txInfo.Add(dw);
                txInfo_nonconvert.Add(dw);

                if (sl != null && !sl.Equals("")) {
                    // 根据标志求和税率
                    string rate = ComputeFloatNumber(sl, 9);
                    allinfo = allinfo + rate;
                    // 目标信息
                    txInfo.Add(rate);
                    string rate_nonconvert = ComputeFloatNumber(sl, 9);
                    if (string.IsNullOrEmpty(rate_nonconvert)) {
                        logger.Error(ResourceStrings.StringLookup.AJHOYSOkPT(21582) + sl);
                        return null;
                    }
                    txInfo_nonconvert.Add(rate_nonconvert);
                } else {
                    // With no rate, an empty entry keeps every item at three slots in both lists,
                    // which the index arithmetic below relies on.
                    allinfo = allinfo != null ? allinfo : "";
                    txInfo.Add("");
                    txInfo_nonconvert.Add("");
                }
                iLine++;
            }

            // 明细描述
            string mxStruct = sbMx.ToString();
            
            // 发票头信息长度和发票数量 用一个字符保存
            byte[] lenxx = new byte[30];
            // lenxx has one byte per txInfo entry, so with 4 + 3n entries at most 8 items fit (28
            // bytes); a ninth needs 31 and throws IndexOutOfRangeException.
            for (int i = 0; i < txInfo.Count; ++i) {
                // Index 2 puts fpxx's count, with bit 3 set, into the high nibble, and index 3 ORs
                // the converted count into the low nibble of that same byte; e.g. counts 3 and 5
                // give ((8 | 3) << 4) | 5 = 0xB5. Only the low four bits of (8 | count) survive
                // the byte cast.
                if ((i == 2)) {
                   
                    // 发票数量
                    lenxx[i] = (byte)(((1 << 3) | int.Parse(txInfo[i])) << 4);
     
                }
                else if ((i == 3)) {
               
                    // 商品名称标志
                    lenxx[i - 1] |= (byte)(int.Parse(txInfo[i]));
                    // 明细信息设置
                    for (int j = 0; j < mxStruct.Length; ++j) {
                        byte flag = 1;
                        if (mxStruct[j] == '1') {
                            // Character j of mxStruct sets bit 7 − j of lenxx[3], so '1' at
                            // positions 0 and 2 gives 0xA0.
                            flag <<= (8 - (j + 1));
                            lenxx[i] |= flag;
                        }
                    }
                }
                else {
                    // Each other entry stores its byte count as one byte, so counts above 255
                    // wrap.
                    lenxx[i] = (byte)Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(txInfo[i]);
                }
            }
            // 明细信息生成
            byte[] temp_arraylenxx = new byte[txInfo.Count];
            // Only the first txInfo.Count bytes of lenxx are kept; these are the raw data
            // BuildHeaderBytes copies and hashes.
            System.Array.Copy(lenxx, 0, temp_arraylenxx, 0, temp_arraylenxx.Length);

            byte[] spxx = new byte[460];
            int nSpUsedLen = 0;
            // Walks txInfo_nonconvert into a 460-byte buffer: the count as one byte at index 2,
            // each rate (index 5, 8, 11 …, where i % 3 == 2) as its length only, and every other
            // entry as a length byte plus bitmap bytes.
            for (int i = 0; i < txInfo_nonconvert.Count; ++i) {
                String info = txInfo_nonconvert[i];
                byte[] temp_spxx = new byte[15];
                if (i == 2) {
                    int len = int.Parse(info);
                    // 赋值明细长度
                    temp_spxx[0] = (byte)len;
                    // 拷贝明细信息
                    System.Array.Copy(temp_spxx, 0, spxx, nSpUsedLen, 1);
                    nSpUsedLen += 1;
                }
                else {
                    if (i > 3 && (i % 3) == 2) {                        

                        int len = info.Length;
                        // 赋值明细长度
                        temp_spxx[0] = (byte)len;
                        // 拷贝明细信息
                        System.Array.Copy(temp_spxx, 0, spxx, nSpUsedLen, 1);
                        nSpUsedLen += 1;
                    }
                    else {
                        int len = info.Length;
                        int headlen = 1;
                        if (len > 0) {
                            // headlen is 1 + ceil(len / 8): a 10-character name takes 1 + 2 = 3
                            // bytes. temp_spxx has 15 bytes, so entries longer than 112 characters
                            // make Array.Copy throw.
                            headlen += (len / 8);
                            if (len % 8 > 0) {
                                ++headlen;
                            }
                            // 赋值明细长度
                            temp_spxx[0] = (byte)len;
                            // 构建感叹号矩阵 前面有长度 所以len加1
                            #region

                            StringBuilder sb = new StringBuilder();
                            // One marker per character, chosen by whether ToolUtil.GetByteCount
                            // reports 2 bytes for it; the resulting string goes to FillBitRows
                            // along with temp_spxx.
                            for (int k = 0; k < info.Length; k++) {
                                if (Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(info[k].ToString()) == 2) {
                                    sb.Append(ResourceStrings.StringLookup.AJHOYSOkPT(480));
                                }
                                else {
                                    sb.Append(ResourceStrings.StringLookup.AJHOYSOkPT(486));
                                }
                            }
                            string strInter = sb.ToString();
                            FillBitRows(strInter, ref temp_spxx);

                            #endregion

                            // 写入矩阵
                            System.Array.Copy(temp_spxx, 0, spxx, nSpUsedLen, headlen);

                            nSpUsedLen += headlen;
                        }
                        else {
                            // An empty entry is written as a single zero length byte.
                            temp_spxx[0] = 0;
                            // 拷贝明细信息
                            System.Array.Copy(temp_spxx, 0, spxx, nSpUsedLen, 1);
                            nSpUsedLen += 1;
                        }
                    }
                }
            }
            // The buffer is trimmed to the bytes actually written; entries exceeding 460 bytes in
            // total make an earlier Array.Copy throw.
            byte[] temp_spxx2 = new byte[nSpUsedLen];
            // 拷贝产生的明细信息
            System.Array.Copy(spxx, 0, temp_spxx2, 0, temp_spxx2.Length);

            DocumentRecord result = new DocumentRecord();
            result.SetTitle(allinfo);
            result.SetEntries(txInfo);
            result.SetTags(txInfo_nonconvert);
            result.SetSourcePath(mxStruct);
            result.SetRawData(temp_arraylenxx);
            result.SetContentBytes(temp_spxx2);

            return result;
        }
        /// <summary>
        /// Encodes one record like BuildTaxBlock but with a single item count, so both lists share
        /// the 3 + 3n layout and lenxx fits up to 9 items (30 bytes). No item marker string is
        /// built, and the per-character markers come from regex replacements instead of byte
        /// counts.
        /// </summary>
        private DocumentRecord BuildSingleTaxBlock(InvoiceRecord fpxx) {
            String allinfo = fpxx.gfmc + fpxx.xfmc;
            List<String> txInfo = new List<String>();
            List<String> txInfo_nonconvert = new List<String>();
            // 发票头信息
            txInfo.Add(fpxx.gfmc);
            txInfo_nonconvert.Add(fpxx.gfmc);
            txInfo.Add(fpxx.xfmc);
            txInfo_nonconvert.Add(fpxx.xfmc);
            txInfo.Add(fpxx.Mxxx.Count.ToString());
            txInfo_nonconvert.Add(fpxx.Mxxx.Count.ToString());
            
            foreach (Dictionary<InvoiceItemField, string> dictSpxx in fpxx.Mxxx) {
                String xhmc = dictSpxx[InvoiceItemField.SPMC];
                String dw = dictSpxx[InvoiceItemField.JLDW];
                String sl = dictSpxx[InvoiceItemField.SL];
                // 追加报文
                allinfo = allinfo + xhmc + dw;
                // 目标信息
                txInfo.Add(xhmc);
                txInfo_nonconvert.Add(xhmc);
                txInfo.Add(dw);
                txInfo_nonconvert.Add(dw);

                if (sl != null && !sl.Equals("")) {
                    // 根据标志求和税率
                    string rate = ComputeFloatNumber(sl, 9);
                    allinfo = allinfo + rate;
                    // 目标信息
                    txInfo.Add(rate);

                    string rate_nonconvert = ComputeFloatNumber(sl, 9);
                    if (string.IsNullOrEmpty(rate_nonconvert)) {
                        logger.Error(ResourceStrings.StringLookup.AJHOYSOkPT(21624) + sl);
                        return null;
                    }

                    //非转换后的信息
                    txInfo_nonconvert.Add(rate_nonconvert);
                }
                else {
                    allinfo = allinfo != null ? allinfo : "";
                    txInfo.Add("");
                    txInfo_nonconvert.Add("");
                }
            }

            // 发票头信息长度和发票数量
            byte[] lenxx = new byte[30];
            for (int i = 0; i < txInfo.Count; ++i) {
                if (i == 2) {
                    // 发票数量
                    lenxx[i] = Byte.Parse(txInfo[i]);
                }
                else {
                    lenxx[i] = (byte)Alritec.Framework.Plugin.Core.Util.ToolUtil.GetByteCount(txInfo[i]);
                }
            }
            // 明细信息生成
            byte[] temp_arraylenxx = new byte[txInfo.Count];
            System.Array.Copy(lenxx, 0, temp_arraylenxx, 0, temp_arraylenxx.Length);

            byte[] spxx = new byte[460];
            int nSpUsedLen = 0;
            for (int i = 0; i < txInfo_nonconvert.Count; ++i) {
                // 明细信息
                String info = txInfo_nonconvert[i];
                byte[] temp_spxx = new byte[15];
                if (i == 2) {
                    int num = int.Parse(info);
                    // 数量写入
                    temp_spxx[0] = (byte)num;
                    // 拷贝明细信息
                    System.Array.Copy(temp_spxx, 0, spxx, nSpUsedLen, 1);
                    nSpUsedLen += 1;
                }
                else {
                    // Same index rule as BuildTaxBlock: indexes 5, 8, 11 … are rates, stored by
                    // length only.
                    if (i > 3 && (i % 3) == 2) {
                        int len = info.Length;
                        // 赋值明细长度
                        temp_spxx[0] = (byte)len;
                        // 拷贝明细信息
                        System.Array.Copy(temp_spxx, 0, spxx, nSpUsedLen, 1);
                        nSpUsedLen += 1;
                    }
                    else {
                        int len = info.Length;
                        int headlen = 1;
                        if (len > 0) {
                            headlen += (len / 8);
                            if (len % 8 > 0) {
                                ++headlen;
                            }
                            // 赋值明细长度
                            temp_spxx[0] = (byte)len;
                            // 构建感叹号矩阵 前面有长度 所以len加1

                            #region

                            string strInter = Regex.Replace(Regex.Replace(info, ResourceStrings.StringLookup.AJHOYSOkPT(21670), ResourceStrings.StringLookup.AJHOYSOkPT(486), RegexOptions.IgnoreCase), ResourceStrings.StringLookup.AJHOYSOkPT(21684), ResourceStrings.StringLookup.AJHOYSOkPT(480), RegexOptions.IgnoreCase);
                            // The marker string comes from two case-insensitive replacements with
                            // looked-up patterns, using the same two replacement markers
                            // BuildTaxBlock uses.
                            FillBitRows(strInter, ref temp_spxx);
                            #endregion
                            
                            // 写入矩阵
                            System.Array.Copy(temp_spxx, 0, spxx, nSpUsedLen, headlen);
                            // 行长度累加
                            nSpUsedLen += headlen;
                        }
                        else {
                            temp_spxx[0] = 0;
                            // 拷贝明细信息
                            System.Array.Copy(temp_spxx, 0, spxx, nSpUsedLen, 1);
                            nSpUsedLen += 1;
                        }
                    }
                }
            }
            byte[] temp_spxx2 = new byte[nSpUsedLen];
            // 拷贝产生的明细信息
            System.Array.Copy(spxx, 0, temp_spxx2, 0, temp_spxx2.Length);

            DocumentRecord result = new DocumentRecord();
            result.SetTitle(allinfo);
            result.SetEntries(txInfo);
            result.SetTags(txInfo_nonconvert);
            //存放感叹号矩阵 为空的情况
            result.SetSourcePath(string.Empty);
            result.SetRawData(temp_arraylenxx);
            result.SetContentBytes(temp_spxx2);

            return result;
        }
        /// <summary>
        /// 将16进制格式的字符串转换为byte数组
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        private byte[] ParseHexInput(string strData) {
            if (strData == null || strData.Length != 108) {
                throw new ArgumentException(ResourceStrings.StringLookup.AJHOYSOkPT(21700));
            }
            
            string data = MapDigitsToLetters(strData);
            byte[] ret = HexStringToBytes(data);

            return ret;
        }

        /// <summary>
        /// Decodes pairs of hex digits, high nibble first: "1F" becomes 0x1F (31). An odd length
        /// leaves the last character unread, and a non-hex character makes Convert.ToByte throw
        /// FormatException.
        /// </summary>
        private byte[] HexStringToBytes(string temp) {
            Byte[] ret = new Byte[temp.Length / 2];
            int bi = 0;
            while (bi < temp.Length - 1) {
                ret[bi / 2] = (byte)((Convert.ToByte(temp[bi].ToString(), 16) << 4) + Convert.ToByte(temp[bi + 1].ToString(), 16));
                bi += 2;
            }
            return ret;
        }
    }
}
