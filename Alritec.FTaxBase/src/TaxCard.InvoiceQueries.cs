/*
 * Reads status, counters and invoice records from a card device through one request/response
 * pattern. Each query builds a packet from a command code, a sub code and a list of string fields,
 * sometimes writes extra bytes at offset 1000 onward, and runs it through ExecuteCardCommand. The
 * status goes into LastErrorCode, and on success fixed offsets of the shared responseBuffer are
 * decoded. GetInvCount stores invCountBase, which GetInvDetail adds to its index when ECardType is
 * above zero, so the month count should be read first. GetCurrentInvCode also caches the current
 * code and invoice type and fills the per-type limit-text properties.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;

namespace Alritec.FTaxBase
{
	public partial class TaxCard
	{
		/// <summary>
		/// Sets the out time from GetCardClock() and returns two resource strings joined with
		/// LastErrorCode and BufferLength; SubID is not read.
		/// </summary>
		public string GetCardClock(out DateTime time, int SubID = 0)
		{
			time = GetCardClock();
			object[] array = new object[4]
			{
				AppResources.ResourceStrings.GetString(4840),
				LastErrorCode,
				AppResources.ResourceStrings.GetString(7652),
				BufferLength
			};
			return string.Concat(array);
		}

		/// <summary>
		/// The three certificate fields are emptied first, so a caller sees empty strings when
		/// there is no handle. Without SignHandle it returns 37 and makes no call. SignAPI is
		/// chosen when the upper-cased SignServerType equals the resource string, and SignSvrAPI
		/// otherwise.
		/// </summary>
		public int GetCertInfo(CertInfo certInfo)
		{
			certInfo.Nsrsbh = string.Empty;
			certInfo.Qsrq = string.Empty;
			certInfo.Jzrq = string.Empty;
			int result = 0;
			if (SignHandle == IntPtr.Zero)
			{
				AppLogger.Logger.Info(AppResources.ResourceStrings.GetString(3520));
				return 37;
			}
			ISignAPI signAPI = (SignServerType.ToUpper() != AppResources.ResourceStrings.GetString(4198)) ? ((ISignAPI)new SignSvrAPI()) : ((ISignAPI)new SignAPI());
			result = signAPI.GetCertInfo(SignHandle, certInfo);
			return result;
		}

		/// <summary>
		/// The reply uses a private PacketSize buffer rather than responseBuffer: a 16-bit length
		/// at offset 0, then that many bytes of text decoded with the encoding named by resource
		/// 1336 into companyName. On a non-zero status, companyName keeps its old value.
		/// </summary>
		public void GetCompressTaxCode()
		{
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Clear();
			list.Add(AppResources.ResourceStrings.GetString(7756));
			list.Add(AppResources.ResourceStrings.GetString(5036));
			byte[] buffer = BuildCommandPacket(21, 0, list);
			LastErrorCode = ExecuteCardCommand(buffer, array);
			if (LastErrorCode == 0)
			{
				ushort num = BitConverter.ToUInt16(array, 0);
				companyName = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetString(array, 2, num);
			}
		}

		/// <summary>
		/// Business-commerce cards delegate to GetHistInvCount. Other cards send command 4/1, judge
		/// success by RetCode, and read an unsigned 32-bit count. 0xFFFFFFFF is treated as no value
		/// and becomes -1, as does any failure.
		/// </summary>
		public long GetCurInvCount()
		{
			long result = 0L;
			if (cardType == CTaxCardType.tctBizCommerce)
			{
				result = GetHistInvCount();
			}
			else
			{
				result = -1L;
				byte[] buffer = BuildCommandPacket(4, 1, null);
				LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
				if (RetCode == 0)
				{
					result = BitConverter.ToUInt32(responseBuffer, 0);
					AppLogger.Logger.Info(string.Format(AppResources.ResourceStrings.GetString(7762), BitConverter.ToUInt16(responseBuffer, 0), BitConverter.ToUInt32(responseBuffer, 0)));
					if (result == 4294967295L)
					{
						result = -1L;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Logs are capped by clearing logBuilder once it passes 2000 characters. Under the ISXGM
		/// and quota-flag condition a special invoice is refused with LastErrorCode 1999 and an
		/// empty result. If the driver is not open, no command is sent and the empty struct is
		/// returned, though timing is still logged.
		/// </summary>
		public InvCodeNum GetCurrentInvCode(InvoiceType invoiceType)
		{
			if (logBuilder.Length > 2000)
			{
				logBuilder.Clear();
			}
			if (SqDetailList.ISXGM && QuotaInfo.QuotaFlag == AppResources.ResourceStrings.GetString(5030) && invoiceType == InvoiceType.special)
			{
				LastErrorCode = 1999;
				return default(InvCodeNum);
			}
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			InvCodeNum invCodeNum = default(InvCodeNum);
			currentInvoiceType = invoiceType;
			if (GetDrvState() == DrvState.dsOpen)
			{
				List<string> list = new List<string>();
				// Seven filler fields are sent; cards at tctiTaxSK or above also get the invoice
				// type as an eighth field.
				for (int i = 0; i < 7; i++)
				{
					list.Add(AppResources.ResourceStrings.GetString(5030));
				}
				if (cardType >= CTaxCardType.tctiTaxSK)
				{
					int num = (int)currentInvoiceType;
					list.Add(num.ToString());
				}
				byte[] buffer = BuildCommandPacket(5, 0, list);
				// For the two matching DHYBZ values, the invoice type is also written as a raw
				// byte at offset 1000 of the packet.
				if (SQInfo.DHYBZ != "" && (SQInfo.DHYBZ == AppResources.ResourceStrings.GetString(7822) || SQInfo.DHYBZ == AppResources.ResourceStrings.GetString(7828)))
				{
					buffer[1000] = Convert.ToByte((int)invoiceType);
				}
				LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
				string text = null;
				byte[] array = null;
				if (LastErrorCode == 0)
				{
					// Reply layout: bytes 0-3 are the invoice number, bytes 4-8 the type code, and
					// bytes 10-13 the end number. A number of 1234 is padded to "00001234".
					uint num2 = BitConverter.ToUInt32(responseBuffer, 0);
					array = new byte[5];
					for (int j = 0; j < 5; j++)
					{
						array[j] = responseBuffer[j + 4];
					}
					text = num2.ToString();
					if (text.Length < 8)
					{
						text = text.PadLeft(8, '0');
					}
					invCodeNum.InvNum = text;
					if (invCodeNum.InvNum == AppResources.ResourceStrings.GetString(7834))
					{
						invCodeNum.InvTypeCode = new string('0', 10);
					}
					else if ((array[0] & 0xC0) != 192)
					{
						invCodeNum.InvTypeCode = BytesToHexString(array, 5);
					}
					else
					{
						invCodeNum.InvTypeCode = FormatCardNumber(array);
					}
					invCodeNum.EndNum = BitConverter.ToUInt32(responseBuffer, 10).ToString();
				}
				if (cardType >= CTaxCardType.tctiTaxSK)
				{
					// Byte 9 gives the exponent passed to ToPow10: 0 means 8, otherwise the byte
					// minus 46, so 50 gives 4. The result is stored in the limit-text property
					// that the switch maps to this invoice type; bk1 and types not listed set
					// nothing.
					int num3 = responseBuffer[9];
					int num4 = (num3 == 0) ? 8 : (num3 - 46);
					CurrentInvCode = CommonTool.ToPow10(num4).ToString();
					if ((int)invoiceType <= 12)
					{
						switch (invoiceType)
						{
						case InvoiceType.special:
							NormalLimitText = CurrentInvCode;
							break;
						case InvoiceType.bk1:
							break;
						case InvoiceType.common:
							SpecialLimitText = CurrentInvCode;
							break;
						case InvoiceType.transportation:
							TransportLimitText = CurrentInvCode;
							break;
						case InvoiceType.vehiclesales:
							VehicleSalesLimitText = CurrentInvCode;
							break;
						}
					}
					else if (invoiceType == InvoiceType.volticket)
					{
						VolTicketLimitText = CurrentInvCode;
					}
					else if (invoiceType == InvoiceType.Electronic)
					{
						ElectronicLimitText = CurrentInvCode;
					}
				}
				// Cached so that later calls can refer to the last code read and its invoice type.
				currentInvCode = invCodeNum;
				currentInvoiceType = invoiceType;
			}
			stopwatch.Stop();
			AppLogger.Logger.Info(string.Format(AppResources.ResourceStrings.GetString(7854), stopwatch.Elapsed.TotalMilliseconds.ToString()));
			logBuilder.Append(string.Format(AppResources.ResourceStrings.GetString(7964), invCodeNum.InvTypeCode, invCodeNum.InvNum));
			return invCodeNum;
		}

		/// <summary>
		/// Discards stdFPLX and returns ErrCode, leaving the decoded code in the out parameter.
		/// </summary>
		public string GetCurrentInvCode(InvoiceType invoiceType, int stdFPLX, out InvCodeNum vCodeNum)
		{
			vCodeNum = GetCurrentInvCode(invoiceType);
			return ErrCode;
		}

		public string GetDeviceType()
		{
			string result = string.Empty;
			List<string> list = new List<string>();
			list.Clear();
			list.Add(AppResources.ResourceStrings.GetString(8020));
			list.Add(AppResources.ResourceStrings.GetString(5030));
			list.Add(AppResources.ResourceStrings.GetString(5030));
			list.Add(AppResources.ResourceStrings.GetString(5030));
			byte[] buffer = BuildCommandPacket(29, 0, list);
			LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
			if (LastErrorCode == 0)
			{
				// Takes six bytes from offset 4 of the reply; it returns an empty string on
				// failure.
				result = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetString(responseBuffer, 4, 6);
			}
			return result;
		}

		public DrvState GetDriverState()
		{
			return GetDrvState();
		}

		/// <summary>
		/// Returns an empty string both when no parameter table exists and when the key is absent.
		/// </summary>
		public string GetExtandParams(string key)
		{
			string result;
			if (extendedParams != null && extendedParams.ContainsKey(key))
			{
				result = extendedParams[key];
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		public InvDetail GetFirstInvDetail(int id, int sub)
		{
			byte[] array = BuildCommandPacket(4, 0, new List<string>
			{
				AppResources.ResourceStrings.GetString(5036),
				AppResources.ResourceStrings.GetString(5030),
				AppResources.ResourceStrings.GetString(8026)
			});
			// id and sub are cut to 16 bits and written at 1000 and 1002 in BitConverter's byte
			// order. ParseInvDetail runs whatever the status is.
			byte[] bytes = BitConverter.GetBytes((ushort)id);
			bytes.CopyTo(array, 1000);
			byte[] bytes2 = BitConverter.GetBytes((ushort)sub);
			bytes2.CopyTo(array, 1002);
			LastErrorCode = ExecuteCardCommand(array, responseBuffer);
			return ParseInvDetail(true);
		}

		public bool GetFirstOffLineInv(out InvSimpleDetail invSimpleDetail)
		{
			invSimpleDetail = default(InvSimpleDetail);
			List<string> list = new List<string>();
			bool result = false;
			list.Add(AppResources.ResourceStrings.GetString(8032));
			list.Add(AppResources.ResourceStrings.GetString(5030));
			byte[] bufferByte = BuildCommandPacket(21, 0, list);
			LastErrorCode = ExecuteCardCommand(bufferByte, responseBuffer);
			if (LastErrorCode == 0)
			{
				// Scans bytes 2-5 for the first byte that is not 0xFF, which marks a stored
				// record. If all four are 0xFF, it returns false.
				for (int i = 0; i < 4; i++)
				{
					if (responseBuffer[i + 2] == byte.MaxValue)
					{
						continue;
					}
					result = true;
					ushort num = BitConverter.ToUInt16(responseBuffer, 0);
					// A 16-bit length below 4 means there is no usable record. A length of exactly
					// 4 means bytes 2-5 hold only a timestamp, so InvNo is 0 and the type code is
					// empty.
					if (num < 4)
					{
						result = false;
						return result;
					}
					if (num == 4 && result)
					{
						// The timestamp is packed into four bytes: a 12-bit year, 4-bit month,
						// 5-bit day, 5-bit hour and 6-bit minute. With byte 4 = 0x7A and byte 5 =
						// 0x9E, day = 122>>3 = 15, hour = 2*4 + (158>>6) = 10 and minute = 0x1E =
						// 30.
						int year = responseBuffer[2] * 16 + (responseBuffer[3] >> 4);
						int month = responseBuffer[3] & 0xF;
						int day = responseBuffer[4] >> 3;
						int hour = (responseBuffer[4] & 7) * 4 + (responseBuffer[5] >> 6);
						int minute = responseBuffer[5] & 0x3F;
						invSimpleDetail.InvNo = 0u;
						invSimpleDetail.TypeCode = "";
						invSimpleDetail.OffTime = new DateTime(year, month, day, hour, minute, 0);
						return result;
					}
					if (responseBuffer[2] != byte.MaxValue || responseBuffer[3] != byte.MaxValue || responseBuffer[4] != byte.MaxValue || responseBuffer[5] != byte.MaxValue)
					{
						// The index is big-endian, so it is reversed in place; this changes
						// responseBuffer itself before the later reads at 6 onward, which do not
						// overlap.
						Array.Reverse(responseBuffer, 2, 4);
						invSimpleDetail.Index = BitConverter.ToUInt32(responseBuffer, 2).ToString();
					}
					else
					{
						invSimpleDetail.Index = "";
					}
					// Full record: number at 6-9, type code at 10-14 (with the same top-bit rule
					// as GetCurrentInvCode), and a timestamp at 15-18 packed as above.
					invSimpleDetail.InvNo = BitConverter.ToUInt32(responseBuffer, 6);
					byte[] array = new byte[5];
					for (int j = 0; j < 5; j++)
					{
						array[j] = responseBuffer[j + 10];
					}
					if ((array[0] & 0xC0) != 192)
					{
						invSimpleDetail.TypeCode = BytesToHexString(array, 5);
					}
					else
					{
						invSimpleDetail.TypeCode = FormatCardNumber(array);
					}
					int year2 = responseBuffer[15] * 16 + (responseBuffer[16] >> 4);
					int month2 = responseBuffer[16] & 0xF;
					int day2 = responseBuffer[17] >> 3;
					int hour2 = (responseBuffer[17] & 7) * 4 + (responseBuffer[18] >> 6);
					int minute2 = responseBuffer[18] & 0x3F;
					invSimpleDetail.OffTime = new DateTime(year2, month2, day2, hour2, minute2, 0);
					return result;
				}
			}
			return result;
		}

		public string GetHashTaxCode()
		{
			string text = string.Empty;
			int retCode = 21;
			int subRetCode = 0;
			List<string> list = new List<string>();
			list.Add(AppResources.ResourceStrings.GetString(7676));
			list.Add(AppResources.ResourceStrings.GetString(5030));
			byte[] buffer = BuildCommandPacket(retCode, subRetCode, list);
			LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
			if (LastErrorCode == 0)
			{
				BitConverter.ToUInt16(responseBuffer, 0);
				// Renders eight reply bytes from offset 2 as hex pairs and then removes every
				// occurrence of the resource string from the text. The 16-bit length read just
				// before is not used.
				text = BitConverter.ToString(responseBuffer, 2, 8);
				if (!string.IsNullOrEmpty(text))
				{
					text = text.Replace(AppResources.ResourceStrings.GetString(8038), "");
				}
			}
			return text;
		}

		public int GetHistInvCount()
		{
			int result = -1;
			// Both branches send command 4/2 and decode the reply the same way: an unsigned 16-bit
			// count where 0xFFFF becomes -1. A failed RetCode also leaves -1.
			if ((int)cardType >= 4)
			{
				byte[] buffer = BuildCommandPacket(4, 2, null);
				LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
				if (RetCode == 0)
				{
					result = BitConverter.ToUInt16(responseBuffer, 0);
					if (result == 65535)
					{
						result = -1;
					}
				}
			}
			else
			{
				byte[] buffer2 = BuildCommandPacket(4, 2, null);
				LastErrorCode = ExecuteCardCommand(buffer2, responseBuffer);
				if (RetCode == 0)
				{
					result = BitConverter.ToUInt16(responseBuffer, 0);
					if (result == 65535)
					{
						result = -1;
					}
				}
			}
			return result;
		}

		public List<int> GetHistMonInvCount()
		{
			List<int> list = new List<int>();
			// Sub codes 1 to 13 each return a 16-bit count. The loop stops at the first failing
			// status, so the list can hold fewer than 13 entries, and LastErrorCode keeps that
			// failure.
			for (int i = 1; i < 14; i++)
			{
				byte[] buffer = BuildCommandPacket(4, i, null);
				LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
				int num;
				if (LastErrorCode != 0)
				{
					break;
				}
				num = BitConverter.ToUInt16(responseBuffer, 0);
				list.Add(num);
				AppLogger.Logger.Info(AppResources.ResourceStrings.GetString(8044) + num);
			}
			return list;
		}

		public string GetInvControlBSNum()
		{
			string text = string.Empty;
			List<string> list = new List<string>();
			list.Clear();
			list.Add(AppResources.ResourceStrings.GetString(8108));
			list.Add(AppResources.ResourceStrings.GetString(5030));
			byte[] buffer = BuildCommandPacket(21, 0, list);
			LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
			if (LastErrorCode == 0)
			{
				// Joins three fields with the 8114 separator: 8 bytes from offset 2, a string at
				// 12 whose length is byte 11, and the single byte at 37.
				text += Encoding.Default.GetString(responseBuffer, 2, 8);
				text += AppResources.ResourceStrings.GetString(8114);
				text += Encoding.Default.GetString(responseBuffer, 12, responseBuffer[11]);
				text += AppResources.ResourceStrings.GetString(8114);
				text += Encoding.Default.GetString(responseBuffer, 37, 1);
				AppLogger.Logger.Info(AppResources.ResourceStrings.GetString(8120) + Encoding.Default.GetString(responseBuffer, 0, 40));
			}
			return text;
		}

		/// <summary>
		/// Returns the cached cardNumber without a card command and resets LastErrorCode to 0.
		/// </summary>
		public string GetInvControlNum()
		{
			LastErrorCode = 0;
			AppLogger.Logger.Info(AppResources.ResourceStrings.GetString(8140) + cardNumber);
			return cardNumber;
		}

		/// <summary>
		/// The number is passed back through psCheckCode; the return value is a fixed resource
		/// string.
		/// </summary>
		public string GetInvControlNum(out string psCheckCode, int SubID = 0)
		{
			psCheckCode = GetInvControlNum();
			AppLogger.Logger.Info(AppResources.ResourceStrings.GetString(8158) + psCheckCode);
			return AppResources.ResourceStrings.GetString(8174);
		}

		public long GetInvCount(int month)
		{
			// Uses SysYear, so only the month varies.
			return GetInvCount(SysYear, month);
		}

		public long GetInvCount(int year, int month)
		{
			AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.GetString(8194), year, month));
			long num = 0L;
			DateTime time = new DateTime(year, month, 1);
			// GetMonth places the month relative to TaxClock; -1 means it is out of range and no
			// command is sent. The index is shifted by one to match sub codes 1-13 of command 4.
			int monthIndex = GetMonth(time, TaxClock);
			if (monthIndex == -1)
			{
				return -1L;
			}
			monthIndex++;
			byte[] buffer = BuildCommandPacket(4, monthIndex, null);
			int num2 = ExecuteCardCommand(buffer, responseBuffer);
			AppLogger.Logger.Debug(AppResources.ResourceStrings.GetString(8248) + num2);
			LastErrorCode = num2;
			if (RetCode == 0)
			{
				uint num3 = BitConverter.ToUInt32(responseBuffer, 0);
				num = num3;
				AppLogger.Logger.Info(string.Format(AppResources.ResourceStrings.GetString(8296), BitConverter.ToUInt16(responseBuffer, 0), BitConverter.ToUInt32(responseBuffer, 0)));
				// 0xFFFFFFFF means no value and becomes -1. invCountBase is updated only when
				// RetCode is 0, so after a failure it keeps the earlier base.
				if (num == 4294967295L)
				{
					num = -1L;
				}
				invCountBase = num;
			}
			AppLogger.Logger.Info(string.Format(AppResources.ResourceStrings.GetString(8358), RetCode, num));
			return num;
		}

		public InvDetail GetInvDetail(long index)
		{
			AppLogger.Logger.Info(string.Format(AppResources.ResourceStrings.GetString(8418), index));
			// For card types above zero the caller's index is relative, and adding invCountBase
			// from the last successful GetInvCount makes it absolute.
			if ((int)ECardType > 0)
			{
				index += invCountBase;
			}
			return QueryInvoiceDetail(index);
		}

		public List<InvSimpleDetail> GetInvDetailList(int id, int sub, string request, int invCode, int invNum, int start, int count)
		{
			List<InvSimpleDetail> result = null;
			int retCode = 4;
			int subRetCode = 0;
			List<string> list = new List<string>();
			list.Add(id.ToString());
			list.Add(sub.ToString());
			list.Add(request);
			list.Add(invCode.ToString());
			list.Add(invNum.ToString());
			byte[] buffer = BuildCommandPacket(retCode, subRetCode, list);
			// start is written byte-reversed at 1000, while count is written at 1004 without
			// reversal.
			byte[] bytes = BitConverter.GetBytes(start);
			Array.Reverse(bytes, 0, bytes.Length);
			bytes.CopyTo(buffer, 1000);
			byte[] bytes2 = BitConverter.GetBytes(count);
			bytes2.CopyTo(buffer, 1004);
			LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
			if (LastErrorCode == 0)
			{
				result = new List<InvSimpleDetail>();
				// The first four bytes give the record count, and records of 24 bytes follow from
				// offset 4. Record 2 starts at 52, its code text at 56-71 and its index at 72-75.
				uint num = BitConverter.ToUInt32(responseBuffer, 0);
				for (int i = 0; i < num; i++)
				{
					InvSimpleDetail item = default(InvSimpleDetail);
					item.InvNo = BitConverter.ToUInt32(responseBuffer, 4 + i * 24);
					string text = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetString(responseBuffer, 4 + i * 24 + 4, 16);
					// A one-element char array defaults to '\0', so trailing NUL padding is
					// trimmed from the 16-byte code.
					char[] trimChars = new char[1];
					item.TypeCode = text.TrimEnd(trimChars);
					// An index of four 0xFF bytes means none, giving an empty string. Any other
					// index is big-endian and is reversed in place inside responseBuffer before it
					// is read.
					if (responseBuffer[4 + i * 24 + 20] == byte.MaxValue && responseBuffer[4 + i * 24 + 20 + 1] == byte.MaxValue && responseBuffer[4 + i * 24 + 20 + 2] == byte.MaxValue && responseBuffer[4 + i * 24 + 20 + 3] == byte.MaxValue)
					{
						item.Index = "";
					}
					else
					{
						Array.Reverse(responseBuffer, 4 + i * 24 + 20, 4);
						item.Index = BitConverter.ToUInt32(responseBuffer, 4 + i * 24 + 20).ToString();
					}
					result.Add(item);
				}
			}
			return result;
		}
	}
}
