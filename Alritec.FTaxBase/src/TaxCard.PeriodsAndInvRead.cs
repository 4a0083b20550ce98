/*
 * Reads period, statistics and stock data from the tax card, and drives invoice allotment and
 * invoice reading. Each operation builds a command packet with BuildCommandPacket, may patch extra
 * bytes into it at fixed offsets such as 1000, and passes it to ExecuteCardCommand. The status of
 * each call lands in LastErrorCode, and callers check it or RetCode after the method returns. Some
 * methods give the reply a fresh PacketSize buffer, while others reuse the shared responseBuffer,
 * so a reply in responseBuffer must be parsed before the next command overwrites it.
 * GetYearStatistics combines per-period queries into one total, and InvRead compares the InvStock
 * list before and after the read to report newly arrived volumes.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Alritec.FTaxBase
{
    /// <summary>
    /// 金税卡信息：金税盘，税控盘
    /// </summary>
    public partial class TaxCard
    {
        /// <summary>
        /// 获取有月度统计数据的月份
        /// </summary>
        public List<int> GetMonthStatPeriod(int cardFlag)
        {
            // Scans months 1 through 12 in order and keeps each month whose state is 0, so the
            // result is ascending. It is empty when month 1 already reports 83 or when no month
            // reports 0.
            List<int> list = new List<int>();
            list.Clear();
            for (int num = 1; num < 13; num++)
            {
                int state = GetMonthStatState(num, cardFlag);
                if (state == 0)
                {
                    list.Add(num);
                    continue;
                }
                // State 83 stops the scan, so later months are not queried even if they would
                // report 0; any other nonzero state only skips that month. For example, states 0,
                // 5, 0, 83 for months 1 to 4 give [1, 3].
                if (state == 83)
                {
                    break;
                }
            }
            // Only the number of months found is logged, not the months themselves.
            AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12094) + list.Count.ToString());
            return list;
        }
        /// <summary>
        /// 获取离线发票情况
        /// </summary>
        public OfflineInvAmount GetOfflineInvAmout(InvoiceType invoiceType)
        {
            List<string> list = new List<string>();
            OfflineInvAmount result = default(OfflineInvAmount);
            list.Add(AppResources.ResourceStrings.GetString(12116));
            list.Add(AppResources.ResourceStrings.GetString(5036));
            // Command 21 subtype 0 with two resource-string parameters; the invoice type is then
            // written as one byte at offset 1000, and Convert.ToByte throws OverflowException for
            // an enum value outside 0 to 255.
            byte[] request = BuildCommandPacket(21, 0, list);
            request[1000] = Convert.ToByte((int)invoiceType);
            // A fresh reply buffer is used here, so the shared responseBuffer is left untouched.
            // On a nonzero LastErrorCode the returned struct keeps its default zero values.
            byte[] rsp = new byte[PacketSize];
            this.LastErrorCode = ExecuteCardCommand(request, rsp);
            if (this.LastErrorCode == 0)
            {
                // The modulo by 2^48 keeps the low 48 bits of the eight bytes read from offset 2.
                // On a little-endian host these are bytes 2 to 7, so the read overlapping the
                // second field at offset 8 does not mix it in.
                string text = (BitConverter.ToUInt64(rsp, 2) % 281474976710656UL).ToString();
                // Pads on the left with a resource string until there are at least three
                // characters, so the split below always leaves a nonempty leading part and exactly
                // two trailing characters.
                while (text.Length < 3)
                {
                    text = AppResources.ResourceStrings.GetString(5030) + text;
                }
                result.InvTotalAmount = Convert.ToDouble(text.Substring(0, text.Length - 2) + AppResources.ResourceStrings.GetString(8576) + text.Substring(text.Length - 2, 2));
                // The second amount is decoded the same way from offset 8, which is bytes 8 to 13
                // on a little-endian host.
                text = (BitConverter.ToUInt64(rsp, 8) % 281474976710656UL).ToString();
                while (text.Length < 3)
                {
                    text = AppResources.ResourceStrings.GetString(5030) + text;
                }
                result.InvAmount = Convert.ToDouble(text.Substring(0, text.Length - 2) + AppResources.ResourceStrings.GetString(8576) + text.Substring(text.Length - 2, 2));
            }
            return result;
        }
        /// <summary>
        /// 取SWSM金税盘中离线发票份数
        /// </summary>
        public long GetOffLineInvCount(int invType, int period)
        {
            // The cached count is reset first, so after a failed command the field reads 0 rather
            // than an older value.
            this.offlineInvCount = 0L;
            int requestType = 4;
            int subType = 0;
            List<string> list = new List<string>();
            list.Add(invType.ToString());
            list.Add(period.ToString());
            list.Add(AppResources.ResourceStrings.GetString(5030));
            list.Add(AppResources.ResourceStrings.GetString(5030));
            // Command 4 subtype 0, the same code GetStockInvCount and GetOffLineInvDetial send;
            // the three methods differ only in the parameter list, here invoice type, period and
            // two resource-string fillers.
            byte[] array = BuildCommandPacket(requestType, subType, list);
            // The reply goes into the shared responseBuffer, which the next command on this object
            // overwrites.
            this.LastErrorCode = ExecuteCardCommand(array, this.responseBuffer);
            long num = 0L;
            if (this.LastErrorCode != 0)
            {
                return num;
            }
            // Reads the first four bytes as an unsigned count; the log line also prints the first
            // two bytes alone next to the full four-byte value.
            num = BitConverter.ToUInt32(this.responseBuffer, 0);
            AppLogger.TraceLog.Info(string.Format(AppResources.ResourceStrings.GetString(12122), BitConverter.ToUInt16(this.responseBuffer, 0), BitConverter.ToUInt32(this.responseBuffer, 0)));
            // An all-ones reply is returned and cached as -1 instead of 4294967295.
            if (num == 4294967295L)
            {
                num = -1L;
            }
            this.offlineInvCount = num;
            return num;
        }
        /// <summary>
        /// 获取离线发票明细
        /// </summary>
        public InvDetail GetOffLineInvDetial(int invType, int period, int index)
        {
            int requestType = 4;
            int subType = 0;

            // Same command as GetOffLineInvCount, but the third parameter carries the index of the
            // wanted invoice in place of a filler.
            List<string> list = new List<string>();
            list.Add(invType.ToString());
            list.Add(period.ToString());
            list.Add(index.ToString());
            list.Add(AppResources.ResourceStrings.GetString(5036));
            byte[] array = BuildCommandPacket(requestType, subType, list);

            this.LastErrorCode = ExecuteCardCommand(array, this.responseBuffer);
            // ParseInvDetail reads the shared responseBuffer and runs whether or not the command
            // succeeded, so callers need to check LastErrorCode before using the returned detail.
            InvDetail result = ParseInvDetail(true);
            return result;
        }
        /// <summary>
        /// 取金税盘中已用的开票统计期数
        /// </summary>
        public List<int> GetPeriodCount(int cardFlag)
        {
            List<int> list = new List<int>();
            int requestType = 21;
            int subType = 0;
            List<string> list2 = new List<string>();
            list2.Add(AppResources.ResourceStrings.GetString(4922));
            list2.Add(AppResources.ResourceStrings.GetString(12188));
            // Command 21 subtype 0, the same command code GetOfflineInvAmout and GetReportTimes
            // use; the resource-string parameters are what differ.
            byte[] array3 = BuildCommandPacket(requestType, subType, list2);
            // flag is true when DHYBZ is empty or matches neither of the two resource strings.
            // Only when DHYBZ equals one of them is cardFlag written at offset 1000; otherwise
            // that byte stays as BuildCommandPacket produced it.
            bool flag = !(this.SQInfo.DHYBZ != "") || !(this.SQInfo.DHYBZ == AppResources.ResourceStrings.GetString(7822)) && !(this.SQInfo.DHYBZ == AppResources.ResourceStrings.GetString(7828));
            if (!flag)
            {
                array3[1000] = Convert.ToByte(cardFlag);
            }
            byte[] rsp = new byte[PacketSize];
            this.LastErrorCode = ExecuteCardCommand(array3, rsp);
            // Success is judged by RetCode here. If it is nonzero, the returned list is empty and
            // LastRepCode and LastInvCode keep their previous values.
            flag = (this.RetCode != 0);
            if (!flag)
            {
                // The first two bytes of the reply give an offset into the same buffer, and the
                // two values are the single bytes at that offset and the next one. For example, a
                // leading value of 16 reads bytes 16 and 17.
                int num = BitConverter.ToUInt16(rsp, 0);
                int num2 = Convert.ToInt32(rsp[num]);
                int num3 = Convert.ToInt32(rsp[num + 1]);
                list.Add(num2);
                list.Add(num3);
                // The two bytes are also cached, the first in LastRepCode and the second in
                // LastInvCode, in the same order as the list.
                this.LastRepCode = num2;
                this.LastInvCode = num3;
            }
            return list;
        }
        public string GetPeriodCount(int cardFlag, out List<int> periods, int reserved = 0)
        {
            // Delegates to the single-argument overload, then reports the resulting LastErrorCode
            // and BufferLength in one string built around two resource strings.
            periods = this.GetPeriodCount(cardFlag);
            return AppResources.ResourceStrings.GetString(4840) + this.LastErrorCode.ToString() + AppResources.ResourceStrings.GetString(7652) + this.BufferLength.ToString();
        }
        /// <summary>
        /// 获取统计截止日
        /// </summary>
        /// <param name="cardFlag">金税卡标识</param>
        /// <param name="lastReportTime">上期统计截止日</param>
        /// <param name="latestReportTime">最近一期统计截止日</param>
        public void GetReportTimes(int cardFlag, out DateTime lastReportTime, out DateTime latestReportTime)
        {
            List<string> list = new List<string>();
            byte[] rsp = new byte[PacketSize];
            lastReportTime = default(DateTime);
            latestReportTime = default(DateTime);
            list.Add(AppResources.ResourceStrings.GetString(12196));
            list.Add(AppResources.ResourceStrings.GetString(5036));
            // Command 0x15, which is decimal 21, with the card flag in one byte at offset 1000;
            // the unchecked cast keeps only the low eight bits of cardFlag.
            byte[] request = this.BuildCommandPacket(0x15, 0, list);
            request[1000] = (byte)cardFlag;
            this.LastErrorCode = this.ExecuteCardCommand(request, rsp);
            // On failure both out parameters stay at default(DateTime).
            if (this.LastErrorCode == 0)
            {
                // Each timestamp takes six bytes: a two-byte year, then one byte each for month,
                // day, hour and minute. The first sits at offsets 2 to 7 and the second at 8 to
                // 13, and seconds are always zero.
                int year = BitConverter.ToUInt16(rsp, 2);
                int month = rsp[4];
                int day = rsp[5];
                int hour = rsp[6];
                int minute = rsp[7];
                // The DateTime constructor throws ArgumentOutOfRangeException for impossible
                // components such as a month of 0, and this method does not catch it.
                lastReportTime = new DateTime(year, month, day, hour, minute, 0);
                year = BitConverter.ToUInt16(rsp, 8);
                month = rsp[10];
                day = rsp[11];
                hour = rsp[12];
                minute = rsp[13];
                latestReportTime = new DateTime(year, month, day, hour, minute, 0);
            }
        }
        /// <summary>
        /// 获取税控卡状态信息
        /// </summary>
        public TaxStateInfo GetStateInfo(bool reload = false)
        {
            TaxStateInfo result;
            try
            {
                // Any exception from ReadTaxState is logged and turned into a null result, so
                // callers check for null instead of catching.
                result = ReadTaxState();
            }
            catch (Exception ex)
            {
                AppLogger.TraceLog.Error(ex.ToString());
                result = null;
            }
            return result;
        }
        /// <summary>
        /// 获取库存发票份数
        /// </summary>
        public int GetStockInvCount(int invType, int period, int startNo, int invCount)
        {
            List<string> list = new List<string>();
            byte[] rsp = new byte[PacketSize];
            list.Clear();
            list.Add(invType.ToString());
            list.Add(period.ToString());
            list.Add(AppResources.ResourceStrings.GetString(5036));
            list.Add(startNo.ToString());
            list.Add(invCount.ToString());
            // Command 4 subtype 0 with invoice type, period, a resource-string filler, start
            // number and count; only the first four bytes of the reply are used.
            byte[] array = BuildCommandPacket(4, 0, list);
            this.LastErrorCode = ExecuteCardCommand(array, rsp);
            uint num = 0u;
            bool flag = (this.LastErrorCode != 0);
            if (!flag)
            {
                num = BitConverter.ToUInt32(rsp, 0);
                // The raw unsigned count is cached in invCountBase before the cast below, and the
                // log shows those four bytes in hex.
                this.invCountBase = num;
                AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12202) + BitConverter.ToString(rsp, 0, 4));
            }
            // The unchecked cast turns counts above int.MaxValue into negative numbers. On failure
            // 0 is returned and invCountBase is left unchanged.
            return (int)num;
        }
        /// <summary>
        /// 通过明细查询计算统计信息
        /// </summary>
        /// <param name="tyear">年份</param>
        /// <param name="tstartPeriod">起始期</param>
        /// <param name="tendPeriod">截止期</param>
        public TaxStatisData GetYearStatistics(int tyear, int tstartPeriod, int tendPeriod)
        {
            // An inverted range is rejected up front; a start equal to the end is allowed and
            // covers one period.
            bool flag = tstartPeriod > tendPeriod;
            if (flag)
            {
                throw new ArgumentException(AppResources.ResourceStrings.GetString(12246));
            }
            TaxStatisData taxStatisData = new TaxStatisData();
            for (int num = tstartPeriod; num <= tendPeriod; num++)
            {
                // Each period needs two card queries: per-type report records supply the amounts,
                // and the historical statistics supply the stock and movement counts.
                List<TaxRepCommInfo> repInfos = this.QueryTaxRepCommInfo(tyear, num);
                TaxStatisData taxStatisData2 = this.AcqTaxHistStaticsInfo(tyear, num);
                // Index i addresses the same invoice category in the per-period data and in the
                // accumulator, so both collections are read in the same order.
                for (int i = 0; i < taxStatisData2.Count; i++)
                {
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12270) + taxStatisData2[i].InvTypeStr);
                    // Opening stock comes only from the first period and closing stock only from
                    // the last, while the movement counts below are summed over every period. For
                    // periods 3 to 5, the early stock is period 3's and the end stock is period
                    // 5's.
                    flag = (num == tstartPeriod);
                    if (flag)
                    {
                        taxStatisData[i].PeriodEarlyStockNum = taxStatisData2[i].PeriodEarlyStockNum;
                    }
                    flag = (num == tendPeriod);
                    if (flag)
                    {
                        taxStatisData[i].PeriodEndStockNum = taxStatisData2[i].PeriodEndStockNum;
                    }
                    taxStatisData[i].BuyNum += taxStatisData2[i].BuyNum;//领购
                    taxStatisData[i].ReturnInvNum += taxStatisData2[i].ReturnInvNum;//退回
                    taxStatisData[i].AllotInvNum += taxStatisData2[i].AllotInvNum;//开票
                    taxStatisData[i].ReclaimStockNum += taxStatisData2[i].ReclaimStockNum;//缴销
                    int num2 = -1;
                    // Maps the category index to the InvType code used in the report records: 0 to
                    // 0, 1 to 2, 2 to 11, 3 to 12, 4 to 51, 5 to 41 and 6 to 42. An index above 6
                    // keeps -1.
                    switch (i)
                    {
                        case 0:
                            num2 = 0;
                            break;
                        case 1:
                            num2 = 2;
                            break;
                        case 2:
                            num2 = 11;
                            break;
                        case 3:
                            num2 = 12;
                            break;
                        case 4:
                            num2 = 51;
                            break;
                        case 5:
                            num2 = 41;
                            break;
                        case 6:
                            num2 = 42;
                            break;
                    }
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(9178) + num2.ToString());
                    // Because of the break below, only the first record with a matching InvType is
                    // added for each category and period.
                    for (int j = 0; j < repInfos.Count; j++)
                    {
                        if (num2 == repInfos[j].InvType)
                        {
                            AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12284) + repInfos[j].InvType.ToString());
                            TaxRepCommInfo repInfo = repInfos[j];
                            taxStatisData[i].Total.XXZFJE += repInfo.InvWasteAmount; //正数废票金额
                            taxStatisData[i].Total.XXZFSE += repInfo.InvWasteTaxAmount; //正数废票税额
                            taxStatisData[i].PlusInvWasteNum += repInfo.InvWasteCount; //正废票份数
                            taxStatisData[i].Total.XXZSJE += repInfo.InvAmount; //正数金额
                            taxStatisData[i].Total.XXZSSE += repInfo.InvTaxAmount; //正数税额
                            // Invoice counts add the wasted invoices of the same sign, so
                            // PlusInvoiceNum covers issued plus wasted positive invoices.
                            taxStatisData[i].PlusInvoiceNum = taxStatisData[i].PlusInvoiceNum + repInfo.InvCount + repInfo.InvWasteCount; //正数份数
                            taxStatisData[i].Total.XXFFJE += repInfo.NavInvWasteAmount; //负数废票金额
                            taxStatisData[i].Total.XXFFSE += repInfo.NavInvWasteTaxAmount; //负数废票税额
                            taxStatisData[i].NegativeInvWasteNum += repInfo.NavInvWasteCount; //负发票废票份数
                            taxStatisData[i].NegativeInvoiceNum = taxStatisData[i].NegativeInvoiceNum + repInfo.NavInvCount + repInfo.NavInvWasteCount; //负数发票份数
                            taxStatisData[i].Total.XXFSJE += repInfo.NavInvAmount; //负数金额
                            taxStatisData[i].Total.XXFSSE += repInfo.NavInvTaxAmount; //负数税额
                            // The net figures are recomputed from the running totals after each
                            // addition rather than summed, so after the last period they equal
                            // total positive minus total negative. For example, positive 1000 and
                            // negative 200 give 800.
                            taxStatisData[i].Total.SJXSJE = taxStatisData[i].Total.XXZSJE - taxStatisData[i].Total.XXFSJE; //实际销售金额，正数金额-负数金额
                            taxStatisData[i].Total.SJXXSE = taxStatisData[i].Total.XXZSSE - taxStatisData[i].Total.XXFSSE; //实际销售的税额，正数税额-负数税额
                            break;
                        }
                    }
                }
            }
            TaxStatisData result = taxStatisData;
            return result;
        }
        public bool InvAllot(int volumeIndex, string invCode, int invNum, string checkCode)
        {
            List<string> list = null;
            byte[] array = null;
            InvVolumeApp invVolumeApp = this.InvStock[volumeIndex];
            list = new List<string>();
            bool flag;
            // An empty invoice code takes a separate path: command 5 with the volume index and six
            // identical resource-string fillers. It is sent at once, skips the 60-second check and
            // leaves lastInvAllotTime unchanged.
            if (invCode.Length == 0)
            {
                list.Clear();
                list.Add(volumeIndex.ToString());
                for (int i = 0; i < 6; i++)
                {
                    list.Add(AppResources.ResourceStrings.GetString(12298));
                }
                byte[] request = BuildCommandPacket(5, 0, list);
                this.LastErrorCode = ExecuteCardCommand(request, this.responseBuffer);
                return this.RetCode == 0;
            }
            // An allotment with a code that comes within 60 seconds of the previous attempt is
            // refused with error 561, without contacting the card.
            flag = (DateTime.Now - this.lastInvAllotTime).TotalSeconds < 60.0;
            if (flag)
            {
                this.LastErrorCode = 561;
                return false;
            }
            list.Clear();
            // Three cases follow. A card type below Backup whose driver is not in dsInvAllot sends
            // command 19 subtype 1, then command 19 subtype 0 with an empty list. Such a card
            // already in dsInvAllot sends the check code plus three resource strings. Any type at
            // or above Backup sends check code, volume index, invoice code and number.
            flag = (this.cardType >= CTaxCardType.Backup || this.GetDriverState() == DrvState.dsInvAllot);
            if (!flag)
            {
                array = BuildCommandPacket(19, 1, list);
                this.LastErrorCode = ExecuteCardCommand(array, this.responseBuffer);
            }
            else
            {
                // GetDriverState is queried again here rather than reusing the earlier result.
                flag = (this.cardType >= CTaxCardType.Backup || !(this.GetDriverState() == DrvState.dsInvAllot));
                if (!flag)
                {
                    list.Clear();
                    list.Add(checkCode);
                    list.Add(AppResources.ResourceStrings.GetString(12308));
                    list.Add(AppResources.ResourceStrings.GetString(5030));
                    list.Add(AppResources.ResourceStrings.GetString(5036));
                }
                else
                {
                    list.Add(checkCode);
                    list.Add(volumeIndex.ToString());
                    list.Add(invCode);
                    list.Add(invNum.ToString());
                }
            }
            // The timestamp is set before the command is sent, so a failed attempt also starts the
            // 60-second window.
            this.lastInvAllotTime = DateTime.Now;
            // The wait message is shown around the blocking card call and cleared by the
            // argument-less overload.
            MessageShow.MsgWait(AppResources.ResourceStrings.GetString(12316));
            byte[] request2 = BuildCommandPacket(19, 0, list);
            this.LastErrorCode = ExecuteCardCommand(request2, this.responseBuffer);
            MessageShow.MsgWait();
            // The stock-empty flag is only updated when the parameter list had exactly four
            // entries.
            flag = (this.RetCode != 0 || list.Count != 4);
            // In the first of the three cases the list is empty, so that path never updates
            // IsInvEmpty.
            if (!flag)
            {
                this.stateInfo.IsInvEmpty = BitConverter.ToUInt16(this.responseBuffer, 0);
            }
            // Success is reported from RetCode, not LastErrorCode.
            return this.RetCode == 0;
        }
        public bool InvDetailClose()
        {
            // A raw four-byte request built without BuildCommandPacket, with command byte 153 and
            // a second byte of 0. The card's reply is ignored and true is always returned.
            byte[] request = new byte[]
            {
                153,
                0,
                0,
                0
            };
            this.ExecuteCardCommand(request, this.responseBuffer);
            bool result = true;
            return result;
        }
        public bool InvDetailOpen()
        {
            // Same raw command as InvDetailClose, with the second byte set to 1; the result of
            // ExecuteCardCommand is discarded.
            byte[] array = new byte[4];
            array[0] = 153;
            array[1] = 1;
            byte[] request = array;
            this.ExecuteCardCommand(request, this.responseBuffer);
            return true;
        }
        public InvReadReValue InvRead(string readMode, byte[] data = null, int dataLength = 0, int dataFlag = 0)
        {
            InvReadReValue result;
            try
            {
                InvReadReValue invReadReValue = new InvReadReValue();
                MessageShow.MsgWait(AppResources.ResourceStrings.GetString(12350));
                List<InvVolumeApp> list = new List<InvVolumeApp>();
                List<InvVolumeApp> list2 = new List<InvVolumeApp>();
                AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12376));
                // The stock is read and copied before the command so it can be compared with the
                // list read afterwards.
                GetInvStock();
                AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12424));
                // num holds the volume count before the read and later decides whether the stock
                // grew.
                int num = this.InvStock.Count;
                bool flag = this.InvStock != null;
                if (flag)
                {
                    foreach (InvVolumeApp item in this.InvStock)
                    {
                        list.Add(item);
                    }
                }
                string text = string.Empty;
                // Each of three recognised readMode values selects its own resource text. Any
                // other mode leaves the text empty, so nothing is written at offset 1000.
                flag = !(readMode == AppResources.ResourceStrings.GetString(5036));
                if (!flag)
                {
                    text = AppResources.ResourceStrings.GetString(8590);
                }
                else
                {
                    flag = !(readMode == AppResources.ResourceStrings.GetString(4878));
                    if (!flag)
                    {
                        text = AppResources.ResourceStrings.GetString(12472);
                    }
                    else
                    {
                        flag = !(readMode == AppResources.ResourceStrings.GetString(12482));
                        if (!flag)
                        {
                            text = AppResources.ResourceStrings.GetString(12488);
                        }
                    }
                }
                List<string> list3 = new List<string>();
                byte[] array = BuildCommandPacket(9, 0, list3);
                // The text is encoded with a code page named by a resource string and copied in
                // from offset 1000. The parameter list is empty, so all request data sits at fixed
                // offsets.
                byte[] bytes = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetBytes(text);
                bytes.CopyTo(array, 1000);
                // Only the third recognised mode carries extra data: a two-byte length at 1016,
                // the data bytes from 1018, and dataFlag in the byte just past the given length.
                flag = !(readMode == AppResources.ResourceStrings.GetString(12482));
                if (!flag)
                {
                    // When dataLength is 0 and data is given, the array length is used. A nonzero
                    // dataLength is taken as is and alone decides where dataFlag lands, even
                    // though all of data is copied. For 20 bytes with dataLength 0, the length
                    // field is 20 and the flag goes at offset 1038.
                    flag = (dataLength != 0 || data == null);
                    if (!flag)
                    {
                        dataLength = data.Length;
                    }
                    flag = (data == null);
                    if (!flag)
                    {
                        byte[] bytes2 = BitConverter.GetBytes((ushort)dataLength);
                        bytes2.CopyTo(array, 1016);
                        data.CopyTo(array, 1018);
                        array[1018 + dataLength] = (byte)dataFlag;
                    }
                }
                AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12524));
                this.LastErrorCode = this.ExecuteCardCommand(array, this.responseBuffer);
                AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12572));
                // Codes 0 and 510 both count as a completed read. Any other code skips all parsing
                // and the stock comparison and returns an empty ReadNewInvStock.
                flag = (this.LastErrorCode != 0 && this.LastErrorCode != 510);
                if (!flag)
                {
                    // In both accepted cases, byte 0 of the reply holds the stock-empty indicator.
                    this.stateInfo.IsInvEmpty = this.responseBuffer[0];
                    flag = (this.LastErrorCode != 510);
                    if (!flag)
                    {
                        // Code 510 also carries a summary of invoices that could not be read:
                        // three two-byte counters at offsets 2, 4 and 6, six reserved bytes at 8
                        // to 13, then one record per failed invoice.
                        AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12620));
                        ReadNewInfoTotal readNewInfoTotal = new ReadNewInfoTotal();
                        readNewInfoTotal.InvFailed = BitConverter.ToUInt16(this.responseBuffer, 2); //upper(2bytes) 总共出错发票部数
                        readNewInfoTotal.InvNum = BitConverter.ToUInt16(this.responseBuffer, 4); //current(2bytes) 读取发票数量
                        readNewInfoTotal.InvSucess = BitConverter.ToUInt16(this.responseBuffer, 6); //lower（2bytes) 总共可读发票部数
                        Array.Copy(this.responseBuffer, 8, readNewInfoTotal.Reserve, 0, 6); //reserve(6bytes) 保留字节
                        for (int i = 0; i < readNewInfoTotal.InvFailed; i++)
                        {
                            // Each failure record is 33 bytes from offset 14: a type byte, a
                            // two-byte error number, 16 bytes of code text, a four-byte number, a
                            // four-byte count and six reserved bytes. Record 1 therefore spans
                            // offsets 47 to 79.
                            int num2 = i * 33;
                            ErrInvFace errInvFace = new ErrInvFace();
                            errInvFace.Type = this.responseBuffer[num2 + 14]; //出错发票种类
                            errInvFace.ErrNo = BitConverter.ToUInt16(this.responseBuffer, num2 + 15); //错误代码
                            errInvFace.InvCode = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetString(this.responseBuffer, num2 + 17, 16); //发票代码
                            errInvFace.InvNo = BitConverter.ToUInt32(this.responseBuffer, num2 + 33); //发票号码
                            errInvFace.Count = (int)BitConverter.ToUInt32(this.responseBuffer, num2 + 37); //份数
                            Array.Copy(this.responseBuffer, num2 + 41, errInvFace.Reserve, 0, 6);
                            readNewInfoTotal.ErrInfo.Add(errInvFace);
                        }
                        invReadReValue.NoReadInvStock = readNewInfoTotal;
                        AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(12686));
                    }
                    // The stock is read again but compared with the snapshot only when its count
                    // grew. If the count stayed the same or dropped, no new volumes are reported,
                    // even if individual volumes changed.
                    this.GetInvStock();
                    int num3 = this.InvStock.Count;
                    flag = (num >= num3);
                    if (!flag)
                    {
                        foreach (InvVolumeApp item2 in this.InvStock)
                        {
                            bool flag2 = false;
                            foreach (InvVolumeApp item3 in list)
                            {
                                // A volume counts as already present when InvType, TypeCode and
                                // HeadCode all match a snapshot entry; each unmatched volume is
                                // reported as new. With 3 volumes before and 5 after, all 5 are
                                // checked and the unmatched ones are returned.
                                flag = (item2.InvType != item3.InvType || !(item2.TypeCode == item3.TypeCode) || !(item2.HeadCode == item3.HeadCode));
                                if (!flag)
                                {
                                    flag2 = true;
                                    break;
                                }
                            }
                            flag = flag2;
                            if (!flag)
                            {
                                list2.Add(item2);
                            }
                        }
                    }
                    // State is read again after an accepted read so that stateInfo matches the
                    // card afterwards.
                    this.ReadTaxState();
                }
                invReadReValue.ReadNewInvStock = list2;
                result = invReadReValue;
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown unchanged, and the finally block clears the wait
                // message in every case.
                AppLogger.TraceLog.Error(ex.ToString());
                throw;
            }
            finally
            {
                MessageShow.MsgWait();
            }
            return result;
        }
    }
}
