/*
 * Handles upkeep of the tax card and signing of data. Most card operations put a command id, a
 * port and string arguments into a packet with BuildCommandPacket, send it through
 * ExecuteCardCommand or ExecuteSecureCommand, and leave the outcome in LastErrorCode, where
 * callers read it. Oil inventory is read from the card, reduced in memory, written back and
 * followed by AddStockItems; if that step fails, a reset inventory is written. Setting the clock
 * depends on ReStartTaxCard afterwards to reload card info and raise cardRestarted. Signing picks
 * a local or server-side ISignAPI from SignServerType.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Alritec.FTaxBase
{
    public partial class TaxCard
    {
        /// <summary>
        /// Repositions the card driver for a given month. Nothing happens unless the card is both
        /// busy and ready.
        /// </summary>
        public void RepairOpen(int month)
        {
            AppLogger.Logger.Info($"开始修复文件{month}");
            if (isBusy && isCardReady)
            {

                // Positive month is a month of SysYear; zero or negative counts back from December
                // of the previous year, so 0 gives December and -2 gives October. A value above 12
                // or below -11 makes the DateTime constructor throw.
                var taxClock = month > 0 ? new DateTime(SysYear, month, 1) : new DateTime(SysYear - 1, 12 + month, 1);


                // maxDate and recordLenth are needed only as ref arguments; after the search, only
                // the returned offset is used.
                ulong maxDate = 0;
                int recordLenth = 0;
                long ret = cardDriver.SearchInvoiceNumber(taxClock, invCountBase, ref maxDate, ref recordLenth);
                // The search result becomes the driver's extraOffset, so later driver reads start
                // from this position.
                cardDriver.extraOffset = ret;
            }
        }

        /// <summary>
        /// Command 30 takes no arguments. InventoryOptions is cleared before the command is sent.
        /// It stays cleared even if the command fails.
        /// </summary>
        public int ReStartTaxCard()
        {
            InventoryOptions = null;
            List<string> list = new List<string>();
            byte[] sendBuffer = BuildCommandPacket(30, 0, list);
            byte[] recvBuffer = new byte[PacketSize];
            int num = ExecuteCardCommand(sendBuffer, recvBuffer);
            if (num == 0)
            {
                AppLogger.Logger.Success("刷新税盘成功");
                // The reply is parsed only on success; after a failure the previously parsed card
                // info is left as it was.
                ParseCardInfo(recvBuffer);
                if (cardRestarted != null)
                {
                    AppLogger.Logger.Info("执行税控刷新事件");
                    // Subscribers receive a null sender, so they cannot tell which TaxCard raised
                    // the event.
                    cardRestarted(null, new EventArgs());
                }
                else
                {
                    AppLogger.Logger.Info("没有找到税控刷新事件");
                }
            }
            return num;
        }

        /// <summary>
        /// Delegates to the parameterless restart. int_8 is ignored, and byte_3 is always null.
        /// </summary>
        public int ReStartTaxCard(int int_8, out byte[] byte_3)
        {
            byte_3 = null;
            int result = ReStartTaxCard();
            return result;
        }

        /// <summary>
        /// Identical to ReStartTaxCard apart from sending command 36 instead of 30, with the same
        /// parsing and event afterwards.
        /// </summary>
        public int ReStartTaxCardForSHBG()
        {
            InventoryOptions = null;
            List<string> list = new List<string>();
            byte[] sendBuffer = BuildCommandPacket(36, 0, list);
            byte[] recvBuffer = new byte[PacketSize];
            int num = ExecuteCardCommand(sendBuffer, recvBuffer);
            if (num == 0)
            {
                AppLogger.Logger.Success("刷新税盘成功");
                ParseCardInfo(recvBuffer);
                if (cardRestarted != null)
                {
                    AppLogger.Logger.Info("执行税控刷新事件");
                    cardRestarted(null, new EventArgs());
                }
                else
                {
                    AppLogger.Logger.Info("没有找到税控刷新事件");
                }
            }
            return num;
        }

        /// <summary>
        /// Sends command 31 with "00" and int_8 in decimal as arguments. The status is stored in
        /// LastErrorCode and the reply in the shared responseBuffer.
        /// </summary>
        public void RestoreFileForHighDev(int int_8)
        {
            int nCommandId = 31;
            int port = 0;
            List<string> list = new List<string>();
            list.Add("00");
            list.Add(int_8.ToString());
            byte[] sendBuffer = BuildCommandPacket(nCommandId, port, list);
            LastErrorCode = ExecuteCardCommand(sendBuffer, responseBuffer);
        }

        /// <summary>
        /// Deducts the requested quantities from the card's oil stock and calls AddStockItems with
        /// the same items. LastErrorCode reports the result: 12001 when SLLSH is set, 12014 when
        /// stock is too low.
        /// </summary>
        public void ReturnOilInventoryToBSP(List<OilInventoryItem> items)
        {
            LastErrorCode = 0;
            // SearchOilInventory sets LastErrorCode itself, so a failed read ends the method with
            // that code.
            OilInventory oilInventory = SearchOilInventory();
            bool flag = LastErrorCode != 0;
            if (!flag)
            {
                flag = !string.IsNullOrWhiteSpace(oilInventory.SLLSH);
                if (flag)
                {
                    LastErrorCode = 12001;
                }
                else
                {
                    // Items are matched by GetKey. A requested item with no matching stock entry
                    // is skipped without any error.
                    foreach (OilInventoryItem current in items)
                    {
                        for (int i = 0; i < oilInventory.OilStock.Count; i++)
                        {
                            OilInventoryItem oilInventoryItem = oilInventory.OilStock[i];
                            flag = (current.GetKey() == oilInventoryItem.GetKey());
                            if (flag)
                            {
                                // The check and the deduction below both use the absolute request
                                // value. One short item stops the whole
                                // call before anything is written back.
                                flag = (oilInventoryItem.Value < Math.Abs(current.Value));
                                if (flag)
                                {
                                    AppLogger.Logger.Info("扣减库存->库存不足");
                                    LastErrorCode = 12014;
                                    return;
                                }
                                decimal value = oilInventoryItem.Value;
                                decimal d = Math.Abs(current.Value);
                                // Example: a stock of 10.5 and a request of -3.25 give 10.5 - 3.25
                                // = 7.25, rounded to five decimals with midpoint values rounded
                                // away from zero.
                                oilInventoryItem.Value = Math.Round(value - d, 5, MidpointRounding.AwayFromZero);
                                AppLogger.Logger.Debug(string.Format("扣减库存->名称[{0}]库存[{1}]扣减[{2}]剩余[{3}]", new object[]
								{
									oilInventoryItem.Code,
									value.ToString(),
									d.ToString(),
									oilInventoryItem.Value.ToString()
								}));
                                break;
                            }
                        }
                    }
                    WriteInventorySafe(oilInventory.ToBytes(), oilInventory.ToBytes().Length);
                    // AddStockItems runs only when the write succeeded, because of
                    // short-circuiting. The rollback below runs only when it returns false.
                    flag = LastErrorCode != 0 || AddStockItems(items);
                    if (!flag)
                    {
                        // The AddStockItems error code is saved first, because writing the reset
                        // inventory overwrites LastErrorCode; the saved code is restored
                        // afterwards so the caller sees the original failure.
                        int num = LastErrorCode;
                        AppLogger.Logger.Info("回写税盘失败, 错误码=" + LastErrorCode);
                        // The in-memory inventory is reset and then written, so the card receives
                        // the reset contents, not the values read at the start.
                        oilInventory.Reset();
                        WriteInventorySafe(oilInventory.ToBytes(), oilInventory.ToBytes().Length);
                        flag = (LastErrorCode != 0);
                        if (flag)
                        {
                            AppLogger.Logger.Info("回滚原始库存失败");
                        }
                        LastErrorCode = num;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when ReadInventory reports an error or gives no bytes. Otherwise the raw
        /// bytes are parsed into an OilInventory.
        /// </summary>
        public OilInventory SearchOilFromBSP()
        {
            OilInventory result = null;
            byte[] array = ReadInventory();
            bool flag = LastErrorCode != 0 || array == null;
            if (!flag)
            {
                result = new OilInventory(array);
            }
            return result;
        }

        /// <summary>
        /// Reads inventory through the secure channel: command 21 with arguments "00" and "0A", the
        /// same command id that SetOffLineState sends with other arguments.
        /// </summary>
        public OilInventory SearchOilFromBSP2()
        {
            OilInventory result = null;
            List<string> list = new List<string>();
            byte[] recvBuffer = new byte[PacketSize];
            list.Add("00");
            list.Add("0A");
            byte[] array = BuildCommandPacket(21, 0, list);
            // The first two bytes of the receive buffer are preset before the call; the reply is
            // then read from offset 2.
            recvBuffer[0] = 67;
            recvBuffer[1] = 88;
            LastErrorCode = ExecuteSecureCommand(array, recvBuffer);
            bool flag;
            // No inventory is returned when bytes 2 and 3 are both 255 or when the command fails.
            if (LastErrorCode == 0 && recvBuffer[2] == 255)
            {
                flag = (recvBuffer[3] == 255);
            }
            else
            {
                flag = LastErrorCode != 0;
            }
            if (!flag)
            {
                // Bytes 2-3 hold the payload length, read with BitConverter in host byte order. On
                // a little-endian host, 0x10 0x00 means 16 bytes, copied from offset 4. A length
                // of zero gives null.
                ushort num = BitConverter.ToUInt16(recvBuffer, 2);
                bool flag2 = num > 0;
                if (flag2)
                {
                    byte[] array2 = new byte[num];
                    Array.Copy(recvBuffer, 4, array2, 0, num);
                    result = new OilInventory(array2);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads 1024 bytes through ReadCardData and stores the parsed result in
        /// cachedOilInventory, which is cleared first so a failed read returns null.
        /// </summary>
        public OilInventory SearchOilInventory()
        {
            LastErrorCode = 0;
            cachedOilInventory = null;
            AppLogger.Logger.Info("开始查询库存");
            int num = 1024;
            byte[] inBuffer = new byte[num];
            // The buffer is filled with 0xFF before the read, so any bytes the card does not write
            // stay 0xFF, and the whole 1024-byte buffer is parsed whatever length comes back.
            for (int i = 0; i < num; i++)
            {
                inBuffer[i] = byte.MaxValue;
            }
            LastErrorCode = ReadCardData(inBuffer, ref num);
            bool flag = LastErrorCode == 0;
            if (flag)
            {
                cachedOilInventory = new OilInventory(inBuffer);
            }
            return cachedOilInventory;
        }

        /// <summary>
        /// Shows a wait message, sends command 18 with the clock split into fields, then restarts
        /// the card. Returns false on any failure or exception, and in every case the wait message
        /// is closed in finally.
        /// </summary>
        public bool SetCardClock(DateTime clock)
        {
            bool result;
            try
            {
                MessageShow.MsgWait("正在设置税控卡时间，请稍侯...");
                List<string> list = new List<string>();
                // DayOfWeek counts Sunday as 0, so adding 1 sends Sunday as 1 and Saturday as 7.
                string text = ((int)(clock.DayOfWeek + 1)).ToString();
                // Only the last two digits of the year are sent, so a year ending in 07 goes out
                // as "7".
                list.Add((clock.Year % 100).ToString());
                list.Add(clock.Month.ToString());
                list.Add(clock.Day.ToString());
                list.Add(text);
                list.Add(clock.Hour.ToString());
                list.Add(clock.Minute.ToString());
                list.Add(clock.Second.ToString());
                byte[] sendBuffer = BuildCommandPacket(18, 0, list);
                LastErrorCode = ExecuteCardCommand(sendBuffer, responseBuffer);
                MessageShow.MsgWait();
                bool flag = RetCode == 0;
                if (flag)
                {
                    // A restart follows a successful clock set. If the restart fails, its code is
                    // replaced by 706.
                    LastErrorCode = ReStartTaxCard();
                    bool flag2 = LastErrorCode != 0;
                    if (flag2)
                    {
                        LastErrorCode = 706;
                        result = false;
                        return result;
                    }
                    result = true;
                    return result;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex.ToString());
                result = false;
            }
            finally
            {
                MessageShow.MsgWait();
            }
            return result;
        }

        /// <summary>
        /// Sends command 17 on port 1 with each password preceded by its length. Any non-zero
        /// RetCode is reported as oldPwError, whatever the cause. Exceptions are logged and
        /// rethrown.
        /// </summary>
        public SetPWResult SetCardPassword(string oldPassword, string newPassword)
        {
            SetPWResult result;
            try
            {
                List<string> list = new List<string>();
                list.Add(oldPassword.Length.ToString());
                list.Add(oldPassword);
                list.Add(newPassword.Length.ToString());
                list.Add(newPassword);
                byte[] sendBuffer = BuildCommandPacket(17, 1, list);
                LastErrorCode = ExecuteCardCommand(sendBuffer, responseBuffer);
                bool flag = RetCode == 0;
                if (flag)
                {
                    result = SetPWResult.success;
                    return result;
                }
                result = SetPWResult.oldPwError;
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex.ToString());
                throw;
            }
            return result;
        }

        /// <summary>
        /// An existing key has its value replaced; a new key is added.
        /// </summary>
        public void SetExtandParams(string key, string value)
        {
            bool flag = extendedParams != null && extendedParams.ContainsKey(key);
            if (flag)
            {
                extendedParams[key] = value;
            }
            else
            {
                extendedParams.Add(key, value);
            }
        }

        /// <summary>
        /// Sends command 28 with the numeric invoice type and the two strings. The returned text
        /// carries LastErrorCode, and the same code is also stored in the field.
        /// </summary>
        public string SetInvVols(InvoiceType invoiceType, string string_37, string string_38)
        {
            List<string> list = new List<string>();
            list.Add(((int)invoiceType).ToString());
            list.Add(string_37);
            list.Add(string_38);
            byte[] sendBuffer = BuildCommandPacket(28, 0, list);
            LastErrorCode = ExecuteCardCommand(sendBuffer, responseBuffer);
            return "设置发票份数[" + LastErrorCode + "]为";
        }

        /// <summary>
        /// Sends command 21 with arguments "07" and "00". The status goes into LastErrorCode and
        /// the reply into responseBuffer.
        /// </summary>
        public void SetOffLineState()
        {
            int nCommandId = 21;
            int port = 0;
            List<string> list = new List<string>();
            list.Add("07");
            list.Add("00");
            byte[] sendBuffer = BuildCommandPacket(nCommandId, port, list);
            LastErrorCode = ExecuteCardCommand(sendBuffer, responseBuffer);
        }

        /// <summary>
        /// Returns 37 without calling ChangeCertPwd when no signing handle is open. Otherwise the
        /// ChangeCertPwd result becomes both LastErrorCode and the return value.
        /// </summary>
        public int SignChangePassword(string oldPassword, string newPassword)
        {
            int result;
            if (this.SignHandle == IntPtr.Zero)
            {
                this.LastErrorCode = 37;
                result = this.LastErrorCode;
                return result;
            }
            int num = TaxCard.ChangeCertPwd(oldPassword, newPassword);
            bool flag = num == 0;
            if (flag)
            {
                // After a successful change, newPassword is stored in CurrentTaxNumber, which
                // SignData later passes to the signing API.
                this.CurrentTaxNumber = newPassword;
            }
            this.LastErrorCode = num;
            result = this.LastErrorCode;
            return result;
        }

        /// <summary>
        /// Signs data through ISignAPI with flag 0 and returns LastErrorCode wrapped in a
        /// Response/RetCode string; the signature comes back through signedData, which stays empty
        /// on failure.
        /// </summary>
        public string SignData(string data, out string signedData)
        {
            AppLogger.Logger.Info("请求签名原文：" + this.SignServerType);
            signedData = "";
            bool flag = this.SignHandle == IntPtr.Zero;
            string result;
            if (flag)
            {
                this.LastErrorCode = 37;
                result = "<Response><RetCode>" + this.LastErrorCode + "</RetCode></Response>" + 4;
            }
            else
            {
                // The certificate validity window is checked only for the TEST server type on an
                // unblocked card. TaxClock earlier than CertStartDate gives 100, and later than
                // CertEndDate gives 101.
                bool flag2 = this.SignServerType.ToUpper() == "TEST" && !this.IsBlocked;
                if (flag2)
                {
                    flag2 = (DateTime.Compare(this.TaxClock, this.CertStartDate) < 0);
                    if (flag2)
                    {
                        this.LastErrorCode = 100;
                        result = "<Response><RetCode>" + this.LastErrorCode + "</RetCode></Response>" + 4;
                        return result;
                    }
                    flag2 = (DateTime.Compare(this.TaxClock, this.CertEndDate) > 0);
                    if (flag2)
                    {
                        this.LastErrorCode = 101;
                        result = "<Response><RetCode>" + this.LastErrorCode + "</RetCode></Response>" + 4;
                        return result;
                    }
                }
                // The comparison is case-insensitive: "test" also selects the local SignAPI, and
                // every other value, including an empty one, uses SignSvrAPI.
                bool flag3 = this.SignServerType.ToUpper() != "TEST";
                ISignAPI signAPI;
                if (flag3)
                {
                    AppLogger.Logger.Info("没有指定环境地址，采用普票环境进行签名");
                    signAPI = new SignSvrAPI();
                }
                else
                {
                    AppLogger.Logger.Info("调用本地签名库");
                    signAPI = new SignAPI();
                }
                this.LastErrorCode = signAPI.SignData(this.SignHandle, data, this.CurrentTaxNumber, out signedData, 0u);
                result = "<Response><RetCode>" + this.LastErrorCode + "</RetCode></Response>" + 4;
            }
            return result;
        }

        /// <summary>
        /// Same checks and API choice as SignData, except that the caller's uint_0 is passed to
        /// ISignAPI.SignData in place of the fixed 0.
        /// </summary>
        public string SignData2(string data, out string signedData, uint uint_0 = 0u)
        {
            AppLogger.Logger.Info("请求签名原文：" + this.SignServerType);
            signedData = "";
            bool flag = this.SignHandle == IntPtr.Zero;
            string result;
            if (flag)
            {
                this.LastErrorCode = 37;
                result = "<Response><RetCode>" + this.LastErrorCode + "</RetCode></Response>" + 4;
            }
            else
            {
                bool flag2 = this.SignServerType.ToUpper() == "TEST" && !this.IsBlocked;
                if (flag2)
                {
                    flag2 = (DateTime.Compare(this.TaxClock, this.CertStartDate) < 0);
                    if (flag2)
                    {
                        this.LastErrorCode = 100;
                        result = "<Response><RetCode>" + this.LastErrorCode + "</RetCode></Response>" + 4;
                        return result;
                    }
                    flag2 = (DateTime.Compare(this.TaxClock, this.CertEndDate) > 0);
                    if (flag2)
                    {
                        this.LastErrorCode = 101;
                        result = "<Response><RetCode>" + this.LastErrorCode + "</RetCode></Response>" + 4;
                        return result;
                    }
                }
                bool flag3 = this.SignServerType.ToUpper() != "TEST";
                ISignAPI signAPI;
                if (flag3)
                {
                    AppLogger.Logger.Info("没有指定环境地址，采用普票环境进行签名");
                    signAPI = new SignSvrAPI();
                }
                else
                {
                    AppLogger.Logger.Info("调用本地签名库");
                    signAPI = new SignAPI();
                }
                this.LastErrorCode = signAPI.SignData(this.SignHandle, data, this.CurrentTaxNumber, out signedData, uint_0);
                result = "<Response><RetCode>" + this.LastErrorCode + "</RetCode></Response>" + 4;
            }
            return result;
        }

        /// <summary>
        /// Writes the XOR of two byte arrays into byte_2. The loop length comes from byte_0, so
        /// byte_1 and byte_2 must be at least that long, or an index exception is thrown.
        /// </summary>
        private static void XorBytes(byte[] byte_0, byte[] byte_1, byte[] byte_2)
        {
            for (int i = 0; i < byte_0.Length; i++)
            {
                byte_2[i] = (byte)(byte_0[i] ^ byte_1[i]);
            }
        }

        /// <summary>
        /// Writes the bitwise AND into byte_2, with the same length rule as XorBytes.
        /// </summary>
        private static void AndBytes(byte[] byte_0, byte[] byte_1, byte[] byte_2)
        {
            for (int i = 0; i < byte_0.Length; i++)
            {
                byte_2[i] = (byte)(byte_0[i] & byte_1[i]);
            }
        }
    }
}
