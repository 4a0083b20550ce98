/*
 * Runs tax-card device commands for reclaiming and returning invoice volumes, checking card
 * capabilities, maintaining passwords and sending generic commands. Each command is built with
 * BuildCommandPacket, sent with ExecuteCardCommand into a reply buffer (usually the shared
 * responseBuffer), and judged by RetCode or LastErrorCode. InvReclaim and InvReturn re-read
 * InvStock through GetInvStock, show a wait message and clear it in their finally blocks.
 * IsAisionKey sets aisionKeyVerified, which IsRemoteResetTaxCard reads, so calling it first
 * changes that later answer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AppLogger;
using AppResources;

namespace Alritec.FTaxBase
{
    public partial class TaxCard
    {
        /// <summary>
        /// Copies the stock before sending command 10 and reads the stock again after success. It
        /// returns only volumes whose InvType, TypeCode and HeadCode triple was not in that copy:
        /// with 2 volumes before and 3 after, the one new volume is returned. Exceptions are logged
        /// and rethrown.
        /// </summary>
        public List<InvVolumeApp> InvReclaim(string invKind)
        {
            List<InvVolumeApp> result;
            try
            {
                MessageShow.MsgWait(Strings.tPlKJsqhDr(12752));
                List<InvVolumeApp> list = new List<InvVolumeApp>();
                List<InvVolumeApp> list2 = new List<InvVolumeApp>();
                GetInvStock();
                int count = this.InvStock.Count;
                if (this.InvStock != null)
                {
                    foreach (InvVolumeApp item in this.InvStock)
                    {
                        list.Add(item);
                    }
                }
                string s = string.Empty;
                // The kind is mapped to a string that is later written into the packet. An
                // unmatched kind leaves s empty, so no bytes are copied.
                if (invKind == Strings.tPlKJsqhDr(5036))
                {
                    s = Strings.tPlKJsqhDr(8590);
                }
                else if (invKind == Strings.tPlKJsqhDr(4878))
                {
                    s = Strings.tPlKJsqhDr(12472);
                }
                else if (invKind == Strings.tPlKJsqhDr(12482))
                {
                    s = Strings.tPlKJsqhDr(12488);
                }
                new List<InvVolumeApp>();
                List<string> lstPara = new List<string>();
                byte[] array = this.BuildCommandPacket(10, 0, lstPara);
                byte[] bytes = Encoding.GetEncoding(Strings.tPlKJsqhDr(1336)).GetBytes(s);
                // The encoded kind goes at offset 1000 of the packet, and CopyTo throws if the
                // packet is shorter than 1000 plus the encoded length.
                bytes.CopyTo(array, 1000);
                this.LastErrorCode = this.ExecuteCardCommand(array, this.responseBuffer);
                if (this.RetCode == 0)
                {
                    this.stateInfo.IsInvEmpty = this.responseBuffer[0];
                    this.GetInvStock();
                    int count2 = this.InvStock.Count;
                    // The new-volume search runs only when the count grew. Otherwise an empty list
                    // is returned even though the command succeeded.
                    if (count < count2)
                    {
                        foreach (InvVolumeApp current in this.InvStock)
                        {
                            bool flag = false;
                            foreach (InvVolumeApp current2 in list)
                            {
                                // A stock volume counts as already present only if all three
                                // fields match one volume in the copy.
                                if (current.InvType == current2.InvType && current.TypeCode == current2.TypeCode && current.HeadCode == current2.HeadCode)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            if (!flag)
                            {
                                list2.Add(current);
                            }
                        }
                    }
                    // Card state is refreshed only after a successful reclaim.
                    this.ReadTaxState();
                }
                result = list2;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw;
            }
            finally
            {
                MessageShow.MsgWait();
            }
            return result;
        }

        /// <summary>
        /// Unlike InvReclaim, this method logs any exception and returns false instead of
        /// rethrowing. The index must lie from 0 to InvStock.Count - 1 of the freshly read stock.
        /// </summary>
        public bool InvReturn(int index, string invKind)
        {
            bool result;
            try
            {
                MessageShow.MsgWait(Strings.tPlKJsqhDr(12782));
                this.GetInvStock();
                if (index > this.InvStock.Count - 1 || index < 0)
                {
                    // This exception is caught below, so the caller sees false rather than an
                    // exception.
                    throw new ArgumentException(Strings.tPlKJsqhDr(12824));
                }
                InvVolumeApp invVolumeApp = this.InvStock[index];
                List<string> list = new List<string>();
                // Outside the dsInvReturn state the return command carries the kind and index.
                if (this.GetDriverState() != DrvState.dsInvReturn)
                {
                    string s = string.Empty;
                    if (invKind == Strings.tPlKJsqhDr(5036))
                    {
                        s = Strings.tPlKJsqhDr(8590);
                    }
                    else if (invKind == Strings.tPlKJsqhDr(4878))
                    {
                        s = Strings.tPlKJsqhDr(12472);
                    }
                    else if (invKind == Strings.tPlKJsqhDr(12482))
                    {
                        s = Strings.tPlKJsqhDr(12488);
                    }
                    // Command 13 carries the kind and the index as decimal text, plus the same
                    // kind string at offset 1000 that InvReclaim uses.
                    list.Add(invKind);
                    list.Add(index.ToString());
                    byte[] array = this.BuildCommandPacket(13, 0, list);
                    byte[] bytes = Encoding.GetEncoding(Strings.tPlKJsqhDr(1336)).GetBytes(s);
                    bytes.CopyTo(array, 1000);
                    this.LastErrorCode = this.ExecuteCardCommand(array, this.responseBuffer);
                    // Code 131 is rewritten to 9506 before the success test, so callers never see
                    // 131 from this command.
                    if (this.RetCode == 131)
                    {
                        this.RetCode = 9506;
                    }
                    if (this.RetCode == 0)
                    {
                        this.stateInfo.IsInvEmpty = this.responseBuffer[0];
                    }
                }
                // In the dsInvReturn state the return command is sent with the rebuilt parameter
                // list, so the result below is this return's code.
                if (this.GetDriverState() == DrvState.dsInvReturn)
                {
                    list.Clear();
                    list.Add(Strings.tPlKJsqhDr(12308));
                    this.LastErrorCode = this.ExecuteCardCommand(this.BuildCommandPacket(13, 0, list), this.responseBuffer);
                }
                // The result reflects whichever command was sent last in this call.
                if (this.RetCode == 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                result = false;
            }
            finally
            {
                MessageShow.MsgWait();
            }
            return result;
        }

        /// <summary>
        /// Sends command 29 with four fixed parameters into its own 65535-byte buffer, which leaves
        /// responseBuffer untouched. It returns true only when the call returns 0 and reply byte 4
        /// equals 2. Once set, aisionKeyVerified is never cleared here.
        /// </summary>
        public bool IsAisionKey()
        {
            bool result;
            List<string> list = new List<string>();
            result = false;
            list.Clear();
            list.Add(Strings.tPlKJsqhDr(8020));
            list.Add(Strings.tPlKJsqhDr(5030));
            list.Add(Strings.tPlKJsqhDr(5036));
            list.Add(Strings.tPlKJsqhDr(5030));
            byte[] packet = this.BuildCommandPacket(29, 0, list);
            // Reply byte 4 is read without a length check, which the fixed buffer size allows.
            byte[] array = new byte[65535];
            if (this.ExecuteCardCommand(packet, array) == 0 && array[4] == 2)
            {
                result = true;
                this.aisionKeyVerified = true;
            }
            return result;
        }

        public bool IsInvExtend()
        {
            return this.CheckCardState(3);
        }

        public bool IsOffLineInv()
        {
            byte[] array = this.BuildCommandPacket(21, 0, new List<string>
            {
                Strings.tPlKJsqhDr(8032),
                Strings.tPlKJsqhDr(5030)
            });
            this.LastErrorCode = this.ExecuteCardCommand(array, this.responseBuffer);
            if (this.LastErrorCode != 0)
            {
                return false;
            }
            // Reply bytes 2 to 5 are checked; any byte other than 255 means offline invoicing is
            // available. They are read only after the command succeeds.
            for (int i = 0; i < 4; i++)
            {
                if (this.responseBuffer[i + 2] != 255)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsQZD()
        {
            return this.CheckCardState(1);
        }

        public bool IsRemoteResetTaxCard()
        {
            // Because of short-circuiting, CheckCardState is not called once aisionKeyVerified is
            // true, and the method then returns false.
            return !this.aisionKeyVerified && this.CheckCardState(4);
        }

        public bool IsRemoteResetTaxCode()
        {
            return this.CheckCardState(5);
        }

        /// <summary>
        /// checkValue is cast to ushort, so values outside 0 to 65535 wrap; for example, 65536
        /// becomes 0. The result is true only when CheckAlritecKey returns 0 and sets b to 1.
        /// </summary>
        public bool IsSetTimeToAKey(string keyId, int checkValue)
        {
            bool result = false;
            byte b = 0;
            if (CheckAlritecKey(keyId, (ushort)checkValue, ref b) == 0 && b == 1)
            {
                result = true;
            }
            return result;
        }

        public List<string> MaintPassWord(string password, string newPassword, bool reset)
        {
            List<string> result;
            try
            {
                // A new PasswordMaintainer is created on every call. Its errors are logged and
                // rethrown.
                PasswordMaintainer passwordMaintainer = new PasswordMaintainer();
                result = passwordMaintainer.Maintain(password, newPassword, reset);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw;
            }
            return result;
        }

        private int GetLastResult()
        {
            return this.LastErrorCode;
        }

        /// <summary>
        /// Besides storing the code, this marks the buffer length as unknown by setting it to -1.
        /// </summary>
        private void SetLastResult(int result)
        {
            this.LastErrorCode = result;
            this.BufferLength = -1;
        }

        /// <summary>
        /// Clears InventoryOptions, then sends one text parameter preceded by its length. "ABC"
        /// becomes ["3", "ABC"], and a blank or whitespace parameter is replaced by a fixed string
        /// first. A null parameter throws at Trim.
        /// </summary>
        private int ExecuteCommand(int commandCode, string parameter)
        {
            byte[] pbInBuffer;
            this.InventoryOptions = null;
            List<string> list = new List<string>();
            if (parameter.Trim().Length == 0)
            {
                list.Add(Strings.tPlKJsqhDr(12844));
            }
            else
            {
                list.Add(parameter);
            }
            // The length is that of the untrimmed parameter, so " AB" gives "3".
            list.Insert(0, list[0].Length.ToString());
            pbInBuffer = this.BuildCommandPacket(commandCode, 0, list);
            this.LastErrorCode = this.ExecuteCardCommand(pbInBuffer, this.responseBuffer);
            // The reply is parsed into card info only for command code 1 when it succeeds.
            if (this.RetCode == 0 && commandCode == 1)
            {
                Logger.Info(Strings.tPlKJsqhDr(12864));
                this.ParseCardInfo(this.responseBuffer);
            }
            // The method returns RetCode, while the call's own result is kept in LastErrorCode.
            return this.RetCode;
        }
    }
}
