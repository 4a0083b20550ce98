/*
 * Sends commands to a tax card and parses the replies at fixed byte offsets. Each method builds a
 * parameter list, turns it into a packet with BuildCommandPacket, sends it with ExecuteCardCommand
 * or ExecuteSecureCommand, and copies reply fields into an UnlockInvoice or a byte array.
 * ReadCardNumber caches the card number with a suffix and sets the cardDateExpired and
 * cardInfoFlagged flags, and GetCardType classifies the card by that cached number. Some methods
 * parse the shared responseBuffer and test RetCode. Others allocate their own PacketSize buffer,
 * which also carries request data into ExecuteSecureCommand, and test LastErrorCode. Every send
 * stores its status in LastErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alritec.FTaxBase
{
	public partial class TaxCard
	{
		/// <summary>
		/// Returns the cached cardNumber and only queries the card while that field is blank after
		/// trimming, so cardNumber must not be null. A failed query throws and leaves cardNumber
		/// blank, so the next call asks the card again.
		/// </summary>
		private string ReadCardNumber()
		{
			string text = "";
			bool flag = false;
			if (cardNumber.Trim().Length == 0)
			{
				// Command 23 takes no parameters, and its reply lands in the shared
				// responseBuffer.
				byte[] json = BuildCommandPacket(23, 0, null);
				LastErrorCode = ExecuteCardCommand(json, responseBuffer);
				if (RetCode != 0)
				{
					throw new Exception("读金税卡信息函数失败");
				}
				// The first 9 reply bytes are the card number, and bytes 15 to 20 are turned into
				// the suffix text used below.
				cardNumber = Encoding.Default.GetString(responseBuffer, 0, 9);
				text = BytesToHexRange(responseBuffer, 15, 6);
				// Because || short-circuits, the suffix is only cut to 8 characters when the card
				// number sorts at or after "Wa". Both values must be at or above their bounds for
				// cardDateExpired to be set, and nothing here clears it again.
				if (!(string.Compare(cardNumber, "Wa") < 0 || string.Compare(text.Substring(0, 8), "20100101") < 0))
				{
					cardDateExpired = true;
				}
				if (!string.IsNullOrWhiteSpace(text))
				{
					// With 8 or more characters, only characters 2 to 7 are kept, so a suffix
					// "ABCDEFGH" appends "-CDEFGH". A shorter suffix is appended whole, and a
					// blank one adds nothing.
					flag = text.Length < 8;
					if (!flag)
					{
						cardNumber = cardNumber + "-" + text.Substring(2, 6);
					}
					else
					{
						cardNumber = cardNumber + "-" + text;
					}
				}
				// Bytes 12 to 14 are decoded as code page 936 and upper-cased before the
				// comparison, so "kgl" also sets cardInfoFlagged; like the expiry flag, it is only
				// ever set here.
				string @string = Encoding.GetEncoding(936).GetString(responseBuffer, 12, 3);
				flag = string.IsNullOrEmpty(@string) || @string.ToUpper() != "KGL";
				if (!flag)
				{
					cardInfoFlagged = true;
				}
				string result = cardNumber;
				return result;
			}
			return cardNumber;
		}

		private ECardType GetCardType()
		{
			ECardType result = ECardType.ectDefault;
			// The cached number includes the "-" suffix from ReadCardNumber, so the comparisons
			// below see it too. string.Compare without options uses current-culture ordering.
			string text = ReadCardNumber().Trim();
			string text2 = text.Substring(0, 3);
			// Old bulky takes precedence: "WuC" sorting after "WuC1001" and not equal to
			// "WuC2629". Only when that fails is a "WG" prefix tested, which gives SK.
			bool flag = text2 == "WuC" && string.Compare(text, "WuC1001") > 0 && text != "WuC2629";
			bool flag2 = text.Substring(0, 2) == "WG";
			if (flag)
			{
				result = ECardType.ectOldBulky;
			}
			else
			{
				flag = flag2;
				if (flag)
				{
					result = ECardType.ectSK;
				}
				else
				{
					// Any non-empty prefix other than "Wk" maps to the new bulky type; "Wk" keeps
					// the default. The first two characters are compared with "Wk".
					flag = !string.IsNullOrEmpty(text2) && text.Substring(0, 2) != "Wk";
					if (!flag)
					{
						return result;
					}
					result = ECardType.ectNewBulky;
				}
			}
			return result;
		}

		/// <summary>
		/// Sends command 19 with sub-code "8", the string, both longs, the invoice type's byte
		/// value and the last int, all as decimal strings. On failure the returned object has a
		/// null Buffer rather than being null.
		/// </summary>
		public UnlockInvoice NInvAllotToSubMachine(string string_37, long long_3, long long_4, InvoiceType invoiceType, int int_8)
		{
			AppLogger.TraceLog.Debug("NInvAllotToSubMachine");
			UnlockInvoice unlockInvoice = new UnlockInvoice();
			unlockInvoice.Buffer = null;
			List<string> list = new List<string>();
			list.Add("8");
			list.Add(string_37);
			list.Add(long_3.ToString());
			list.Add(long_4.ToString());
			list.Add(((byte)invoiceType).ToString());
			list.Add(int_8.ToString());
			byte[] json = BuildCommandPacket(19, 0, list);
			LastErrorCode = ExecuteCardCommand(json, responseBuffer);
			bool flag3 = RetCode != 0;
			if (!flag3)
			{
				AppLogger.TraceLog.Debug("buf=" + BitConverter.ToString(responseBuffer, 0, 60));
				// The first two reply bytes, read as a UInt16, go into stateInfo.IsInvEmpty before
				// a layout is chosen.
				stateInfo.IsInvEmpty = BitConverter.ToUInt16(responseBuffer, 0);
				unlockInvoice.Buffer = new byte[40];
				// Byte 2 selects the layout. When it is 56, Count is 4 bytes at offset 8, the type
				// code is at 12 to 16, Machine is at 17 and the raw bytes are at 19 to 58.
				// Otherwise the code is at 8 to 12, Count is 2 bytes at 13, Machine is at 15 and
				// the raw bytes are at 17 to 56.
				flag3 = responseBuffer[2] != 56;
				if (!flag3)
				{
					unlockInvoice.Kind = responseBuffer[3];
					unlockInvoice.Number = BitConverter.ToUInt32(responseBuffer, 4).ToString();
					unlockInvoice.Count = (int)BitConverter.ToUInt32(responseBuffer, 8);
					byte[] array = new byte[5];
					for (int i2 = 12; i2 < 17; i2++)
					{
						array[i2 - 12] = responseBuffer[i2];
					}
					// When both top bits of the first code byte are set (for example 0xC5 & 0xC0 =
					// 0xC0), the code goes through FormatCardNumber; otherwise it is written as
					// hex.
					flag3 = (array[0] & 0xC0) == 192;
					if (!flag3)
					{
						unlockInvoice.TypeCode = BytesToHexString(array, 5);
					}
					else
					{
						unlockInvoice.TypeCode = FormatCardNumber(array);
					}
					unlockInvoice.Machine = BitConverter.ToUInt16(responseBuffer, 17);
					for (int i3 = 19; i3 < 59; i3++)
					{
						unlockInvoice.Buffer[i3 - 19] = responseBuffer[i3];
					}
				}
				else
				{
					unlockInvoice.Kind = responseBuffer[3];
					unlockInvoice.Number = BitConverter.ToUInt32(responseBuffer, 4).ToString();
					byte[] array = new byte[5];
					for (int i = 8; i < 13; i++)
					{
						array[i - 8] = responseBuffer[i];
					}
					flag3 = (array[0] & 0xC0) == 192;
					if (!flag3)
					{
						unlockInvoice.TypeCode = BytesToHexString(array, 5);
					}
					else
					{
						unlockInvoice.TypeCode = FormatCardNumber(array);
					}
					unlockInvoice.Count = BitConverter.ToUInt16(responseBuffer, 13);
					unlockInvoice.Machine = BitConverter.ToUInt16(responseBuffer, 15);
					for (int i = 17; i < 57; i++)
					{
						unlockInvoice.Buffer[i - 17] = responseBuffer[i];
					}
				}
				AppLogger.TraceLog.Debug("NInvAllotToSubMachine.UnlockInvoice.buf = " + BitConverter.ToString(unlockInvoice.Buffer, 0, 40));
			}
			return unlockInvoice;
		}

		/// <summary>
		/// Sends sub-code "069" with length "6" and returns reply bytes 2 to 17. On a non-zero
		/// LastErrorCode the 16 bytes stay zero, so only LastErrorCode separates failure from an
		/// all-zero reply.
		/// </summary>
		public byte[] NInvGetAuthorization()
		{
			byte[] array2 = new byte[16];
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Clear();
			list.Add("069");
			list.Add("6");
			byte[] json = BuildCommandPacket(21, 0, list);
			LastErrorCode = ExecuteCardCommand(json, array);
			bool flag3 = LastErrorCode != 0;
			if (!flag3)
			{
				for (int i = 0; i < 16; i++)
				{
					array2[i] = array[i + 2];
				}
			}
			return array2;
		}

		/// <summary>
		/// Fetches one unlock record over the secure channel, using one buffer for both the
		/// outgoing index and the reply. Returns null on failure.
		/// </summary>
		public UnlockInvoice NInvGetUnlockInvoice(int index)
		{
			// The cast keeps only the low 8 bits, so an index of 300 is sent as 44.
			byte b = (byte)index;
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Add("13");
			list.Add("6");
			byte[] json = BuildCommandPacket(21, 0, list);
			AppLogger.TraceLog.Debug("NInvGetUnlockInvoice.bIndex=" + BitConverter.ToString(json, 0, 20));
			array[0] = b;
			LastErrorCode = ExecuteSecureCommand(json, array);
			UnlockInvoice unlockInvoice = null;
			if (LastErrorCode == 0)
			{
				unlockInvoice = new UnlockInvoice();
				unlockInvoice.Buffer = new byte[40];
				// In this layout Kind is at 2, Number is 4 bytes at 3, Count is 2 bytes at 7, the
				// type code is at 9 to 13 and the raw bytes are at 14 to 53; Machine is not filled
				// in.
				unlockInvoice.Kind = array[2];
				unlockInvoice.Number = BitConverter.ToUInt32(array, 3).ToString();
				unlockInvoice.Count = BitConverter.ToUInt16(array, 7);
				byte[] array2 = new byte[5];
				for (int i = 9; i < 14; i++)
				{
					array2[i - 9] = array[i];
				}
				// Here set top bits select hex output, and the other case goes through
				// FormatCardNumber.
				if ((array2[0] & 0xC0) == 192)
				{
					unlockInvoice.TypeCode = BytesToHexString(array2, 5);
				}
				else
				{
					unlockInvoice.TypeCode = FormatCardNumber(array2);
				}
				for (int i = 14; i < 54; i++)
				{
					unlockInvoice.Buffer[i - 14] = array[i];
				}
			}
			return unlockInvoice;
		}

		/// <summary>
		/// Sends sub-code "20" and parses responseBuffer: Kind at 2, Number at 3, type code at 7 to
		/// 11, Count at 12, Machine at 14 and raw bytes at 16 to 55. A non-zero RetCode leaves an
		/// object with a null Buffer.
		/// </summary>
		public UnlockInvoice NInvSearchUnlockFromMain()
		{
			AppLogger.TraceLog.Debug("NInvSearchUnlockFromMain---------------------------------");
			UnlockInvoice unlockInvoice = new UnlockInvoice();
			unlockInvoice.Buffer = null;
			int num = 21;
			int num2 = 0;
			List<string> list = new List<string>();
			list.Add("20");
			list.Add("9");
			byte[] array = BuildCommandPacket(num, num2, list);
			LastErrorCode = ExecuteCardCommand(array, responseBuffer);
			bool flag = RetCode == 0;
			if (flag)
			{
				AppLogger.TraceLog.Debug("NInvSearchUnlockFromMain.buf = " + BitConverter.ToString(responseBuffer, 0, 60));
				unlockInvoice.Buffer = new byte[40];
				unlockInvoice.Kind = responseBuffer[2];
				unlockInvoice.Number = BitConverter.ToUInt32(responseBuffer, 3).ToString();
				byte[] array2 = new byte[5];
				for (int i = 7; i < 12; i++)
				{
					array2[i - 7] = responseBuffer[i];
				}
				// As in NInvGetUnlockInvoice, both top bits set selects hex output.
				if ((array2[0] & 0xC0) == 192)
				{
					unlockInvoice.TypeCode = BytesToHexString(array2, 5);
				}
				else
				{
					unlockInvoice.TypeCode = FormatCardNumber(array2);
				}
				unlockInvoice.Count = BitConverter.ToUInt16(responseBuffer, 12);
				unlockInvoice.Machine = BitConverter.ToUInt16(responseBuffer, 14);
				for (int i = 16; i < 56; i++)
				{
					unlockInvoice.Buffer[i - 16] = responseBuffer[i];
				}
				AppLogger.TraceLog.Debug("NInvSearchUnlockFromMain.UnlockInvoice.buf = " + BitConverter.ToString(unlockInvoice.Buffer, 0, 40));
			}
			return unlockInvoice;
		}

		/// <summary>
		/// Writes data plus a one-byte result under sub-code "14". For example, length 40 sends 41
		/// bytes, with the result at index 40. ReadTaxState runs only when LastErrorCode is 0.
		/// </summary>
		public void NInvWirteConfirmResult(int result, byte[] data, int length)
		{
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Add("14");
			// The declared length is one byte more than the data, to make room for the result byte
			// stored at offset length right after it.
			list.Add((length + 1).ToString());
			byte[] json = BuildCommandPacket(21, 0, list);
			// Throws if data is longer than the 71680-byte buffer.
			data.CopyTo(array, 0);
			array[length] = (byte)result;
			LastErrorCode = ExecuteSecureCommand(json, array);
			bool flag = LastErrorCode != 0;
			if (!flag)
			{
				ReadTaxState();
			}
		}

		/// <summary>
		/// Uses the same sub-code "14" as NInvWirteConfirmResult, but with no result byte, a
		/// declared length of exactly length, and no ReadTaxState afterwards. All of data is copied
		/// whatever length is.
		/// </summary>
		public void NInvWriteConfirmFromMain(byte[] data, int length)
		{
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Add("14");
			list.Add(length.ToString());
			byte[] json = BuildCommandPacket(21, 0, list);
			data.CopyTo(array, 0);
			LastErrorCode = ExecuteSecureCommand(json, array);
		}

		/// <summary>
		/// Sends the first length bytes of data under sub-code "15"; data must hold at least that
		/// many bytes, or Array.Copy throws.
		/// </summary>
		public void NRetInvExtInvConfirm(ExtInvType extInvType, byte[] data, int length)
		{
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Add("15");
			// Declares one byte more than the length bytes copied, so the trailing byte is sent as
			// 0.
			list.Add((length + 1).ToString());
			byte[] json = BuildCommandPacket(21, 0, list);
			Array.Copy(data, 0, array, 0, length);
			LastErrorCode = ExecuteSecureCommand(json, array);
		}

		/// <summary>
		/// Sends the ext type and invoice type as request bytes 0 and 1, and returns null on
		/// failure. Reply layout: Kind at 2, Number at 3, Count as 4 bytes at 7, type code at 11 to
		/// 15, Machine at 16 and raw bytes at 18 to 57.
		/// </summary>
		public UnlockInvoice NRetInvExtSearchUnlock(ExtInvType extInvType, InvoiceType invoiceType)
		{
			UnlockInvoice unlockInvoice = null;
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Add("16");
			list.Add("8");
			byte[] json = BuildCommandPacket(21, 0, list);
			array[0] = (byte)extInvType;
			array[1] = (byte)invoiceType;
			LastErrorCode = ExecuteSecureCommand(json, array);
			bool flag3 = LastErrorCode != 0;
			if (!flag3)
			{
				unlockInvoice = new UnlockInvoice();
				unlockInvoice.Buffer = new byte[40];
				unlockInvoice.Kind = array[2];
				unlockInvoice.Number = BitConverter.ToUInt32(array, 3).ToString();
				unlockInvoice.Count = (int)BitConverter.ToUInt32(array, 7);
				byte[] array2 = new byte[5];
				for (int i = 11; i < 16; i++)
				{
					array2[i - 11] = array[i];
				}
				// Both top bits set routes the code through FormatCardNumber; otherwise it is
				// written as hex.
				flag3 = (array2[0] & 0xC0) == 192;
				if (!flag3)
				{
					unlockInvoice.TypeCode = BytesToHexString(array2, 5);
				}
				else
				{
					unlockInvoice.TypeCode = FormatCardNumber(array2);
				}
				unlockInvoice.Machine = BitConverter.ToUInt16(array, 16);
				for (int i = 18; i < 58; i++)
				{
					unlockInvoice.Buffer[i - 18] = array[i];
				}
			}
			return unlockInvoice;
		}

		/// <summary>
		/// Sends command 10 with an empty parameter list and then writes fields straight into the
		/// packet. It always returns null, so the outcome is only in LastErrorCode.
		/// </summary>
		public UnlockInvoice NRetInvGetFromSubMachine(int index, byte[] data)
		{
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			byte[] json = BuildCommandPacket(10, 0, list);
			// The tag is plain ASCII, so code page 936 gives 8 bytes, which fill offsets 1000 to
			// 1007.
			byte[] bytes = Encoding.GetEncoding(936).GetBytes("dzcp,0,0");
			// Raw packet offsets: the tag at 1000, the data length as a 2-byte value at 1016, the
			// data at 1018, and the index byte at 1058. This layout assumes data is at most 40
			// bytes so it does not run into the index byte.
			bytes.CopyTo(json, 1000);
			// The length is cast to ushort and stored in 2 bytes. The packet must be at least 1059
			// bytes long for the index write to fit.
			byte[] bytes2 = BitConverter.GetBytes((ushort)data.Length);
			bytes2.CopyTo(json, 1016);
			data.CopyTo(json, 1018);
			json[1058] = (byte)index;
			AppLogger.TraceLog.Debug("NRetInvGetFromSubMachine.SendToMemory");
			LastErrorCode = ExecuteCardCommand(json, array);
			AppLogger.TraceLog.Debug("NRetInvGetFromSubMachine.End");
			return null;
		}

		/// <summary>
		/// Sends sub-code "26" into a fresh buffer and reads NInvSearchUnlockFromMain's layout. It
		/// returns null, not an empty object, when LastErrorCode is non-zero.
		/// </summary>
		public UnlockInvoice NRetInvGetMainUnlocks()
		{
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Add("26");
			list.Add("9");
			byte[] json = BuildCommandPacket(21, 0, list);
			AppLogger.TraceLog.Debug("NRetInvGetMainUnlocks.SendToMemory");
			LastErrorCode = ExecuteCardCommand(json, array);
			AppLogger.TraceLog.Debug("NRetInvGetMainUnlocks.SendToMemory");
			UnlockInvoice unlockInvoice = null;
			bool flag2 = LastErrorCode != 0;
			if (!flag2)
			{
				unlockInvoice = new UnlockInvoice();
				unlockInvoice.Buffer = new byte[40];
				unlockInvoice.Kind = array[2];
				unlockInvoice.Number = BitConverter.ToUInt32(array, 3).ToString();
				byte[] array2 = new byte[5];
				for (int i = 7; i < 12; i++)
				{
					array2[i - 7] = array[i];
				}
				// Here set top bits select FormatCardNumber, the reverse of
				// NInvSearchUnlockFromMain.
				flag2 = (array2[0] & 0xC0) == 192;
				if (!flag2)
				{
					unlockInvoice.TypeCode = BytesToHexString(array2, 5);
				}
				else
				{
					unlockInvoice.TypeCode = FormatCardNumber(array2);
				}
				unlockInvoice.Count = BitConverter.ToUInt16(array, 12);
				unlockInvoice.Machine = BitConverter.ToUInt16(array, 14);
				for (int i = 16; i < 56; i++)
				{
					unlockInvoice.Buffer[i - 16] = array[i];
				}
			}
			return unlockInvoice;
		}

		/// <summary>
		/// Matches NRetInvGetMainUnlocks except that it sends sub-code "27".
		/// </summary>
		public UnlockInvoice NRetInvGetSubUnlocks()
		{
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Add("27");
			list.Add("9");
			byte[] json = BuildCommandPacket(21, 0, list);
			AppLogger.TraceLog.Debug("NRetInvGetSubUnlocks.SendToMemory");
			LastErrorCode = ExecuteCardCommand(json, array);
			AppLogger.TraceLog.Debug("NRetInvGetSubUnlocks.End");
			UnlockInvoice unlockInvoice = null;
			bool flag2 = LastErrorCode != 0;
			if (!flag2)
			{
				unlockInvoice = new UnlockInvoice();
				unlockInvoice.Buffer = new byte[40];
				unlockInvoice.Kind = array[2];
				unlockInvoice.Number = BitConverter.ToUInt32(array, 3).ToString();
				byte[] array2 = new byte[5];
				for (int i = 7; i < 12; i++)
				{
					array2[i - 7] = array[i];
				}
				flag2 = (array2[0] & 0xC0) == 192;
				if (!flag2)
				{
					unlockInvoice.TypeCode = BytesToHexString(array2, 5);
				}
				else
				{
					unlockInvoice.TypeCode = FormatCardNumber(array2);
				}
				unlockInvoice.Count = BitConverter.ToUInt16(array, 12);
				unlockInvoice.Machine = BitConverter.ToUInt16(array, 14);
				for (int i = 16; i < 56; i++)
				{
					unlockInvoice.Buffer[i - 16] = array[i];
				}
			}
			return unlockInvoice;
		}

		/// <summary>
		/// Sends command 13 with sub-code "10" and the int, with the same "dzcp,0,0" tag written at
		/// offset 1000 as in NRetInvGetFromSubMachine. The object is always returned, and on a
		/// non-zero RetCode its Buffer is never assigned.
		/// </summary>
		public UnlockInvoice NRetInvSubMachineReturnInvVol(int int_8)
		{
			UnlockInvoice unlockInvoice = new UnlockInvoice();
			List<string> list = new List<string>();
			string text = "dzcp,0,0";
			list.Add("10");
			list.Add(int_8.ToString());
			byte[] json = BuildCommandPacket(13, 0, list);
			byte[] bytes = Encoding.GetEncoding(936).GetBytes(text);
			bytes.CopyTo(json, 1000);
			AppLogger.TraceLog.Debug("NRetInvSubMachineReturnInvVol.SendToMemory");
			LastErrorCode = ExecuteCardCommand(json, responseBuffer);
			AppLogger.TraceLog.Debug("NRetInvSubMachineReturnInvVol.end=" + LastErrorCode + ",buf = " + BitConverter.ToString(responseBuffer, 0, 100));
			bool flag = RetCode == 0;
			if (flag)
			{
				AppLogger.TraceLog.Debug("NRetInvSubMachineReturnInvVol.RetCode = ");
				// Only byte 0 goes into IsInvEmpty here, whereas NInvAllotToSubMachine reads two
				// bytes.
				stateInfo.IsInvEmpty = responseBuffer[0];
				// Uses the same two layouts as NInvAllotToSubMachine, chosen by byte 2 being 56.
				// The long form has a 4-byte Count at 8 and raw bytes from 19; the short form has
				// the code at 8 to 12 and raw bytes from 17.
				flag = responseBuffer[2] != 56;
				if (!flag)
				{
					unlockInvoice.Buffer = new byte[40];
					unlockInvoice.Kind = responseBuffer[3];
					unlockInvoice.Number = BitConverter.ToUInt32(responseBuffer, 4).ToString();
					unlockInvoice.Count = (int)BitConverter.ToUInt32(responseBuffer, 8);
					byte[] array = new byte[5];
					for (int i2 = 12; i2 < 17; i2++)
					{
						array[i2 - 12] = responseBuffer[i2];
					}
					// As in the allot path, both top bits set selects FormatCardNumber.
					flag = (array[0] & 0xC0) == 192;
					if (!flag)
					{
						unlockInvoice.TypeCode = BytesToHexString(array, 5);
					}
					else
					{
						unlockInvoice.TypeCode = FormatCardNumber(array);
					}
					unlockInvoice.Machine = BitConverter.ToUInt16(responseBuffer, 17);
					for (int i3 = 19; i3 < 59; i3++)
					{
						unlockInvoice.Buffer[i3 - 19] = responseBuffer[i3];
					}
					AppLogger.TraceLog.Debug("NRetInvSubMachineReturnInvVol.designed end");
				}
				else
				{
					unlockInvoice.Buffer = new byte[40];
					unlockInvoice.Kind = responseBuffer[3];
					unlockInvoice.Number = BitConverter.ToUInt32(responseBuffer, 4).ToString();
					AppLogger.TraceLog.Debug("NRetInvSubMachineReturnInvVol.designHZED = ");
					byte[] array = new byte[5];
					for (int i = 8; i < 13; i++)
					{
						array[i - 8] = responseBuffer[i];
					}
					flag = (array[0] & 0xC0) == 192;
					if (!flag)
					{
						unlockInvoice.TypeCode = BytesToHexString(array, 5);
					}
					else
					{
						unlockInvoice.TypeCode = FormatCardNumber(array);
					}
					AppLogger.TraceLog.Debug("NRetInvSubMachineReturnInvVol.designHZED = ");
					unlockInvoice.Count = BitConverter.ToUInt16(responseBuffer, 13);
					unlockInvoice.Machine = BitConverter.ToUInt16(responseBuffer, 15);
					for (int i = 17; i < 57; i++)
					{
						unlockInvoice.Buffer[i - 17] = responseBuffer[i];
					}
					AppLogger.TraceLog.Debug("NRetInvSubMachineReturnInvVol.designed end");
				}
			}
			return unlockInvoice;
		}
	}
}
