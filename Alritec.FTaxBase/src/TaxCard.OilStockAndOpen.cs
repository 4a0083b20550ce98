/*
 * Moves oil-stock quantities between caller-supplied records and a stock table held on a card
 * device, and opens the card session. Each card operation builds a command packet with
 * BuildCommandPacket, sends it through ExecuteCardCommand into a PacketSize buffer, and reports
 * status in the shared LastErrorCode field. Reads expect a two-byte length followed by the
 * payload, and writes copy the payload into the packet at offset 1000. ApplyOilRecords and
 * AddStockItems load the current table, change per-key values in memory, and write the serialized
 * OilInventory back only if no check returned early. OpenCard creates the session lazily, sends a
 * card code, machine number and optional timestamp, then initializes the card.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Alritec.FTaxBase
{
    public partial class TaxCard
    {
        /// <summary>
        /// Applies "key,amount,type" records to the stock table and returns 0 or an error code.
        /// Operations 1 and 4 subtract each key's summed amount and operations 2 and 3 add it,
        /// using the absolute value in both cases. Any other operation number changes nothing, but
        /// the table is still written back. With dryRun set, every check runs but nothing is
        /// logged, changed or written, so callers can validate a batch first. Records with fewer
        /// than three comma-separated fields throw.
        /// </summary>
        private int ApplyOilRecords(int operation, List<string> records, bool dryRun = false)
        {
            // Sums all records per key so each product is checked and updated once. The SortedList
            // handles keys in sorted order, not in input order.
            SortedList<string, decimal> dictionary = new SortedList<string, decimal>();
            for (int j = 0; j < records.Count; j++)
            {
                string[] items = records[j].Split(',');
                string key = items[0];
                string s = items[1];
                string text3 = items[2];
                // A record with a blank amount is skipped entirely, even if its type field is
                // invalid.
                if (!string.IsNullOrWhiteSpace(s))
                {
                    decimal value;
                    // Type "1" multiplies the amount by the key's T2RList factor and type "2" uses
                    // the amount as given. For example "A,2,1" with a factor of 0.5 gives 1, while
                    // "A,2,2" gives 2. Any other type aborts with 12006 before the stock table is
                    // read.
                    if (text3 == "1")
                    {
                        value = (decimal)OilTools.T2RList[key] * decimal.Parse(items[1]);
                    }
                    else
                    {
                        if (!(text3 == "2"))
                        {
                            return 12006;
                        }
                        value = decimal.Parse(items[1]);
                    }
                    // Two records for the same key are merged. For example amounts 3 and 4 become
                    // a single entry of 7.
                    if (dictionary.ContainsKey(key))
                    {
                        value += dictionary[key];
                        dictionary.Remove(key);
                    }
                    dictionary.Add(key, value);
                }
            }
            // The stock table is loaded only after all records parse, so a malformed record never
            // triggers a card read.
            OilInventory oilStocks = SearchOilInventory();
            if (LastErrorCode != 0)
                return LastErrorCode;
            foreach (KeyValuePair<string, decimal> current in dictionary)
            {
                // An unknown key aborts with 12007 unless InventoryOptions.ISCPYBMD is set. In
                // that case a zero-valued entry is added in memory, and it reaches the card only
                // through the final write.
                if (oilStocks[current.Key] == null)
                {
                    if (!InventoryOptions.ISCPYBMD)
                    {
                        return 12007;
                    }
                    oilStocks.OilStock.Add(new OilInventoryItem(current.Key, "0"));
                }
                switch (operation)
                {
                    case 1:
                    case 4:
                        {
                            // Without ISCPYBMD, taking more than is held fails with 12004. For
                            // example, a stock of 5 with an entry of -6 fails, because the
                            // absolute value 6 exceeds 5.
                            if (!InventoryOptions.ISCPYBMD && oilStocks[current.Key].Value < Math.Abs(current.Value))
                            {
                                return 12004;
                            }
                            decimal value2 = oilStocks[current.Key].Value;
                            value2 -= Math.Abs(current.Value);
                            // When CheckStockCount rejects the new value and ISCPYBMD is off, the
                            // error is 12012 for operation 1 and 12013 for operation 4. It is
                            // stored in LastErrorCode and returned. Keys already adjusted in
                            // memory are then discarded, because the write at the end is never
                            // reached.
                            if (!OilTools.CheckStockCount(value2) && !InventoryOptions.ISCPYBMD)
                            {
                                if (operation != 1)
                                {
                                    if (operation == 4)
                                    {
                                        LastErrorCode = 12013;
                                    }
                                }
                                else
                                {
                                    LastErrorCode = 12012;
                                }
                                return LastErrorCode;
                            }
                            // With ISCPYBMD on, a key whose new value fails CheckStockCount is
                            // silently left unchanged and the loop moves on. Otherwise a key that
                            // got this far is always updated.
                            if (!dryRun && (OilTools.CheckStockCount(value2) || !InventoryOptions.ISCPYBMD))
                            {
                                AppLogger.Logger.Info(string.Format("吨位变化（{0}）:{1}，由{2}变化为{3}（{4}）", (operation == 1 ? "发货" : "退货"), oilStocks[current.Key].Code, oilStocks[current.Key].Value, oilStocks[current.Key].Value - Math.Round(value2, 5, MidpointRounding.AwayFromZero), Math.Round(value2, 5, MidpointRounding.AwayFromZero)));
                                AppLogger.Logger.WriteLog("[吨位处理] 开始:" + oilStocks[current.Key].Value + "结果:" + current.Value);
                                // The stored value is rounded to five decimals with midpoints away
                                // from zero. For example 7.123455 becomes 7.12346. The log line
                                // above computes the change from this same rounded value.
                                oilStocks[current.Key].Value = Math.Round(value2, 5, MidpointRounding.AwayFromZero);
                                AppLogger.Logger.WriteLog("[吨位处理] 结束:" + oilStocks[current.Key].Value);
                            }
                            continue;
                        }
                    // Operations 2 and 3 add the absolute amount. There is no lower-bound check
                    // here, only CheckStockCount on the sum.
                    case 2:
                    case 3:
                        {
                            decimal value3 = oilStocks[current.Key].Value;
                            value3 += Math.Abs(current.Value);
                            // The error is 12010 for operation 2 and 12011 for operation 3. As
                            // with subtraction, changes made in memory are lost because the method
                            // returns before the write.
                            if (!OilTools.CheckStockCount(value3) && !InventoryOptions.ISCPYBMD)
                            {
                                if (operation != 2)
                                {
                                    if (operation == 3)
                                    {
                                        LastErrorCode = 12011;
                                    }
                                }
                                else
                                {
                                    LastErrorCode = 12010;
                                }
                                return LastErrorCode;
                            }
                            // Follows the same rule as the subtraction branch: with ISCPYBMD set,
                            // a key that fails CheckStockCount keeps its old value.
                            if (!dryRun && (OilTools.CheckStockCount(value3) || !InventoryOptions.ISCPYBMD))
                            {
                                AppLogger.Logger.Info(string.Format("吨位变化（{0}）:{1}，由{2}变化为{3}（{4}）", (operation == 2 ? "进货" : "退货"), oilStocks[current.Key].Code, oilStocks[current.Key].Value, Math.Round(value3, 5, MidpointRounding.AwayFromZero) - oilStocks[current.Key].Value, Math.Round(value3, 5, MidpointRounding.AwayFromZero)));
                                AppLogger.Logger.WriteLog("[吨位处理] 开始:" + oilStocks[current.Key].Value + "结果:" + current.Value);
                                oilStocks[current.Key].Value = Math.Round(value3, 5, MidpointRounding.AwayFromZero);
                                AppLogger.Logger.WriteLog("[吨位处理] 结束:" + oilStocks[current.Key].Value);
                            }
                            continue;
                        }
                }
            }
            // The whole table is serialized once and written in a single command. WriteInventory
            // overwrites LastErrorCode with the write status.
            if (!dryRun)
            {
                WriteInventory(oilStocks.ToBytes(), oilStocks.ToBytes().Length);
            }
            // On success this is the write status, or on a dry run the value left by
            // SearchOilInventory. The early returns above hand back 12006, 12007 and 12004 without
            // storing them in LastErrorCode.
            return LastErrorCode;
        }
        /// <summary>
        /// Sends data to the card with command 35. The command packet must be at least 1000 plus
        /// length bytes, or CopyTo throws. The result is only left in LastErrorCode.
        /// </summary>
        private void WriteInventory(byte[] data, int length)
        {
            AppLogger.Logger.WriteLog("[烟卡同步]: 开始");
            List<string> list = new List<string>();
            byte[] array = new byte[PacketSize];
            list.Add("[1797];");
            list.Add(length.ToString());
            byte[] text = BuildCommandPacket(35, 0, list);
            data.CopyTo(text, 1000);
            AppLogger.Logger.WriteLog("明文=> " + BitConverter.ToString(data, 0, length));
            LastErrorCode = ExecuteCardCommand(text, array);
        }
        /// <summary>
        /// Differs from WriteInventory in its list tag and in swallowing every exception. If an
        /// exception is thrown, LastErrorCode keeps whatever value it had before the call.
        /// </summary>
        private void WriteInventorySafe(byte[] data, int length)
        {
            try
            {
                AppLogger.Logger.WriteLog("[IR卡同步]: 开始");
                List<string> list = new List<string>();
                byte[] array = new byte[PacketSize];
                list.Add("[1E04];");
                list.Add(length.ToString());
                byte[] text = BuildCommandPacket(35, 0, list);
                data.CopyTo(text, 1000);
                AppLogger.Logger.WriteLog("明文=> " + BitConverter.ToString(data, 0, length));
                LastErrorCode = ExecuteCardCommand(text, array);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads a length-prefixed block into the caller's buffer and returns the command status.
        /// The first two response bytes, read with BitConverter in machine byte order, give the
        /// length. The payload starts at offset 2, and buffer must hold at least that many bytes.
        /// </summary>
        private int ReadCardData(byte[] buffer, ref int length)
        {
            int result;
            AppLogger.Logger.WriteLog("[折扣卡抄报持久化存储数据读取]: 开始");
            List<string> list = new List<string>();
            byte[] array = new byte[PacketSize];
            list.Add("[2018](null)");
            list.Add("6");
            byte[] text = BuildCommandPacket(35, 0, list);
            result = ExecuteCardCommand(text, array);
            if (result == 0)
            {
                // The log dumps the first 300 response bytes, so PacketSize must be at least 300.
                AppLogger.Logger.WriteLog("明文=> " + BitConverter.ToString(array, 0, 300));
                length = BitConverter.ToUInt16(array, 0);
                if (length != 0)
                {
                    Array.Copy(array, 2, buffer, 0, length);
                }
            }
            else
            {
                // This logs LastErrorCode, not the local result returned by this method.
                AppLogger.Logger.WriteLog("获取折扣卡抄报持久化存储数据失败 - " + LastErrorCode);
            }
            return result;
        }
        /// <summary>
        /// Used by AddStockItems to write the merged table. Like WriteInventory, it places data at
        /// packet offset 1000 and leaves the status in LastErrorCode.
        /// </summary>
        private void WriteInvoiceBlock(byte[] data, int length)
        {
            AppLogger.Logger.WriteLog("[IR卡同步]: 开始");
            List<string> list = new List<string>();
            byte[] array = new byte[PacketSize];
            list.Add("[200C];");
            list.Add(length.ToString());
            byte[] text = BuildCommandPacket(35, 0, list);
            data.CopyTo(text, 1000);
            AppLogger.Logger.WriteLog("明文=> " + BitConverter.ToString(data, 0, length));
            LastErrorCode = ExecuteCardCommand(text, array);
        }
        /// <summary>
        /// Opens and initializes the card session, returning true when the card is ready. dateText,
        /// when given, is sent as a seven-byte timestamp. Any exception, such as a non-numeric
        /// machine number or an unparsable date, is logged, sets RetCode to 10000 and returns
        /// false.
        /// </summary>
        private bool OpenCard(string dateText)
        {
            AppLogger.Logger.WriteLog("[开卡]: 开始");
            bool result;
            try
            {
                try
                {
                    AppLogger.Logger.ClearCache();
                    // When OpenPending is already set, the method returns true without touching
                    // the device.
                    if (OpenPending)
                    {
                        result = true;
                    }
                    else
                    {
                        // The driver session is created once and reused on later calls.
                        if (cardSession == null)
                        {
                            cardSession = CardDriverApi.CardDriver.Create(DeviceCode);
                        }

                        // A failed device open sets LastErrorCode to 11113 without sending any
                        // command.
                        if (!cardSession.Open())
                        {
                            LastErrorCode = 11113;
                            result = false;
                        }
                        else
                        {
                            OpenPending = false;
                            ushort cardCode = 0;
                            // Maps the card type to a code from 0 to 7. tctCommonInv in simulate
                            // mode becomes 5 + 16 = 21, and any unlisted type keeps 0.
                            switch (cardType)
                            {
                                case CTaxCardType.tctAddedTax:
                                    cardCode = 0;
                                    break;
                                case CTaxCardType.tctFuelTax:
                                    cardCode = 1;
                                    break;
                                case CTaxCardType.tctWasteOld:
                                    cardCode = 2;
                                    break;
                                case CTaxCardType.tctAgentInv:
                                    cardCode = 3;
                                    break;
                                case CTaxCardType.tctBizCommerce:
                                    cardCode = 4;
                                    break;
                                case CTaxCardType.tctCommonInv:
                                    cardCode = 5;
                                    if (TaxMode == CTaxCardMode.tcmSimulate)
                                    {
                                        cardCode += 16;
                                    }
                                    break;
                                case CTaxCardType.tctMultiInv:
                                    cardCode = 6;
                                    break;
                                case CTaxCardType.Other:
                                    cardCode = 7;
                                    break;
                            }
                            // A blocked card always sends code 8, whatever its type.
                            if (IsBlocked)
                            {
                                cardCode = 8;
                            }
                            string text = DeviceCode;
                            // int.Parse throws on a non-numeric machine string, which lands in the
                            // catch below.
                            int machine = int.Parse(CommonTool.GetMachine());
                            AppLogger.Logger.WriteLog($"{DeviceCode}/{machine + ""}/{cardCode + ""}");
                            byte[] array = null;
                            if (!string.IsNullOrEmpty(dateText))
                            {
                                // Layout is century, two-digit year, month, day, hour, minute,
                                // second, one byte each. A four-digit year split as "ab" and "cd"
                                // is stored as the numbers ab and cd.
                                array = new byte[7];
                                DateTime dateTime = Convert.ToDateTime(dateText);
                                array[0] = byte.Parse(dateTime.Year.ToString().Substring(0, 2));
                                array[1] = byte.Parse(dateTime.Year.ToString().Substring(2, 2));
                                array[2] = (byte)dateTime.Month;
                                array[3] = (byte)dateTime.Day;
                                array[4] = (byte)dateTime.Hour;
                                array[5] = (byte)dateTime.Minute;
                                array[6] = (byte)dateTime.Second;
                            }
                            // A zero status means the card accepted the open. The card must then
                            // pass TryInitializeCard, or the session is closed and the call
                            // returns false.
                            int num = SendCardCommand(cardCode, text, machine, array);
                            if (num == 0)
                            {
                                if (this.TryInitializeCard())
                                {
                                    eCardType = GetCardType();
                                    AppLogger.Logger.Warn("读取 - 卡类型 - YExGIhedo2=");
                                    result = IsAlwaysValid();
                                }
                                else
                                {
                                    TaxCardClose();
                                    result = false;
                                }
                            }
                            else
                            {
                                // Every non-zero status is stored in LastErrorCode and returns
                                // false. Only status 1000 also sets RetCode, to 9507.
                                LastErrorCode = num;
                                AppLogger.Logger.Warn("[开卡] 失败 - " + num);
                                int num2 = num;
                                if (num2 != 1000)
                                {
                                    if (num2 != 1001)
                                    {
                                        result = false;
                                    }
                                    else
                                    {
                                        result = false;
                                    }
                                }
                                else
                                {
                                    RetCode = 9507;
                                    result = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions show the wait message here and again in finally.
                    AppLogger.Logger.Error("[开卡] EXCEPTION - " + ex);
                    MessageShow.MsgWait();
                    RetCode = 10000;
                    result = false;
                }
            }
            finally
            {
                // Runs on every path, including the early OpenPending return, so each call waits
                // at least 100 ms.
                Thread.Sleep(100);
                MessageShow.MsgWait();
            }
            return result;
        }
        /// <summary>
        /// Reads the stored stock table with command 35. It returns null when the command fails or
        /// the reported length is zero, so callers check LastErrorCode rather than the returned
        /// array.
        /// </summary>
        private byte[] ReadInventory()
        {
            byte[] result;
            AppLogger.Logger.WriteLog("[查询OIL KEY]: 开始");
            byte[] array = null;
            List<string> list = new List<string>();
            byte[] array2 = new byte[PacketSize];
            list.Add("[1801];");
            list.Add("6");
            byte[] text = BuildCommandPacket(35, 0, list);
            LastErrorCode = ExecuteCardCommand(text, array2);
            if (LastErrorCode == 0)
            {
                AppLogger.Logger.WriteLog("明文=> " + BitConverter.ToString(array2, 0, 300));
                // Length is a two-byte prefix in machine byte order. For example bytes 0A 00 on a
                // little-endian machine give 10 payload bytes, copied from offset 2.
                int num = BitConverter.ToUInt16(array2, 0);
                if (num != 0)
                {
                    array = new byte[num];
                    Array.Copy(array2, 2, array, 0, num);
                }
            }
            else
            {
                AppLogger.Logger.WriteLog("[查询特油品油库存] - " + LastErrorCode);
            }
            result = array;
            return result;
        }
        /// <summary>
        /// Merges items into the stored table and writes it back, returning true only when the
        /// write status is 0. Existing keys have the absolute item value added, and new keys are
        /// appended with that absolute value. Both are rounded to five decimals.
        /// </summary>
        private bool AddStockItems(List<OilInventoryItem> items)
        {
            bool result = false;
            byte[] array = ReadInventory();
            if (LastErrorCode == 0)
            {
                OilInventory oilInventory = new OilInventory(array);
                using (List<OilInventoryItem>.Enumerator enumerator = items.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        OilInventoryItem current = enumerator.Current;
                        OilInventoryItem oilInventoryItem = oilInventory[current.GetKey()];
                        if (oilInventoryItem != null)
                        {
                            decimal value = oilInventoryItem.Value;
                            decimal num = Math.Abs(current.Value);
                            // The first item whose result fails CheckStockCount sets 12016 and
                            // returns false before anything is written. Earlier merges in memory
                            // are discarded.
                            if (!OilTools.CheckStockCount(value + num))
                            {
                                LastErrorCode = 12016;
                                return false;
                            }
                            oilInventory[current.GetKey()].Value = Math.Round(value + num, 5, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            if (!OilTools.CheckStockCount(Math.Abs(current.Value)))
                            {
                                LastErrorCode = 12016;
                                return false;
                            }
                            oilInventory.OilStock.Add(new OilInventoryItem(current.GetKey(), Math.Round(Math.Abs(current.Value), 5, MidpointRounding.AwayFromZero).ToString()));
                        }
                    }
                }
                // Written with WriteInvoiceBlock, not WriteInventory, so a different card tag
                // stores the merged table.
                WriteInvoiceBlock(oilInventory.ToBytes(), oilInventory.ToBytes().Length);
                if (LastErrorCode == 0)
                {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Queries one index with command 29 and returns true only when the call succeeds and byte
        /// 4 of the shared responseBuffer field is 1. Other users of responseBuffer see this call's
        /// reply afterward.
        /// </summary>
        private bool CheckCardState(int index)
        {
            List<string> list = new List<string>();
            bool flag = false;
            list.Clear();
            list.Add("[1802]");
            list.Add("6");
            list.Add(index.ToString());
            list.Add("6");
            byte[] text = BuildCommandPacket(29, 0, list);
            LastErrorCode = ExecuteCardCommand(text, responseBuffer);
            if (LastErrorCode == 0 && responseBuffer[4] == 1)
            {
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// Raises InvVolumeWritten with app. Nothing happens when there are no subscribers.
        /// </summary>
        private void RaiseInvVolumeWritten(InvVolumeApp app)
        {
            if (InvVolumeWritten != null)
            {
                InvVolumeWritten(app);
            }
        }
        /// <summary>
        /// Each call returns a new zero-filled array of PacketSize bytes.
        /// </summary>
        private byte[] CreateBuffer()
        {
            byte[] array = new byte[PacketSize];
            return array;
        }
        /// <summary>
        /// Reads six bytes starting at offset as an unsigned integer, with the top two bytes forced
        /// to zero. BitConverter uses machine byte order, so on a little-endian machine bytes 01 00
        /// 00 00 00 00 give 1. data must hold offset + 6 bytes.
        /// </summary>
        private ulong ReadUInt48(byte[] data, int offset)
        {
            byte[] array = new byte[8];
            for (int i = 0; i < 6; i++)
            {
                array[i] = data[offset + i];
            }
            array[6] = 0;
            array[7] = 0;
            ulong result = BitConverter.ToUInt64(array, 0);
            return result;
        }
    }
}
