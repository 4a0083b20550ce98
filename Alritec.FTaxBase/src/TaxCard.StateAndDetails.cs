/*
 * Drives a tax control card through numbered commands: BuildCommandPacket builds a packet,
 * ExecuteCommand or ExecuteCardCommand sends it, replies land in the shared responseBuffer, and
 * LastErrorCode and RetCode are checked after each call. Clearing expired invoices and resetting
 * the card password call each other through a loop of dialogs until the card accepts or the user
 * cancels. ReadTaxState decodes the status reply into the shared stateInfo and sets SlotIndex from
 * it. Invoice details are fetched with function 4 packets and parsed by ParseInvDetail, sometimes
 * with extra fields read through cardDriver. CloseCard clears the open flags and releases
 * cardSession on every path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AppLogger;

namespace Alritec.FTaxBase
{
	/// <summary>
	/// 税控卡处理类
	/// </summary>
	public partial class TaxCard
	{
		#region 方法

		/// <summary>
		/// 比较税率是否相等
		/// </summary>
		/// <param name="rateList">税率列表</param>
		/// <param name="rate">税率值</param>
		/// <returns></returns>
		private bool HasRate(List<TaxRateType> rateList, double rate)
		{
			bool flag = false;
			// A null or empty list gives false without looping.
			if (rateList != null && rateList.Count > 0)
			{
				foreach (var taxRateType in rateList)
				{
					// Uses exact double equality, so a computed rate such as 0.17000000001 does
					// not match a stored 0.17.
					if (taxRateType.Rate == rate)
					{
						flag = true;
						break;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// 清除逾期发票
		/// </summary>
		/// <returns>true/false</returns>
		private bool ClearExpiredInvoices()
		{
		    // The first try uses an empty password. The method returns false when the card reports
		    // success and true otherwise, with 11114 marking a cancelled or refused clear.
		    LastErrorCode = ExecuteCommand(1, ""); //ClearExpiredInv
			if (RetCode == 0)
			{
				return false;
			}
            // 请插入正确的税控IC卡
			if (RetCode == 509)
			{
				// Code 509 skips the password prompt and goes straight to the password reset,
				// which may call this method again.
				return RunCardUpdate();
			}
			// Prompts for a password on each pass. Cancelling the dialog leaves the loop and ends
			// with 11114.
			while (true)
			{
				var pwdForm = new InputDialog();
				if (pwdForm.ShowDialog() != DialogResult.OK)
				{
					break;
				}
				string pass = (pwdForm.GetInputText().Length == 0) ? "" : pwdForm.GetInputText();
				int code = ExecuteCommand(1, pass);
				// Codes 4 and 509 mean the password was refused too many times. The user can reset
				// the password, or decline and get 11114.
				if (code == 4 || code == 509)
				{
					if (MessageShow.ConfirmDlg("清除逾期发票或作废发票错误:已连续3次输入错误口令，请问清楚IC卡口令吗?\r\n\r\n注意:清楚口令时将清除逾期发票，逾期发票 和作废发票无法再次获得。",
					                           "清除逾期发票"))
					{
						return RunCardUpdate();
					}
					LastErrorCode = 11114;
					return true;
				}
				// Above 16, only 235 reaches the locked-card message and 522 offers a retry. Any
				// other code returns true.
				if (code > 16)
				{
					if (code != 235)
					{
						if (code != 522)
						{
							return true;
						}
						if (MessageShow.ConfirmDlg("清除逾期发票或作废发票错误，请更换税控IC卡或联系服务单位！", "清除逾期发票"))
						{
							pwdForm.SetInputText("");
							continue;
						}
						LastErrorCode = 11114;
						return true;
					}
				}
				else
				{
					// At 16 or below, 0 is success (false) and 16 falls through to the locked-card
					// message. Any other code returns true.
					if (code == 0)
					{
						return false;
					}
					if (code != 16)
					{
						return true;
					}
				}
                // Reached only for codes 16 and 235. After the message, the input is cleared and
                // the loop prompts again.
                MessageShow.PromptDlg("税控IC卡已被锁死，请联系服务单位！", "清除逾期发票");
				pwdForm.SetInputText("");
			}
			LastErrorCode = 11114;
            return true;
		}

		/// <summary>
		/// 清除口令
		/// </summary>
		/// <returns>true/false</returns>
		private bool RunCardUpdate()
		{
			// One dialog is reused on each retry, so its input is cleared before the next prompt.
			var pwdForm = new InputDialog();
			pwdForm.SetPrompt("请输入新纳税人口令");
			while (pwdForm.ShowDialog() == DialogResult.OK)
			{
				// Command 2 sends the new password typed by the user.
				LastErrorCode = ExecuteCommand(2, pwdForm.GetInputText());
				if (RetCode == 0)
				{
					MessageShow.PromptDlg("口令被清除，请重新设置！", "清除口令");
					// On success, control goes back to ClearExpiredInvoices. The two methods can
					// keep calling each other as long as the user keeps choosing to continue.
					return ClearExpiredInvoices();
				}
				if (MessageShow.ConfirmDlg("清除逾期发票或作废发票错误，请更换税控IC卡或联系服务单位！", "清除逾期发票"))
				{
					pwdForm.SetInputText("");
				}
				else
				{
					break;
				}
			}
			LastErrorCode = 11114;
			return true;
		}

		/// <summary>
		/// 取加密机序列号
		/// </summary>
		/// <param name="prb">加密机序列号所在数组</param>
		/// <returns>加密机序列号</returns>
		private string SortAndFormatDigits(byte[] prb)
		{
			// prb[0] holds the length. Bytes 1 to prb[0]-1 are data and prb[prb[0]] is their
			// checksum.
			int prbCount = prb[0];
			var xorData = new byte[30];

			byte cbyte = 0;
			for (int i = 1; i < prbCount; i++)
			{
				xorData[i - 1] = prb[i];
				// The byte sum wraps modulo 256. It must equal the checksum byte, or prbCount
				// becomes 0 and the result is an empty string.
				cbyte += prb[i];
			}
            
		    // Example: prb = {4, 25, 47, 13, 85}. The data 25+47+13 = 85 matches prb[4], so 3
		    // values stay. They sort to 47, 25, 13 and produce "421".
		    prbCount = (cbyte != prb[prbCount]) ? 0 : prbCount - 1;
			
            // 选择排序
			for (int j = 0; j < prbCount; j++)
			{
				byte max_v = xorData[j];
			    int index = j;

			    int k = j + 1;
				while (k < prbCount)
				{
					if (xorData[k] > max_v)
					{
						max_v = xorData[k];
						index = k;
					}
				    k++;
				}

				if (index != j)
				{
					byte max = xorData[j];
					xorData[j] = xorData[index]; 
				    xorData[index] = max;
				}
			}
			
			string serialNumber = "";
			for (int l = 0; l < prbCount; l++)
			{
				// Each byte contributes its value divided by 10, so a byte of 100 or more adds two
				// digits.
				serialNumber += (xorData[l] / 10) + "";
			}
			
			return serialNumber;
		}

		/// <summary>
		/// 关闭税控卡
		/// </summary>
		/// <returns>是否关闭成功</returns>
        private bool CloseCard()
		{
			try
            {
				// The close command (3) is sent only when an open is pending and the driver is not
				// already closed. The flags below are reset either way.
				if (OpenPending)
				{
				    if (GetDriverState() != DrvState.dsClose)
					{
						byte[] prbs = BuildCommandPacket(3, 0, null);
						ExecuteCardCommand(prbs, responseBuffer);
					}
					GetDeviceStatus();
				}
				OpenPending = false;
				IsOpened = false;
				cardNumber = "";
				return true;
			}
			catch (Exception ex)
            {
				TraceLog.Error(ex.ToString());
				return false;
			}
			finally
			{
				// Runs on both the success and the exception path, so the session is released even
				// when closing fails.
				if (cardSession != null)
				{
					cardSession.Release();
				}
			}
		}

        /// <summary>
        /// 非金税盘获取是否显示发票认证服务
        /// </summary>
        /// <returns>是否</returns>
		public bool CheckDeviceReady()
		{
		    // Returns true whenever isBusy is false. Only in busy mode is the driver's card state
		    // consulted.
		    return !isBusy || cardDriver.CheckCardState();
		}

		/// <summary>
		/// 查询税控卡状态信息
		/// </summary>
		/// <returns>税控卡状态信息</returns>
        private TaxStateInfo ReadTaxState()
		{
			// 208 bytes holds 8 invoice-type records of 26 bytes each.
			byte[] buf = new byte [208];
		    byte[] rb;
			// If the driver is not open, no command is sent and the stateInfo from earlier calls
			// is logged and returned unchanged.
			if (GetDriverState() == DrvState.dsOpen)
			{
				rb = BuildCommandPacket(16, 0, null);
                TraceLog.Debug("开始分包解析");
				LastErrorCode = ExecuteCardCommand(rb, responseBuffer);
                TraceLog.Debug("完成解析");
				if (RetCode == 0)
				{
					stateInfo.IsInvEmpty = responseBuffer[0];
					stateInfo.IsRepReached = responseBuffer[1];
					stateInfo.IsLockReached = responseBuffer[2];
					stateInfo.IsMainMachine = responseBuffer[3];
					stateInfo.MachineNumber = responseBuffer[4];
					stateInfo.IsWithChild = responseBuffer[5];
					stateInfo.MajorVersion = responseBuffer[6];
					stateInfo.MinorVersion = responseBuffer[7];
                    TraceLog.Debug(string.Format("c.解析税控盘.1.\t {0},{1},{2}",
					                                   stateInfo.IsRepReached, stateInfo.IsMainMachine, stateInfo.MachineNumber));
					stateInfo.LockedDays = responseBuffer[8];
					stateInfo.ICCardNo = responseBuffer[9];
                    TraceLog.Debug("c.解析税控盘.2. 税控IC卡编号\t" + stateInfo.ICCardNo);
				    TraceLog.Debug("c.解析税控盘.3. 机器编号\t" + Machine);
					stateInfo.ICBuyInv = responseBuffer[10];
					stateInfo.ICRepInfo = responseBuffer[11];
					stateInfo.ICRetInv = responseBuffer[12];
					stateInfo.ICAuthInfo = responseBuffer[13];
					stateInfo.ICRepDone = responseBuffer[14];
					stateInfo.ICInvSegm = responseBuffer[15];
					// A value of 254 at byte 33 marks a second block at bytes 17 to 32. It
					// overrides the first block's shared fields and fills the TB fields.
					if (responseBuffer[33] == 254)
					{
						stateInfo.TBRegFlag = 1;
						stateInfo.IsInvEmpty = responseBuffer[17];
						stateInfo.IsRepReached = responseBuffer[18];
						stateInfo.IsLockReached = responseBuffer[19];
						stateInfo.IsMainMachine = responseBuffer[20];
						stateInfo.MachineNumber = responseBuffer[21];
						stateInfo.IsWithChild = responseBuffer[22];
						stateInfo.MajorVersion = responseBuffer[23];
						stateInfo.MinorVersion = responseBuffer[24];
						stateInfo.LockedDays = responseBuffer[25];
						stateInfo.TBCardNo = responseBuffer[26];
						stateInfo.TBBuyInv = responseBuffer[27];
						stateInfo.TBRepInfo = responseBuffer[28];
						stateInfo.TBRetInv = responseBuffer[29];
						stateInfo.TBAuthInfo = responseBuffer[30];
						stateInfo.TBRepDone = responseBuffer[31];
						// Capacity is counted in units of 128; a byte of 3 gives 384.
						stateInfo.TBCapacity = (ushort)(responseBuffer[32] * 128);
						stateInfo.IsTBEnable = (responseBuffer[32] > 0) ? (ushort)1 : (ushort)0;
					}
				    // Copies reply bytes 39 to 246 into the record buffer.
				    for (int i = 0; i < 208; i++)
					{
						buf[i] = responseBuffer[i + 39];
					}
                    TraceLog.Debug("c.解析税控盘.6. 24个发票种类信息in buf: \t" + BitConverter.ToString(buf));

					int count = 0;
					// Cleared first, so repeated reads do not add duplicate records.
					stateInfo.InvTypeInfo.Clear();
					while (count < 8)
					{
						// Each record starts at count*26; the third record (count 2) starts at
						// byte 52.
						int num2 = count * 26;
		                InvTypeInfo ito = new InvTypeInfo {InvType = buf[num2]};
		                // Only types 11, 12, 41, 42 and 51 are decoded. Other records are skipped.
		                if (ito.InvType == 11 || ito.InvType == 12 ||
		                    (ito.InvType == 51 || ito.InvType == 41) ||
		                    ito.InvType == 42)
						{
		                    TraceLog.Debug("\t.c.解析.7. 发票种类循环" + ito.InvType);
							ito.IsRepTime = buf[num2 + 1];
							ito.IsLockTime = buf[num2 + 2];
							ito.ICRepInfo = buf[num2 + 3];
							ito.ICRepDone = buf[num2 + 4];
		                    TraceLog.Debug(string.Format("\t.c.解析.8. IsRepTime: {0},IsLockTime:{1}, InvType{2}",
						                     ito.IsRepTime, ito.IsLockTime , ito.InvType));
							ito.ICBuyInv = buf[num2 + 5];
							ito.ICRetInv = buf[num2 + 6];
							ito.Reserve = buf[num2 + 7];
							// Dates are built from the hex text of each byte. Bytes 01 02 03 04 05
							// 06 give "0102-03-040506", and the four-byte dates below give
							// "0102-03-04".
							ito.LastRepDate = BitConverter.ToString(buf, num2 + 8, 1) + 
		                                      BitConverter.ToString(buf, num2 + 8 + 1, 1) + "-" + 
		                                      BitConverter.ToString(buf, num2 + 8 + 2, 1) + "-" + 
		                                      BitConverter.ToString(buf, num2 + 8 + 3, 1) + "-" + 
		                                      BitConverter.ToString(buf, num2 + 8 + 4, 1) + "" + 
		                                      BitConverter.ToString(buf, num2 + 8 + 5, 1);
						    ito.NextRepDate = BitConverter.ToString(buf, num2 + 14, 1) + 
		                                      BitConverter.ToString(buf, num2 + 14 + 1, 1) + "-" + 
		                                      BitConverter.ToString(buf, num2 + 14 + 2, 1) + "-" + 
		                                      BitConverter.ToString(buf, num2 + 14 + 3, 1);
		                    ito.LockedDate = BitConverter.ToString(buf, num2 + 18, 1) + 
		                                     BitConverter.ToString(buf, num2 + 18 + 1, 1) + "-" + 
		                                     BitConverter.ToString(buf, num2 + 18 + 2, 1) + "-" +
		                                     BitConverter.ToString(buf, num2 + 18 + 3, 1);
							ito.JSPRepInfo = buf[num2 + 22];
							ito.JSPRepDone = buf[num2 + 23];
							ito.JSPBuyInv = buf[num2 + 24];
							ito.JSPRetInv = buf[num2 + 25];
							// When aisionKeyVerified is set, only types 41 and 51 from the allowed
							// set are kept.
							if (aisionKeyVerified)
							{
								if (ito.InvType == 2 || ito.InvType == 41 || ito.InvType == 51)
								{
									stateInfo.InvTypeInfo.Add(ito);
								}
							}
							else
							{
								stateInfo.InvTypeInfo.Add(ito);
							}
						}
						count++;
					}
					stateInfo.ICCapacity = responseBuffer[247];
		            // Byte 1000 is the high byte of the machine number. With byte 1000 = 1 and a
		            // low byte of 5, MachineNumber becomes 261.
		            ushort pan = Convert.ToUInt16(responseBuffer[1000] * 256);
		            TraceLog.Debug("c.解析税控盘.9. 中间获取\t" + BitConverter.ToString(responseBuffer, 1000, 1));
		            TraceLog.Debug("c.解析税控盘.9. 最后获取\t" + pan);
					stateInfo.MachineNumber = Convert.ToUInt16(stateInfo.MachineNumber + pan);
					// A non-main machine uses its machine number as SlotIndex; the main machine
					// uses 0.
					if (stateInfo.IsMainMachine == 0)
					{
						SlotIndex = stateInfo.MachineNumber;
					}
					else
					{
						SlotIndex = 0;
					}
				    TraceLog.Debug(string.Format("c.解析税控盘.10. {0}-{1}-{2}.", stateInfo.IsMainMachine, SlotIndex, stateInfo.MachineNumber));
				}
			}

			// Logs the transportation and vehicle sales records whether or not a fresh reply was
			// read.
			var us = stateInfo.GetInvTypeInfo(InvoiceType.transportation);
            TraceLog.Debug(string.Format("服务单位交通运输申报起期{0},服务单位交通运输申报止期{1},锁定日期{2}",
                                                        us.LastRepDate,
                                                        us.NextRepDate, us.LockedDate));

            var us2 = stateInfo.GetInvTypeInfo(InvoiceType.vehiclesales);
            TraceLog.Debug(string.Format("服务单位机动车发票申报起期{0},服务单位机动车发票申报止期{1},锁定日期{2}",
                                                        us2.LastRepDate,
                                                        us2.NextRepDate, us2.LockedDate));
			return stateInfo;
		}

		/// <summary>
		/// 计算发票偏移值
		/// </summary>
		/// <param name="flag">是否是3位小数</param>
		/// <param name="yesj">是否是非合计金额</param>
		/// <param name="rate">税率</param>
		/// <returns>MOD值</returns>
		private int ComputeInvoiceOffset(bool flag, bool yesj, double rate)
		{
			// Example: three decimals with isDirty false, a non-total amount, an added-tax card
			// and rate 0.06 give 80+32+16+2 = 130.
			int offset = 80;
			if (flag)
			{
				// isDirty switches the three-decimal adjustment from +32 to -64.
				offset += (isDirty ? -64 : 32);
			}
			if (yesj)
			{
				offset += 16;
			}
			switch (cardType)
			{
			case CTaxCardType.tctAddedTax:
			case CTaxCardType.tctAgentInv:
				if (Math.Abs(rate - 0.17) < 0.001)
				{
					break;
				}
				if (Math.Abs(rate - 0.13) < 0.001)
				{
					offset++;
				}
				else if (Math.Abs(rate - 0.06) >= 0.001 && isDirty)
				{
					if (Math.Abs(rate - 0.04) < 0.001)
					{
						offset += 3;
					}
					else
					{
						offset += 4;
					}
				}
				else
				{
					offset += 2;
				}
				break;
			case CTaxCardType.tctFuelTax:
                // Convert.ToInt32 rounds halves to even, so a rate of 3 gives 2.5 and adds 2. Card
                // types not listed add nothing for the rate.
                offset += Convert.ToInt32(rate - 0.5);
				break;
			case CTaxCardType.tctWasteOld:
			    offset += 4;
				break;
			}
			return offset;
		}

		/// <summary>
		/// 计算申报日期
		/// </summary>
		/// <returns>上一申报期跨年时的年份，否则为0</returns>
		private int GetPreviousPeriodYear()
		{
			int year = 0;
			int month = CardClock.Month;
			
			// On day 16 or later the month stays the current month, so the result is 0. On
			// day 15 or earlier, only January yields the previous year.
			if (CardClock.Day <= 15)
			{
				month = CardClock.Month - 1;
			}
		    if (month < 1)
			{
				year = CardClock.Year - 1;
			}
			return year;
		}
		#endregion

        #region 发票明细

        internal InvDetail GetInvoiceDetail(long i64InvNo)
		{
			// For positive card types, the number is shifted by invCountBase before the lookup.
			if ((int)ECardType > 0)
			{
				i64InvNo += invCountBase;
			}
			return FetchInvoiceDetail(i64InvNo, true);
		}

        /// <summary>
        /// 读取金三票信息
        /// </summary>
        /// <param name="i64InvCode">发票代码</param>
		private InvDetail QueryInvoiceDetail(long i64InvCode)
		{
			// Same lookup as GetInvoiceDetail, but without the invCountBase shift.
			return FetchInvoiceDetail(i64InvCode, true);
		}

		private InvDetail SendInvoiceRequest(string typeCode, int invNo, double rate, bool isNotTotal, bool isThreeDecimal)
		{
			InvDetail result;
			try
			{
				// The offset is sent as text, as the third field after type code and invoice
				// number, in function 4, subfunction 0.
				string text = ComputeInvoiceOffset(isThreeDecimal, isNotTotal, rate).ToString();
				int funcId = 4;
				int subFuncId = 0;
				List<string> list = new List<string>();
				list.Add(typeCode);
				list.Add(invNo.ToString());
				list.Add(text);
				byte[] buff = BuildCommandPacket(funcId, subFuncId, list);
				LastErrorCode = ExecuteCardCommand(buff, responseBuffer);
				// The reply is parsed whatever LastErrorCode holds; the exception is logged and
				// rethrown.
				InvDetail invDetail = ParseInvDetail(true);
				result = invDetail;
			}
			catch (Exception ex)
			{
				TraceLog.Error(ex.ToString());
				throw;
			}
			return result;
		}

		internal InvDetail FetchInvoiceDetail(long i64InvNo, bool blFlush)
		{
			InvDetail result;
			try
			{
				List<string> list = new List<string>();
                list.Add(i64InvNo.ToString());
                TraceLog.Debug("a.获取invdetial对象");
				// Subfunction 2 looks up by invoice number alone.
				byte[] buff = BuildCommandPacket(4, 2, list);
                TraceLog.Debug("b.获取invdetial对象结束");
                TraceLog.Debug("c.获取invdetial对象");
				LastErrorCode = ExecuteCardCommand(buff, responseBuffer);
				TraceLog.Debug("d.解析其他信息");
				TraceLog.Debug("d.开始解析发票明细");
				InvDetail invDetail = ParseInvDetail(blFlush);
				TraceLog.Debug("e.获取invdetial对象结束");
				// Extra fields are read only when flushing in busy mode. isCardReady chooses
				// between lookup by number and lookup by date, and both fill KeyFlagNo and
				// InvQryNo by reference.
				if (blFlush && isBusy)
				{
					if (isCardReady)
					{
						invDetail.OldTypeCode = cardDriver.ReadInvoiceData(i64InvNo, invDetail.TypeCode, invDetail.InvNo.ToString("00000000"), ref invDetail.KeyFlagNo, ref invDetail.InvQryNo);
					}
					else
					{
                        invDetail.OldTypeCode = cardDriver.ReadInvoiceBlock(invDetail.Date, invDetail.TypeCode, invDetail.InvNo.ToString("00000000"), ref invDetail.KeyFlagNo, ref invDetail.InvQryNo);
					}
				}
                // Forces a full garbage collection on every fetch.
                System.GC.Collect();
				result = invDetail;
			}
			catch (Exception ex)
			{
				TraceLog.Error(ex.ToString());
				throw;
			}
			return result;
		}
	    #endregion
	}
}
