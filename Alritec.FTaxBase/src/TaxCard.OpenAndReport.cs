/*
 * Drives the tax device through opening, authentication, period reporting and totalling, data
 * writes, clear-card reads and signature checks, and converts oil tons to liters. Most methods
 * build a command with BuildCommandPacket, run it through ExecuteCardCommand or
 * ExecuteSecureCommand, and leave the outcome in LastErrorCode for the caller to read. Several of
 * them read the shared responseBuffer and refresh state such as stateInfo, CardClock and
 * LastCheckDate. TaxCardOpen first opens the card, may then connect the certificate device, reads
 * the company tax code and, for an RTU sign server, checks the certificate's tax number and
 * validity dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Windows;

namespace Alritec.FTaxBase
{
    public partial class TaxCard
    {
        #region "方法"
        /// <summary>
        /// 税控卡初始化
        /// </summary>
        public bool TaxCardOpen(string server, string dateText)
        {
            AppLogger.Logger.Debug(MethodBase.GetCurrentMethod().DeclaringType.FullName);

            // If OpenCard fails, nothing else is attempted and the method returns false at once.
            if (!OpenCard(dateText))
            {
                return false;
            }

            // The certificate device is connected only for certificate use outside training and
            // blocked modes, and only while IsOpened is false. Every other case just records
            // server as CurrentTaxNumber.
            if (IsUseCert && !IsTrain && !IsBlocked)
            {
                if (!IsOpened)
                {
                    try
                    {
                        string invControlNum = GetInvControlNum();
                        AppLogger.Logger.Debug(string.Format("使用证书设备,服务器:{0},端口:{1}", server, invControlNum));
                        // The second argument wraps the control number in SLAVERTU tags, so a
                        // control number "123" is sent as "<SLAVERTU>123</SLAVERTU>".
                        OpenDevice(server, "<SLAVERTU>" + invControlNum + "</SLAVERTU>");
                        if (LastErrorCode != 0)
                        {
                            PreviousErrorCode = LastErrorCode;
                            // The decimal text of the device error gets "111" in front of it, so
                            // error 5 becomes 1115, and the raw code is kept in PreviousErrorCode.
                            // A negative code such as -3 gives "111-3", which Convert.ToInt32
                            // rejects; that exception lands in the catch below and leaves -1112.
                            LastErrorCode = Convert.ToInt32("111" + LastErrorCode.ToString());
                            // The card is closed on each failed exit from this block, so a failed
                            // device connection does not leave it open.
                            CloseCard();
                            return false;
                        }
                        else
                        {
                            CurrentTaxNumber = server;
                            AppLogger.Logger.Debug(string.Format("金税盘连接成功,服务器:{0}", server));
                            if (CommonTool.GetInvSignServer().ToUpper() == "RTU" && string.IsNullOrWhiteSpace(ServerAddress) && "0.0.0.0".Equals(server))
                            {
                                LastErrorCode = (-1111);
                                CloseCard();
                                return false;
                            }
                            else
                            {
                                IsOpened = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        // Any exception here, including a failed conversion above, ends with -1112
                        // and a closed card.
                        PreviousErrorCode = LastErrorCode;
                        LastErrorCode = (-1112);
                        CloseCard();
                        return false;
                    }
                }
            }
            else
            {
                CurrentTaxNumber = server;
            }
            //读取公司代码
            GetCompressTaxCode();
            // GetCompressTaxCode is judged only through LastErrorCode, and any nonzero value ends
            // the open with false.
            AppLogger.Logger.Debug("税控金盘读取税号结果:" + LastErrorCode.ToString());
            if (LastErrorCode != 0)
            {
                return false;
            }
            // The certificate is checked only once the device is open, and a sign server other
            // than RTU returns success without reading it.
            if (IsUseCert && IsOpened && !IsTrain && !IsBlocked)
            {
                if (SignServerType.ToUpper() != "RTU")
                {
                    return true;
                }
                CertInfo certInfo = new CertInfo();
                int certInfo2 = GetCertInfo(certInfo);
                AppLogger.Logger.Debug("读取证书返回:" + certInfo2.ToString());
                // A nonzero result from GetCertInfo is replaced by 11112, and the method returns
                // before any tax number comparison.
                if (certInfo2 != 0)
                {
                    AppLogger.Logger.Debug(MessageBoxTipManager.instance.GetTipInfo(101120));
                    LastErrorCode = 11112;
                    return false;
                }
                AppLogger.Logger.Debug(string.Format("证书税号：{0}, 金盘税号:{1}", certInfo.Nsrsbh, TaxCode));

                AppLogger.Logger.Debug(string.Format("证书税号：{0}, 金盘口令税号:{1}", certInfo.Nsrsbh, RegisteredTaxCode));

                // If the certificate number differs from TaxCode but equals RegisteredTaxCode, the
                // open succeeds with IsCertMatched true and skips the validity-date reading below.
                // A match with neither number gives 11111. When TaxCode matches, IsCertMatched is
                // left unchanged here.
                if (TaxCode != certInfo.Nsrsbh)
                {
                    IsCertMatched = false;//高级税控 金税盘口令税号和证书中税号匹配
                    if (RegisteredTaxCode == certInfo.Nsrsbh)
                    {
                        IsCertMatched = true;
                        LastErrorCode = 0;
                        return true;
                    }
                    else
                    {
                        LastErrorCode = 11111;
                        return false;
                    }
                }
                try
                {
                    AppLogger.Logger.Debug("获取证书有效期");
                    // Qsrq and Jzrq are read as two-digit yyMMddHHmmss fields with the year
                    // counted from 2000, so "250301120000" becomes 2025-03-01 12:00:00. A short or
                    // non-numeric value throws, and the catch returns false without changing
                    // LastErrorCode.
                    CertStartDate = new DateTime(2000 + Convert.ToInt32(certInfo.Qsrq.Substring(0, 2)), Convert.ToInt32(certInfo.Qsrq.Substring(2, 2)), Convert.ToInt32(certInfo.Qsrq.Substring(4, 2)), Convert.ToInt32(certInfo.Qsrq.Substring(6, 2)), Convert.ToInt32(certInfo.Qsrq.Substring(8, 2)), Convert.ToInt32(certInfo.Qsrq.Substring(10, 2)));
                    AppLogger.Logger.Debug("获取证书截至日期");
                    CertEndDate = new DateTime(2000 + Convert.ToInt32(certInfo.Jzrq.Substring(0, 2)), Convert.ToInt32(certInfo.Jzrq.Substring(2, 2)), Convert.ToInt32(certInfo.Jzrq.Substring(4, 2)), Convert.ToInt32(certInfo.Jzrq.Substring(6, 2)), Convert.ToInt32(certInfo.Jzrq.Substring(8, 2)), Convert.ToInt32(certInfo.Jzrq.Substring(10, 2)));
                    // The tip appears when the end date falls within three months of TaxClock.
                    // With TaxClock 2025-01-10 and end 2025-03-01, the threshold 2025-04-10 is
                    // past the end while TaxClock is not, so tip 1012143 shows. Once TaxClock
                    // itself is past the end date, tip 101213 shows instead.
                    if (DateTime.Compare(TaxClock.AddMonths(3), CertEndDate) > 0)
                    {
                        if (DateTime.Compare(TaxClock, CertEndDate) > 0)
                        {
                            MessageShow.PromptDlg(string.Format(MessageBoxTipManager.instance.GetTipInfo(101213), CertEndDate.ToString("yyyy-MM-dd")), null);
                        }
                        else
                        {
                            MessageShow.PromptDlg(string.Format(MessageBoxTipManager.instance.GetTipInfo(1012143), CertEndDate.ToString("yyyy-MM-dd")), null);
                        }
                    }
                    if (IsTrain)
                    {
                        MessageShow.PromptDlg(MessageBoxTipManager.instance.GetTipInfo(101218), null);
                    }
                    AppLogger.Logger.Debug("处理证书有效期结束");
                    return true;
                }
                catch
                {
                    AppLogger.Logger.Debug("税控盘时钟、登记证书有效期读取异常！");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///鉴权 获取随机数
        /// </summary>
        public string TaxDevAuthentication1(int int_8, out byte[] byte_3)
        {
            // Operation 32, subcode 0, is sent to slot 0 with a 10-byte request whose first byte
            // is the low byte of int_8. On input num is the 100-byte capacity, and on return it is
            // the count copied out.
            ushort num = 100;
            byte[] array2 = new byte[10];
            array2[0] = (byte)int_8;
            byte[] array = new byte[100];
            LastErrorCode = WebInvStockAPI.jsk_operate_r(32, 0, 0, DeviceCode, array2, 10, array, ref num);
            // On failure the out array is a single zero byte rather than null. The returned text
            // shows the code in decimal after "0x", so code 5 reads "0x5".
            if (LastErrorCode != 0)
            {
                byte[] array3 = new byte[1];
                byte_3 = array3;
            }
            else
            {
                byte_3 = new byte[num];
                Array.Copy(array, 0, byte_3, 0, num);
            }
            string text = "0x" + LastErrorCode.ToString() + "鉴权 获取随机数";
            return text;
        }
        /// <summary>
        /// 金税卡生成加密串
        /// </summary>
        public string TaxDevAuthentication2(byte[] byte_3, out byte[] byte_4)
        {
            AppLogger.Logger.Debug(MethodBase.GetCurrentMethod().DeclaringType.FullName);
            ushort num = 100;
            byte[] array = new byte[100];
            // Unlike the first step, this operation (33) targets SlotIndex and sends all of byte_3
            // as the request.
            LastErrorCode = WebInvStockAPI.jsk_operate_r(33, 0, (short)SlotIndex, DeviceCode, byte_3, (ushort)byte_3.Length, array, ref num);
            if (LastErrorCode != 0)
            {
                byte[] array2 = new byte[1];
                byte_4 = array2;
            }
            else
            {
                byte_4 = new byte[num];
                Array.Copy(array, 0, byte_4, 0, num);
            }
            string text = "0x" + LastErrorCode.ToString() + "金税卡生成加密串";
            AppLogger.Logger.Debug(text);
            return text;
        }

        /// <summary>
        /// 金税盘终止授权
        /// </summary>
        public string TaxDevAuthentication3(byte[] byte_3)
        {
            ushort num = 100;
            byte[] array = new byte[100];
            // Operation 32 with subcode 1. The response buffer is filled but discarded, and only
            // LastErrorCode and the status text carry the result.
            LastErrorCode = WebInvStockAPI.jsk_operate_r(32, 1, (short)SlotIndex, DeviceCode, byte_3, (ushort)byte_3.Length, array, ref num);
            string text = "0x" + LastErrorCode.ToString() + "鉴权 获取随机数";
            return text;
        }
        /// <summary>
        /// 抄报
        /// </summary>
        public RepResult TaxReport(int int_8, int int_9, int invType, string string_37, out TaxReportResult reportResult)
        {
            // The out value is set to its default first, so it is assigned on every path,
            // including the fault and exception exits.
            reportResult = default(TaxReportResult);
            RepResult repResult;
            try
            {
                // The wait message opened here is closed in the finally block, whichever return is
                // taken.
                MessageShow.MsgWait(MessageBoxTipManager.instance.GetTipInfo(101238));
                List<string> list = new List<string>();
                list.Add(int_8.ToString());
                // Command 11 carries int_8 as its single parameter, and the bytes from 1000 onward
                // are then filled in by hand.
                byte[] array = BuildCommandPacket(11, 0, list);
                // Byte 1000 is set only for DHYBZ "1" or "3". Byte 1001 always holds invType, and
                // the GBK bytes of string_37 follow from 1004, with their length written from
                // 1002.
                if ((SQInfo.DHYBZ != "" && SQInfo.DHYBZ == "1")||(SQInfo.DHYBZ == "3"))
                {
                    array[1000] = Convert.ToByte(int_9);
                }
                array[1001] = Convert.ToByte(invType);
                byte[] bytes = Encoding.GetEncoding("GBK").GetBytes(string_37);
                // The four-byte length goes to 1002..1005, but the string bytes start at 1004. A
                // non-empty string therefore leaves only the low two length bytes intact, and an
                // empty string leaves all four at zero.
                byte[] bytes2 = BitConverter.GetBytes(bytes.Length);
                Array.Copy(bytes2, 0, array, 1002, bytes2.Length);
                Array.Copy(bytes, 0, array, 1004, bytes.Length);
                // The result is stored in LastErrorCode, but the branches below test RetCode.
                LastErrorCode = ExecuteCardCommand(array, responseBuffer);
                if (RetCode == 0)
                {
                    // Card state is refreshed from the response only when int_9 is neither 11 nor
                    // 12, but the report fields below are filled in every successful case.
                    if (int_9 != 11 && int_9 != 12)
                    {
                        CardClock = CommonTool.AcqTaxDateTime(responseBuffer[2], responseBuffer[4], responseBuffer[6], responseBuffer[8]);
                        stateInfo.IsInvEmpty = responseBuffer[9];
                        stateInfo.IsRepReached = responseBuffer[10];
                        stateInfo.IsLockReached = responseBuffer[11];
                        stateInfo.IsMainMachine = responseBuffer[12];
                        stateInfo.IsWithChild = responseBuffer[13];
                        // The machine number is byte 1 times 256 plus byte 14, so bytes 2 and 5
                        // give 517. The largest possible value, 65535, still fits a ushort.
                        ushort num = Convert.ToUInt16(responseBuffer[1] * 256);
                        stateInfo.MachineNumber = Convert.ToUInt16(responseBuffer[14] + num);
                        LastCheckDate = CommonTool.AcqTaxDateTime(responseBuffer, 16, 6, 1);
                        stateInfo.TutorialFlag = responseBuffer[23];
                        stateInfo.BigAmountInvCount = responseBuffer[24];
                        stateInfo.ICCapacity = responseBuffer[25];
                    }
                    // The report date is decoded from the same response bytes as LastCheckDate and
                    // formatted as yyyyMMdd. The three flags that follow are the decimal text of
                    // single bytes 346, 347 and 348.
                    DateTime dateTime = CommonTool.AcqTaxDateTime(responseBuffer, 16, 6, 1);
                    reportResult.ReportDate = dateTime.ToString("yyyyMMdd");
                    reportResult.NewOldFlag = responseBuffer[346].ToString();
                    reportResult.CurPeriod = responseBuffer[347].ToString();
                    reportResult.Period = responseBuffer[348].ToString();
                    AppLogger.Logger.Debug(string.Format("抄报返回结果，抄报时间：{0}，抄报新老标志：{1}，当前期：{2} 抄报期：{3}", reportResult.ReportDate, reportResult.NewOldFlag, reportResult.CurPeriod, reportResult.Period));
                }
                int retCode = RetCode;
                // RetCode 38 gives rrNextCard, and any other nonzero code gives rrFault, both
                // without refreshing state.
                if (retCode != 0)
                {
                    if (retCode != 38)
                    {
                        return RepResult.rrFault;
                    }
                    return RepResult.rrNextCard;
                }
                // On success the tax state is re-read, GetCSDate runs for invType, and both cached
                // codes are reset to -1.
                ReadTaxState();
                GetCSDate(invType);
                LastInvCode = -1;
                LastRepCode = -1;
                return RepResult.rrSuccess;
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(MethodBase.GetCurrentMethod().DeclaringType.FullName + ex.ToString());
                repResult = RepResult.rrFault;
            }
            finally
            {
                MessageShow.MsgWait();
            }
            return repResult;
        }
        /// <summary>
        /// 汇总
        /// </summary>
        public RepResult TaxTotal()
        {
            // Command 12 takes no parameters, and the wait message is closed as soon as the
            // command returns.
            short num = 0;
            int num2 = 0;
            MessageShow.MsgWait(MessageBoxTipManager.instance.GetTipInfo(101245));
            byte[] array = BuildCommandPacket(12, 0, null);
            LastErrorCode = ExecuteCardCommand(array, responseBuffer);
            MessageShow.MsgWait();
            num = 0;
            if (RetCode == 0)
            {
                // The first two response bytes are read as a little-endian Int16 status, so bytes
                // 0x14 0x00 give 20.
                num = BitConverter.ToInt16(responseBuffer, 0);
            }
            if (RetCode == 0)
            {
                num2 = num;
                // Status 32 gives rrNextCard and 20 or 33 give rrSuccess. Any other status shows
                // tip 101193 with the number appended and gives rrFault.
                if (num2 == 32)
                {
                    return RepResult.rrNextCard;
                }
                if (num2 != 20 && num2 != 33)
                {
                    MessageShow.PromptDlg(MessageBoxTipManager.instance.GetTipInfo(101193) + num.ToString());
                    return RepResult.rrFault;
                }
                return RepResult.rrSuccess;
            }
            return RepResult.rrFault;
        }

        /// <summary>
        /// 计算税控设备的升职数
        /// </summary>
        public double TonToRise(string oilName, string tons)
        {
            // A blank tons value or an oil name missing from T2RList gives 0. Otherwise the result
            // is factor times tons, rounded to five decimals away from zero, so a factor of
            // 1.234567 with tons "2" gives 2.46913. Non-numeric text makes decimal.Parse throw.
            if (string.IsNullOrWhiteSpace(tons))
                return 0;
            if (!OilTools.T2RList.Keys.Contains(oilName))
                return 0;            
            return (double)Math.Round(decimal.Parse(OilTools.T2RList[oilName].ToString()) * decimal.Parse(tons), 5, MidpointRounding.AwayFromZero);

        }

        /// <summary>
        /// 计算升数  不需要处理 直接乘
        /// </summary>
        public decimal TonToRiseNoRound(string oilName, string tons)
        {
            // Takes the same early-zero checks as TonToRise but keeps the full decimal product
            // without rounding.
            if (string.IsNullOrWhiteSpace(tons))
                return 0;
            if (!OilTools.T2RList.Keys.Contains(oilName))
                return 0;                 
            return decimal.Parse(OilTools.T2RList[oilName].ToString()) * decimal.Parse(tons);
        }
        /// <summary>
        /// 更新企业信息
        /// </summary>
        /// <param name="data">公司信息起始长度为 540 ,共71680</param>
        public void UpdateCompanyInfo(byte[] data, uint dataLength)
        {
            List<string> list = new List<string>();
            // The payload buffer is fixed at 71680 bytes. A data longer than that throws in
            // CopyTo.
            byte[] array = new byte[PacketSize];
            // The data is written at offset 540 with length dataLength.
            list.Add("540");
            // The declared length is dataLength, which is not checked against data.Length.
            list.Add(dataLength.ToString());
            byte[] array2 = BuildCommandPacket(21, 0, list);
            data.CopyTo(array, 0);
            // ExecuteSecureCommand sends the command packet together with the payload buffer.
            LastErrorCode = ExecuteSecureCommand(array2, array);
            if (LastErrorCode != 0)
            {
                //更新数据失败 卡重启
                LastErrorCode = ReStartTaxCard();
                if (LastErrorCode != 0)
                {
                    LastErrorCode = 706;//数据更新失败，请重试。
                }
            }
        }

        public string UpdateDybzToDB(int int_8, string string_37, string string_38)
        {
            string text = "";
            return text;
        }
        /// <summary>
        /// 写入上传标志
        /// </summary>
        public int UpdateInvUploadFlag(byte[] data, int int_8, string string_37 = "")
        {
            List<string> list = new List<string>();
            byte[] array = new byte[PacketSize];
            // The write is placed at offset 1570 with the length of data, and int_8 is stored as
            // a ushort at byte 1000 of the command. Values above 65535 wrap.
            list.Add("1570");
            list.Add(data.Length.ToString());
            byte[] array2 = BuildCommandPacket(21, 0, list);
            // Only the low 16 bits of int_8 go into the command, so 65537 is stored as 1.
            byte[] bytes = BitConverter.GetBytes((ushort)int_8);
            bytes.CopyTo(array2, 1000);
            // Data longer than PacketSize makes CopyTo throw before anything is sent.
            data.CopyTo(array, 0);
            LastErrorCode = ExecuteSecureCommand(array2, array);
            int num = 0;
            if (LastErrorCode == 0)
            {
                // After a successful call the payload buffer is read back. If its first two bytes
                // form 1, the result is byte 2 plus one, so bytes 01 00 04 give 5. Any other case
                // gives 0.
                ushort num2 = BitConverter.ToUInt16(array, 0);
                if (num2 == 1)
                {
                    num = array[2];
                    num++;
                }
            }
            return num;
        }
        public void UpdateRemoteResetBSP(byte[] data, int length)
        {
            List<string> list = new List<string>();
            byte[] array = new byte[PacketSize];
            // Writes at offset 6000. A data array shorter than length makes Array.Copy throw.
            list.Add("6000");
            list.Add((length + 2).ToString());
            byte[] array2 = BuildCommandPacket(21, 0, list);
            // The payload starts with the two bytes 66 and 71, so the declared length is length
            // plus 2 and the data is copied from offset 2.
            array[0] = 66;
            array[1] = 71;
            Array.Copy(data, 0, array, 2, length);
            // The card is restarted only after a successful write, and the restart's result is not
            // stored.
            LastErrorCode = ExecuteSecureCommand(array2, array);
            if (LastErrorCode == 0)
            {
                ReStartTaxCard();
            }
        }
        /// <summary>
        /// 反结算发票成功后更新盘中数据
        /// </summary>
        public void UpdateRemoteResetTaxCard(byte[] data, int length)
        {
            List<string> list = new List<string>();
            byte[] array = new byte[PacketSize];
            // Follows the same layout as UpdateRemoteResetBSP: two marker bytes 66 and 71, then
            // the data, but the write goes to offset 5500.
            list.Add("5500");
            list.Add((length + 2).ToString());
            byte[] array2 = BuildCommandPacket(21, 0, list);
            array[0] = 66;
            array[1] = 71;
            Array.Copy(data, 0, array, 2, length);
            LastErrorCode = ExecuteSecureCommand(array2, array);
            if (LastErrorCode == 0)
            {
                ReStartTaxCard();
            }
        }

        public List<ClearCardInfo> UpdateUpLoadFlag()
        {
            List<ClearCardInfo> list = new List<ClearCardInfo>();
            List<string> list2 = new List<string>();
            list2.Clear();
            // One read of 4 bytes at offset 880 is built once and sent three times, each time with
            // a fresh response buffer.
            list2.Add("880");
            list2.Add("4");
            byte[] array = BuildCommandPacket(21, 0, list2);
            for (int i = 0; i < 3; i++)
            {
                byte[] array2 = new byte[PacketSize];
                LastErrorCode = ExecuteCardCommand(array, array2);
                AppLogger.Logger.Debug("第" + i.ToString() + "张√发票 读取卡清卡标志 RetCode：" + LastErrorCode.ToString());
                if (LastErrorCode == 0)
                {
                    ClearCardInfo Clear = default(ClearCardInfo);
                    // A record with 0xFF as its kind or period is skipped with LastErrorCode -1.
                    // After the loop, LastErrorCode reflects only the last attempt, while the list
                    // keeps every valid record.
                    if (array2[2] == byte.MaxValue)
                    {
                        LastErrorCode = -1;
                        continue;
                    }
                    if (array2[3] == byte.MaxValue)
                    {
                        LastErrorCode = -1;
                        continue;
                    }
                    //从卡中读取的发票类别 4列票面定额不打清卡清0告知
                    Clear.InvKind = array2[2];
                    Clear.InvPeriod = array2[3];
                    // Byte 4 and the high nibble of byte 5 form one number, and the low nibble of
                    // byte 5 is appended as two decimal digits. Bytes 0x7E and 0x93 give 2025 and
                    // "03", so "202503".
                    int value = array2[4] * 16 + (array2[5] >> 4);
                    int value2 = array2[5] & 15;
                    Clear.CSTime = value.ToString() + value2.ToString("D2");
                    list.Add(Clear);
                    AppLogger.Logger.Debug("第" + i.ToString() + "张√ 发票类型:" + Clear.InvKind + ";发票票种:" + Clear.InvPeriod + ";发票票种:" + value + value2 + Clear.CSTime);
                }
            }
            AppLogger.Logger.Debug("-------------访问税盘返回清卡发票结果 list.Count： " + list.Count.ToString());
            return list;
        }

        public string VerifySignedData(string data, string signedData)
        {
            // Without a sign handle the code is set to 37 and no verification is attempted.
            if (SignHandle == IntPtr.Zero)
            {
                LastErrorCode = 37;
                return string.Concat("0x", LastErrorCode, "写(校验)签名数据至文件", "4");
            }
            ISignAPI signAPI;
            // The RTU sign server uses SignAPI, and any other type uses SignSvrAPI. In both cases
            // the verification result becomes LastErrorCode and is returned in the "0x" status
            // text.
            if (SignServerType.ToUpper() != "RTU")
            {
                signAPI = new SignSvrAPI();
            }
            else
            {
                signAPI = new SignAPI();
            }
            int num = signAPI.VerifySignedData(SignHandle, data, signedData, 0u);
            LastErrorCode = num;
            string text = "0x" + LastErrorCode + "写(校验)签名数据至文件" + "4";
            return text;
        }
        #endregion


    }
}
