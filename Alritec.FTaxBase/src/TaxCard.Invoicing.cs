/*
 * Issues invoices on the tax card and reads invoice-volume data and the card clock from it. Each
 * card operation does the same three steps: BuildCommandPacket turns a command code, a mode and a
 * list of string parameters into a packet; ExecuteCardCommand sends it and fills a response
 * buffer; LastErrorCode is set from the result. Reads of RetCode and responseBuffer that follow
 * only make sense right after that call. CreateInvoice checks the rules, encodes the invoice
 * fields, adds length-prefixed blocks past offset 1000, then parses the reply into an
 * InvoiceResult. The string-returning overloads wrap the typed calls and report LastErrorCode and
 * BufferLength as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;

namespace Alritec.FTaxBase
{
    public partial class TaxCard
    {
        #region 金税卡操作

        #region 创建发票的函数
        //生成发票数据
        public InvoiceResult CreateInvoice(
            string invoiceNo, //发票号码
            double amount,  //发票金额
            double totalAmount,  //价税合计
            double taxAmount,  //发票税额
            string buyerTaxCode, //购方识别号
            string invoiceCode, //发票代码
            byte[] cipherArea,   //密码区
            InvoiceType invoiceType, //发票类型
            byte[] detailBytes, //专用发票明细信息
            string goodsName, //货物或应税劳务、服务名称
            string remark, //发票备注
            object[] issueOptions, //开票选项
            object[] redOptions  //红字发票信息
            )
        {
            // All three conditions must hold: ISXGM set, QuotaFlag equal to the resource 5030
            // string, and a special invoice type. When they do, the call stops with error 1999
            // before anything is logged or sent to the card.
            bool isRestrictedSpecial = this.SqDetailList.ISXGM && this.QuotaInfo.QuotaFlag == AppResources.ResourceStrings.GetString(5030) && invoiceType == InvoiceType.special;
            //小规模纳税人开具专用发票受限
            if (isRestrictedSpecial)
            {
                // The result is the default InvoiceResult, so callers can see the failure only
                // through LastErrorCode.
                this.LastErrorCode = 1999;
                return default(InvoiceResult);
            }
            AppLogger.TraceLog.Write(string.Format(AppResources.ResourceStrings.GetString(6302), new object[0]));
            // Logs all inputs through the resource 6448 format. The cipher area and detail bytes
            // are decoded with the encoding named by resource 1336, and a null array becomes the
            // resource 5680 string, so the format always gets eleven arguments.
            string format = AppResources.ResourceStrings.GetString(6448);
            object[] array = new object[11];
            array[0] = invoiceNo;
            array[1] = amount.ToString();
            array[2] = totalAmount.ToString();
            array[3] = taxAmount.ToString();
            array[4] = buyerTaxCode;
            array[5] = invoiceCode;
            array[6] = ((cipherArea != null) ? Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetString(cipherArea) : AppResources.ResourceStrings.GetString(5680));
            array[7] = ((int)invoiceType).ToString();
            array[8] = ((detailBytes != null) ? Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetString(detailBytes) : AppResources.ResourceStrings.GetString(5680));
            array[9] = goodsName;
            array[10] = remark;
            AppLogger.TraceLog.Write(string.Format(format, array));

            // sw times the whole call and is reported at the end. sw2 further down times only the
            // card command.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            //红字标志
            byte redFlag = 0;
            List<string> redDetails = null;
            // redOptions is used only when it holds at least two items. Item 0 is compared as text
            // with resource 5036. Item 1 must be a List<string> of details; any other type yields
            // null through the as cast.
            if (redOptions != null && redOptions.Length > 1)
            {
                string redType = (redOptions[0] == null) ? "" : redOptions[0].ToString();
                redDetails = ((redOptions[1] == null) ? null : (redOptions[1] as List<string>));
                if (redType == AppResources.ResourceStrings.GetString(5036))
                {
                    // At least one of ISCPYSC or ISCPYJX must be set, or the call fails with
                    // 12005. With only ISCPYSC set, redFlag stays 0 and no records are applied,
                    // but issuing continues.
                    bool hasNoRights = !this.InventoryOptions.ISCPYSC && !this.InventoryOptions.ISCPYJX;
                    if (hasNoRights)
                    {
                        this.LastErrorCode = 12005;
                        return default(InvoiceResult);
                    }
                    this.LastErrorCode = 0;
                    bool canRedInput = this.InventoryOptions.ISCPYJX;
                    if (canRedInput)
                    {
                        // redFlag 1 is later written to packet byte 997. A non-negative amount
                        // runs ApplyOilRecords mode 1 with true before anything is sent. A
                        // negative amount uses mode 2, except on special invoices.
                        redFlag = 1;
                        bool isPositive = amount >= 0.0;
                        if (isPositive)
                        {
                            this.LastErrorCode = ApplyOilRecords(1, redDetails, true);
                        }
                        else
                        {
                            // ISCPYJX is already known to be true inside this branch, so this test
                            // depends only on the invoice type being special; such invoices send
                            // redFlag 0 and apply no records.
                            bool isSpecialRed = invoiceType == InvoiceType.special && this.InventoryOptions.ISCPYJX;
                            if (isSpecialRed)
                            {
                                redFlag = 0;
                            }
                            else
                            {
                                this.LastErrorCode = ApplyOilRecords(2, redDetails, true);
                            }
                        }
                    }
                    // Any nonzero code from ApplyOilRecords ends the call before the card is
                    // contacted.
                    bool hasError = this.LastErrorCode != 0;
                    if (hasError)
                    {
                        return default(InvoiceResult);
                    }
                }
                else
                {
                    // A red type that does not match is only logged. The invoice is then issued as
                    // a normal one with redFlag 0.
                    AppLogger.TraceLog.Write(AppResources.ResourceStrings.GetString(6638));
                }
            }
            InvoiceResult invoiceResult = default(InvoiceResult);
            // invoiceCode must not be null here. Codes shorter than 16 characters are sent whole.
            // Longer ones send only their last three characters; for example, a 20-character code
            // sends characters 17 to 19.
            int codeLength = invoiceCode.Length;
            string shortCode;
            if (codeLength < 16)
            {
                shortCode = invoiceCode;
            }
            else
            {
                int fullLength = invoiceCode.Length;
                shortCode = invoiceCode.Substring(fullLength - 3, 3);
            }

            // Buyer text is encoded with the resource 1336 encoding. The 32-byte cipher area is
            // put in front only when its first 10 bytes, read with Encoding.Default, equal
            // resource 5692 and the type is neither transportation nor vehicle sales.
            byte[] buyerBytes = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetBytes(buyerTaxCode);
            //密码区有效时，购方信息前拼接密码区
            if (cipherArea != null && cipherArea.Length == 32 && Encoding.Default.GetString(cipherArea, 0, 10) == AppResources.ResourceStrings.GetString(5692))
            {
                if (invoiceType != InvoiceType.transportation && invoiceType != InvoiceType.vehiclesales)
                {
                    buyerBytes = CommonTool.ByteArrayMerge(cipherArea, buyerBytes);
                }
            }
            //购方识别号截取数据
            int buyerLength = buyerBytes.Length;
            string buyerField;
            // Once the buyer bytes pass 20 (always so after a 32-byte cipher merge), the parameter
            // holds the resource 5716 string or the first 16 characters of a long invoice code
            // instead of the buyer code. The full bytes still go into the packet at offset 1004.
            if (buyerLength > 20)
            {
                if (codeLength < 16)
                {
                    buyerField = AppResources.ResourceStrings.GetString(5716);
                }
                else
                {
                    buyerField = invoiceCode.Substring(0, 16);
                }
            }
            else
            {
                buyerField = buyerTaxCode;
            }

            List<string> parameters = new List<string>();
            // The first parameter comes from ComputeInvoiceOffset. Its second argument is the only
            // place the sign of amount reaches the card, since the amounts below are sent as
            // absolute values.
            parameters.Add(ComputeInvoiceOffset(false, amount < 0.0, totalAmount).ToString());
            parameters.Add
                (
                totalAmount.ToString(AppResources.ResourceStrings.GetString(5740))
                ); //价税合计
            parameters.Add(shortCode); //发票代号

            if (this.cardType != CTaxCardType.tctFuelTax)
            {
                string encodedNo = "";
                int length = invoiceNo.Length;
                // Each character is cast to byte, which keeps its low 8 bits. It is XORed with 193
                // and with index mod 16, and, except in the last three positions, with the
                // character at length-1-index%3. Example with "12345678": '1' is 0x31, XOR 193
                // gives 0xF0, XOR 0 stays 0xF0, and XOR '8' (0x38) gives 0xC8.
                for (byte index = 0; index < invoiceNo.Length; index += 1)
                {
                    byte value = (byte)invoiceNo[index];
                    value ^= 193;
                    value ^= (byte)(index % 16);
                    bool isTail = index >= length - 3;
                    if (!isTail)
                    {
                        value ^= (byte)invoiceNo[length - 1 - index % 3];
                    }
                    // Each encoded byte becomes two letters: high nibble plus 97 and low nibble
                    // plus 107. So 0xC8 gives 12+97='m' and 8+107='s', and an 8-character number
                    // becomes 16 letters.
                    encodedNo += (char)((value >> 4) + 97);
                    encodedNo += (char)((value & 15) + 107);
                }
                parameters.Add(encodedNo);
            }
            else
            {
                // Fuel tax cards get the invoice number unchanged.
                parameters.Add(invoiceNo);
            }
            parameters.Add((taxAmount < 0.0) ? Math.Abs(taxAmount).ToString() : taxAmount.ToString()); //发票税额

            parameters.Add((amount < 0.0) ? Math.Abs(amount).ToString() : amount.ToString()); //发票金额
            parameters.Add(buyerField); //购方识别号


            // The invoice type is added only for card types at or above tctPlain, so every later
            // parameter moves by one position depending on the card type.
            if (this.cardType >= CTaxCardType.tctPlain)
            {
                parameters.Add(((int)invoiceType).ToString());
            }
            if (invoiceType == InvoiceType.transportation)
            {
                parameters.Add(AppResources.ResourceStrings.GetString(5030));
            }
            else
            {
                if (invoiceType == InvoiceType.vehiclesales)//机动车 开票时间
                {
                    // Cuts the date-time field out of buyerTaxCode. The loop skips past three
                    // resource 5752 separators, keeps text up to the next one, replaces resource
                    // 5758 with 5764 and caps it at 17 characters. For fields A, B, C, D, E, field
                    // D is taken. If the last separator is missing, Substring(0, -1) throws
                    // ArgumentOutOfRangeException.
                    string s = buyerTaxCode;
                    for (int i = 0; i < 3; i++)
                    {
                        s = s.Substring(s.IndexOf(AppResources.ResourceStrings.GetString(5752)) + 1);
                    }
                    s = s.Substring(0, s.IndexOf(AppResources.ResourceStrings.GetString(5752)));
                    s = s.Replace(AppResources.ResourceStrings.GetString(5758), AppResources.ResourceStrings.GetString(5764));
                    if (s.Length > 17)
                        s = s.Substring(0, 17);
                    AppLogger.TraceLog.Write(AppResources.ResourceStrings.GetString(5834) + s);
                    parameters.Add(s);
                }
                else
                {
                    if (invoiceType == InvoiceType.secondhandcar) //二手车 开票时间
                    {
                        // Same extraction as for vehicle sales, but it skips 19 separators, so the
                        // twentieth field is taken, and the length is not capped.
                        string s1 = buyerTaxCode;
                        for (int i = 0; i < 19; i++)
                        {
                            s1 = s1.Substring(s1.IndexOf(AppResources.ResourceStrings.GetString(5752)) + 1);
                        }
                        s1 = s1.Substring(0, s1.IndexOf(AppResources.ResourceStrings.GetString(5752)));
                        s1 = s1.Replace(AppResources.ResourceStrings.GetString(5758), AppResources.ResourceStrings.GetString(5764));
                        AppLogger.TraceLog.Write(AppResources.ResourceStrings.GetString(5834) + s1);
                        parameters.Add(s1);
                    }
                    else
                    {
                        parameters.Add(AppResources.ResourceStrings.GetString(5030));
                    }
                }
            }
            // The mode stays the resource 5030 string unless the first issue option, uppercased,
            // equals resource 5846. For common and electronic invoices, the mode also picks which
            // window title is used.
            string issueMode = AppResources.ResourceStrings.GetString(5030);
            if (issueOptions != null && issueOptions.Length > 0 && issueOptions[0] != null && !string.IsNullOrEmpty(issueOptions[0].ToString()) && issueOptions[0].ToString().ToUpper() == AppResources.ResourceStrings.GetString(5846))
            {
                issueMode = AppResources.ResourceStrings.GetString(5860);
            }
            parameters.Add(issueMode);
            string windowTitle = string.Empty;
            //按发票类型确定开票窗口标题
            if (invoiceType <= InvoiceType.Serialization)
            {
                // Types with no matching title get an empty string. Vehicle sales has no case
                // label and is handled in the default branch.
                switch (invoiceType)
                {
                    case InvoiceType.special:
                        windowTitle = AppResources.ResourceStrings.GetString(6710);
                        break;
                    case InvoiceType.bk1:
                        windowTitle = "";
                        break;
                    case InvoiceType.common:
                        windowTitle = AppResources.ResourceStrings.GetString(6732);
                        if (issueMode == AppResources.ResourceStrings.GetString(5860))
                        {
                            windowTitle = AppResources.ResourceStrings.GetString(6754);
                        }
                        break;
                    default:
                        if (invoiceType != InvoiceType.vehiclesales)
                        {
                            windowTitle = "";
                            break;
                        }
                        windowTitle = AppResources.ResourceStrings.GetString(6770);
                        break;
                }
            }
            else
            {
                switch (invoiceType)
                {
                    case InvoiceType.volticket:
                        windowTitle = AppResources.ResourceStrings.GetString(6796);
                        break;
                    case InvoiceType.secondhandcar:
                        windowTitle = AppResources.ResourceStrings.GetString(6826);
                        break;
                    default:
                        if (invoiceType != InvoiceType.Electronic)
                        {
                            windowTitle = "";
                            break;
                        }
                        windowTitle = AppResources.ResourceStrings.GetString(6852);
                        if (issueMode == AppResources.ResourceStrings.GetString(5860))
                        {
                            windowTitle = AppResources.ResourceStrings.GetString(6878);
                        }
                        break;
                }
            }
            //检查开票窗口是否存在
            if (isFirstRun && amount != 0.0)
            {
                IntPtr invoiceWindow = FindWindow(null, windowTitle);
                bool noInvoiceWindow = invoiceWindow == IntPtr.Zero;
                if (noInvoiceWindow)
                {
                    IntPtr secondWindow = FindWindow(null, AppResources.ResourceStrings.GetString(6898));
                    bool noSecondWindow = secondWindow == IntPtr.Zero && invoiceType == InvoiceType.special;
                    if (noSecondWindow)
                    {
                        IntPtr thirdWindow = FindWindow(null, AppResources.ResourceStrings.GetString(6918));
                        bool noThirdWindow = thirdWindow == IntPtr.Zero;
                        if (noThirdWindow)
                        {
                            this.LastErrorCode = 20003;
                            AppLogger.TraceLog.WriteError(AppResources.ResourceStrings.GetString(6954) + windowTitle);
                            return default(InvoiceResult);
                        }
                    }
                }
            }

            //组合上传信息
            byte[] packet = this.BuildCommandPacket(5, 0, parameters);
            // Command 5 carries the parameter list. Only the first 200 bytes are logged. The fixed
            // area after it is then filled by absolute offsets.
            AppLogger.TraceLog.Write(AppResources.ResourceStrings.GetString(6976) + BitConverter.ToString(packet, 0, 200));

            // Layout: byte 997 is the red flag, offset 1000 holds the 4-byte buyer length, and
            // buyer bytes start at 1004. Example: an 18-byte buyer ends at 1021 and the trailer
            // starts at 1022.
            packet[997] = redFlag;
            int buyerByteCount = buyerBytes.Length; //长度
            byte[] bytes = BitConverter.GetBytes((uint)buyerByteCount); //长度 32位
            bytes.CopyTo(packet, 1000);
            buyerBytes.CopyTo(packet, 1004);

            //购方信息结尾
            byte[] bytes2 = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetBytes(AppResources.ResourceStrings.GetString(6990));
            // The trailer sits right after the buyer bytes. The detail length is written 4 bytes
            // past the buyer end, so with an 18-byte buyer it lands at 1026.
            bytes2.CopyTo(packet, 1004 + buyerByteCount);

            //明细信息
            if (detailBytes == null)
            {
                // A null detail array is replaced by an empty one, so a zero length is still
                // written and later offsets stay consistent.
                detailBytes = new byte[0];
            }
            byte[] bytes3 = BitConverter.GetBytes((ushort)detailBytes.Length);
            bytes3.CopyTo(packet, 1004 + buyerByteCount + 4);
            detailBytes.CopyTo(packet, 1004 + buyerByteCount + 6);

            //货物名称
            byte[] bytes4 = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetBytes(goodsName);
            byte[] bytes5 = BitConverter.GetBytes((ushort)bytes4.Length);
            // Continuing the example with 100 detail bytes and a 10-byte name: detail runs from
            // 1028 to 1127, the name length is at 1128 and the name at 1130–1139. The remark
            // length is at 1140 and the remark starts at 1142. Lengths are cast to ushort.
            bytes5.CopyTo(packet, 1004 + buyerByteCount + detailBytes.Length + 6);
            bytes4.CopyTo(packet, 1004 + buyerByteCount + detailBytes.Length + 8);
            //备注
            byte[] bytes6 = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetBytes(remark);
            byte[] bytes7 = BitConverter.GetBytes((ushort)bytes6.Length);
            bytes7.CopyTo(packet, 1004 + buyerByteCount + detailBytes.Length + bytes4.Length + 8);
            bytes6.CopyTo(packet, 1004 + buyerByteCount + detailBytes.Length + bytes4.Length + 10);

            // Logs 1000 bytes (1800-800) from offset 1000, so the packet must be at least 2000
            // bytes long or BitConverter.ToString throws.
            AppLogger.TraceLog.Write(BitConverter.ToString(packet, 1000, 1800-800));

            string format2 = AppResources.ResourceStrings.GetString(7002);
            object[] array2 = new object[4];
            // The logged type code and number come from currentInvCode, not from this call's
            // arguments.
            array2[0] = this.currentInvCode.InvTypeCode.ToString();
            array2[1] = this.currentInvCode.InvNum.ToString();
            array2[2] = goodsName;
            array2[3] = remark;
            AppLogger.TraceLog.Write(string.Format(format2, array2));

            Stopwatch sw2 = new Stopwatch();
            sw2.Start();
            this.LastErrorCode = ExecuteCardCommand(packet, this.responseBuffer);
            sw2.Stop();
            long elapsedMilliseconds = sw2.ElapsedMilliseconds;
            // callCount counts card commands, and lastInvoiceNo adds up their elapsed
            // milliseconds. The log shows the count, the running total and this call's time.
            this.callCount++;
            this.lastInvoiceNo += elapsedMilliseconds;
            AppLogger.TraceLog.Write(string.Format(AppResources.ResourceStrings.GetString(7080), this.callCount.ToString(), this.lastInvoiceNo.ToString(), elapsedMilliseconds.ToString()));
            AppLogger.TraceLog.Write(string.Format(AppResources.ResourceStrings.GetString(7146), this.RetCode, this.currentInvCode.InvTypeCode, this.currentInvCode.InvNum));

            // RetCode 0 and 539 both allow red records to be confirmed and the reply to be parsed.
            // The result enum below still marks 539 as irFault, because only 0 gives irSuccess.
            bool isFailed = this.RetCode != 0 && this.RetCode != 539;
            if (!isFailed)
            {
                bool isRed = redFlag == 1;
                // Runs the same record modes as the pre-check, now with false. Since redFlag 1
                // implies ISCPYJX, needRelease is true only for types other than special.
                if (isRed)
                {
                    bool isPositive = amount >= 0.0;
                    if (isPositive)
                    {
                        this.LastErrorCode = ApplyOilRecords(1, redDetails, false);
                    }
                    else
                    {
                        bool needRelease = invoiceType != InvoiceType.special || !this.InventoryOptions.ISCPYJX;
                        if (needRelease)
                        {
                            this.LastErrorCode = ApplyOilRecords(2, redDetails, false);
                        }
                    }
                }
                // Reply layout: the cipher string starts at 0 and its end comes back in position.
                // One byte is skipped, then the date follows. The empty flag is at position+12 and
                // the version byte at position+15. For example, if the cipher ends at 107, the
                // date starts at 108, the flag is at 120 and the version at 123.
                int position = 0;
                invoiceResult.InvCipher = CommonTool.GetStingByteArray(this.responseBuffer, 0, out position);
                position++;
                invoiceResult.InvDate = CommonTool.AcqTaxDateTime(this.responseBuffer, position, 6, 2);
                this.stateInfo.IsInvEmpty = this.responseBuffer[position + 12];
                invoiceResult.CipherVersion = Convert.ToString(this.responseBuffer[position + 15]);
                this.lastCipherVersion = invoiceResult.CipherVersion;
                //密文版本号直接从卡中获取
                string format3 = AppResources.ResourceStrings.GetString(7192);
                string cipherVersion = invoiceResult.CipherVersion;
                int versionOffset = position + 15;
                AppLogger.TraceLog.Write(string.Format(format3, cipherVersion, versionOffset.ToString()));

                int verifyEnd = 0;
                // The verify string starts at position+16. Its end position anchors RapPeriod at
                // verifyEnd+1, the index at +6 and the sequence number at +10.
                invoiceResult.InvVerify = CommonTool.GetStingByteArray(this.responseBuffer, position + 16, out verifyEnd);
                invoiceResult.RapPeriod = this.responseBuffer[verifyEnd + 1];
                AppLogger.TraceLog.Write(AppResources.ResourceStrings.GetString(7240) + invoiceResult.RapPeriod.ToString());
                // Four 0xFF bytes mean no index, and InvIndex is left unset. Otherwise the bytes
                // are reversed in place in responseBuffer before being read, while the sequence
                // number at +10 is read without reversing.
                bool noIndex = this.responseBuffer[verifyEnd + 6] == 255 && this.responseBuffer[verifyEnd + 7] == 255 && this.responseBuffer[verifyEnd + 8] == 255 && this.responseBuffer[verifyEnd + 9] == 255;
                if (!noIndex)
                {
                    Array.Reverse(this.responseBuffer, verifyEnd + 6, 4);
                    invoiceResult.InvIndex = BitConverter.ToUInt32(this.responseBuffer, verifyEnd + 6).ToString();
                }
                bool noSeqNo = this.responseBuffer[verifyEnd + 10] == 255 && this.responseBuffer[verifyEnd + 11] == 255 && this.responseBuffer[verifyEnd + 12] == 255 && this.responseBuffer[verifyEnd + 13] == 255;
                if (!noSeqNo)
                {
                    invoiceResult.InvSeqNo = BitConverter.ToUInt32(this.responseBuffer, verifyEnd + 10).ToString();
                }

                string format4 = AppResources.ResourceStrings.GetString(7264);
                object[] array3 = new object[6];
                array3[0] = invoiceResult.InvDate.ToLongTimeString();
                array3[1] = this.stateInfo.IsInvEmpty;
                int isRepReached;
                //货运发票和机动车发票取对应票种的上报状态
                if (invoiceType == InvoiceType.transportation || invoiceType == InvoiceType.vehiclesales)
                    isRepReached = this.stateInfo.GetInvTypeInfo(invoiceType).IsRepTime;
                else
                    isRepReached = this.stateInfo.IsRepReached;
                array3[2] = isRepReached;
                int isLockReached;
                if (invoiceType == InvoiceType.transportation || invoiceType == InvoiceType.vehiclesales)
                    isLockReached = this.stateInfo.GetInvTypeInfo(invoiceType).IsLockTime;
                else
                    isLockReached = this.stateInfo.IsLockReached;
                array3[3] = isLockReached;
                array3[4] = invoiceResult.InvCipher;
                array3[5] = invoiceResult.InvVerify;
                AppLogger.TraceLog.Write(string.Format(format4, array3));
            }
            // Set even when parsing was skipped: RetCode 0 gives irSuccess, 507 gives irWaste, and
            // any other nonzero value gives irFault.
            invoiceResult.InvResultEnum = InvResult.irSuccess;
            if (this.RetCode != 0)
            {
                invoiceResult.InvResultEnum = InvResult.irFault;
                if (this.RetCode == 507)
                {
                    invoiceResult.InvResultEnum = InvResult.irWaste;
                }
            }
            AppLogger.TraceLog.Write(string.Format(AppResources.ResourceStrings.GetString(7390), this.RetCode));
            sw.Stop();
            AppLogger.TraceLog.Write(string.Format(AppResources.ResourceStrings.GetString(7550), sw.Elapsed.TotalMilliseconds.ToString()));

            return invoiceResult;
        }

        #endregion


        public string CreateInvoice(
            string invoiceNo,
            double amount,
            double totalAmount,
            double taxAmount,
            string buyerTaxCode,
            string invoiceCode,
            byte[] cipherArea,
            InvoiceType invoiceType,
            byte[] detailBytes,
            string goodsName,
            string remark,
            InvCodeNum invCodeNum,
            object[] issueOptions,
            object[] redOptions,
            int deviceNo,
            out InvoiceResult invoiceResult)
        {
            // Returns the status text: resource 4840, LastErrorCode, resource 7652, then
            // BufferLength. The typed result comes back through the out parameter.
            invoiceResult = this.CreateInvoice(invoiceNo, amount, totalAmount, taxAmount, buyerTaxCode, invoiceCode, cipherArea, invoiceType, detailBytes, goodsName, remark, issueOptions, redOptions);
            return AppResources.ResourceStrings.GetString(4840) + this.LastErrorCode + AppResources.ResourceStrings.GetString(7652) + this.BufferLength;
        }

        public string GeneralCmdHandle(string command, string parameter)
        {
            return AppResources.ResourceStrings.GetString(7658);
        }

        public byte[] Get9BitHashTaxCode()
        {
            // Command 21 with two parameters. On success, bytes 2 to 10 of the response (9 bytes)
            // are copied out. On failure the caller gets 9 zero bytes, so LastErrorCode must be
            // checked.
            byte[] array = new byte[9];
            int commandCode = 21;
            int modeParam = 0;
            List<string> list = new List<string>();
            list.Add(AppResources.ResourceStrings.GetString(7676));
            list.Add(AppResources.ResourceStrings.GetString(5030));
            byte[] packet = this.BuildCommandPacket(commandCode, modeParam, list);
            this.LastErrorCode = ExecuteCardCommand(packet, this.responseBuffer);
            bool isSuccess = this.LastErrorCode == 0;
            if (isSuccess)
            {
                for (int j = 2; j < 11; j++)
                {
                    array[j - 2] = this.responseBuffer[j];
                }
            }
            return array;
        }

        public string Get9BitHashTaxCode(out byte[] hashTaxCode, int deviceNo = 0)
        {
            hashTaxCode = this.Get9BitHashTaxCode();
            // Same status text format as the CreateInvoice overload, built after the typed call
            // has set LastErrorCode.
            return AppResources.ResourceStrings.GetString(4840) + this.LastErrorCode.ToString() + AppResources.ResourceStrings.GetString(7652) + this.BufferLength;
        }

        public List<InvVolumeFace> GetAllInvInfo()
        {
            // Command 29 with four parameters. The result stays null on failure; on success it is
            // a list, empty if the count is 0.
            List<InvVolumeFace> result = null;
            List<string> list = new List<string>();
            list.Clear();
            list.Add(AppResources.ResourceStrings.GetString(4878));
            list.Add(AppResources.ResourceStrings.GetString(5030));
            list.Add(AppResources.ResourceStrings.GetString(5030));
            list.Add(AppResources.ResourceStrings.GetString(5030));
            byte[] packet = this.BuildCommandPacket(29, 0, list);
            this.LastErrorCode = ExecuteCardCommand(packet, this.responseBuffer);
            bool isSuccess = this.LastErrorCode == 0;
            if (isSuccess)
            {
                result = new List<InvVolumeFace>();
                // The record count is a uint at offset 4. Records are 28 bytes each starting at
                // offset 8, so record 2 starts at 8+56=64.
                uint count = BitConverter.ToUInt32(this.responseBuffer, 4);
                AppLogger.TraceLog.Write(AppResources.ResourceStrings.GetString(7682) + count.ToString());
                AppLogger.TraceLog.Write(AppResources.ResourceStrings.GetString(7714) + BitConverter.ToString(this.responseBuffer, 0, (int)count * 28));
                for (int i = 0; i < count; i++)
                {
                    InvVolumeFace item = new InvVolumeFace();
                    item.InvNo = BitConverter.ToUInt32(this.responseBuffer, 8 + i * 28);
                    // Remain combines the ushort at +4 with byte +23 as bits 16–23. For example,
                    // low 258 and high byte 1 give 258+65536=65794. Count is built the same way
                    // from byte +24 and the ushort at +25.
                    item.Remain = BitConverter.ToUInt16(this.responseBuffer, 8 + i * 28 + 4) + this.responseBuffer[8 + i * 28 + 23] * 256 * 256;
                    item.BuyMonth = BitConverter.ToUInt16(this.responseBuffer, 8 + i * 28 + 6);
                    item.BuyDay = BitConverter.ToUInt16(this.responseBuffer, 8 + i * 28 + 8);
                    item.BuyHour = BitConverter.ToUInt16(this.responseBuffer, 8 + i * 28 + 10);
                    item.BuyMinute = BitConverter.ToUInt16(this.responseBuffer, 8 + i * 28 + 12);
                    byte[] array = new byte[5];
                    for (int j = 0; j < 5; j++)
                    {
                        array[j] = this.responseBuffer[8 + i * 28 + 14 + j];
                    }
                    // If the top two bits of the first code byte are both set (0xC0 mask), the
                    // code goes through FormatCardNumber. Otherwise the 5 bytes are shown as hex.
                    // For example, 0xC5 takes the first path and 0x41 the second.
                    bool isPlainCode = (array[0] & 192) != 192;
                    if (isPlainCode)
                    {
                        item.InvCode = this.BytesToHexString(array, 5);
                    }
                    else
                    {
                        item.InvCode = this.FormatCardNumber(array);
                    }
                    item.Type = this.responseBuffer[8 + i * 28 + 19];
                    item.InvLimit = this.responseBuffer[8 + i * 28 + 20];
                    item.Count = (uint)(this.responseBuffer[8 + i * 28 + 24] * 256 * 256 + BitConverter.ToUInt16(this.responseBuffer, 8 + i * 28 + 25));
                    item.Flag = this.responseBuffer[8 + i * 28 + 27];
                    result.Add(item);
                }
            }
            return result;
        }

        public DateTime GetCardClock()
        {
            // With no card the local clock is returned. With the driver closed or the command
            // failing, the last cached cardClockTime is returned unchanged.
            bool isNoCard = this.cardMode == CTaxCardMode.tcmNone;
            DateTime result;
            if (isNoCard)
            {
                result = DateTime.Now;
            }
            else
            {
                bool isOpen = this.GetDriverState() != DrvState.dsClose;
                if (isOpen)
                {
                    byte[] packet = this.BuildCommandPacket(15, 0, null);
                    // A separate buffer of PacketSize is used, so responseBuffer keeps whatever
                    // the previous command left in it. Success is judged by RetCode, and the time
                    // is read from offset 0.
                    byte[] buffer = new byte[PacketSize];
                    this.LastErrorCode = ExecuteCardCommand(packet, buffer);
                    bool isSuccess = this.RetCode == 0;
                    if (isSuccess)
                    {
                        this.cardClockTime = CommonTool.AcqTaxDateTime(buffer, 0, 7, 2);
                    }
                }
                result = this.cardClockTime;
            }
            return result;
        }
        #endregion
    }
}
