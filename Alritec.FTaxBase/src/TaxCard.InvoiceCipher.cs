/*
 * Builds an invoice cipher by packing invoice fields into a card command and reading back the text
 * the card returns. The main overload checks the quota and the existing error state, logs its
 * inputs, and derives short seller and buyer fields. It then encodes the buyer tax code, appends
 * type-specific fields, and writes the raw buyer bytes at a fixed offset in the packet before
 * calling ExecuteCardCommand. Its return value and LastErrorCode are set together; the second
 * overload wraps it and returns the cipher through an out parameter.
 */
using Alritec.FTaxBase;
using System;
using System.Text;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Alritec.FTaxBase {
	public partial class TaxCard {

		/// <summary>
		/// Returns the card's cipher text. It returns an empty string when the quota check refuses
		/// a special invoice or the card reports an error, and null when LastErrorCode is already
		/// nonzero on entry.
		/// </summary>
		public string CreateInvCipher(string buyerTaxCode, double amount, double taxRate, double taxAmount, string buyerInfo, string sellerTaxCode, byte[] extraData, InvoiceType invoiceType, object[] options, object[] reserved) {
			if (this.SqDetailList.ISXGM && this.QuotaInfo.QuotaFlag == AppResources.ResourceStrings.GetString(5030) && invoiceType == InvoiceType.special) {
				// Code 1999 marks this refusal, and the empty string keeps it apart from the null
				// returned for an earlier error.
				this.LastErrorCode = 1999;
				return "";
			}
			if (this.LastErrorCode != 0) {
				return null;
			}
			AppLogger.TraceLog.Info(string.Format(AppResources.ResourceStrings.GetString(5396), new object[0]));
			string format = AppResources.ResourceStrings.GetString(5534);
			object[] array = new object[8];
			array[0] = buyerTaxCode;
			array[1] = amount.ToString();
			array[2] = taxRate.ToString();
			array[3] = taxAmount.ToString();
			array[4] = buyerInfo;
			array[5] = sellerTaxCode;
			array[6] = ((extraData != null) ? Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetString(extraData) : AppResources.ResourceStrings.GetString(5680));
			int num = 7;
			int num2 = (int)invoiceType;
			array[num] = num2.ToString();
			AppLogger.TraceLog.Info(string.Format(format, array));
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			int length = sellerTaxCode.Length;
			string text;
			// Seller codes under 16 characters are used whole; longer ones are split, so a
			// 20-character code gives its last 3 characters here and its first 17 as the buyer
			// field below.
			if (length < 16) {
				text = sellerTaxCode;
			} else {
				int length2 = sellerTaxCode.Length;
				text = sellerTaxCode.Substring(length2 - 3, 3);
			}
			byte[] array2 = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetBytes(buyerInfo);
			// A 32-byte extra block whose first 10 bytes match the marker is put in front of the
			// buyer bytes, except for transportation and vehicle-sales invoices, and the merged
			// length then decides the buyer field.
			if (extraData != null && extraData.Length == 32 && Encoding.Default.GetString(extraData, 0, 10) == AppResources.ResourceStrings.GetString(5692) && invoiceType != InvoiceType.transportation && invoiceType != InvoiceType.vehiclesales) {
				array2 = CommonTool.ByteArrayMerge(extraData, array2);
			}
			int length3 = array2.Length;
			string buyerField;
			// Buyer bytes longer than 20 replace the buyer name with a short field, so the full
			// bytes travel only in the raw block at offset 1004.
			if (length3 > 20) {
				if (length < 16) {
					buyerField = AppResources.ResourceStrings.GetString(5716);
				} else {
					int length4 = sellerTaxCode.Length;
					buyerField = sellerTaxCode.Substring(0, length4 - 3);
				}
			} else {
				buyerField = buyerInfo;
			}
			List<string> list = new List<string>();
			// Amounts are sent unsigned below, so the sign reaches the card only through the
			// negative flag given to ComputeInvoiceOffset.
			list.Add(this.ComputeInvoiceOffset(false, amount < 0.0, taxRate).ToString());
			list.Add(taxRate.ToString(AppResources.ResourceStrings.GetString(5740)));
			list.Add(text);
			if (this.cardType == CTaxCardType.tctFuelTax) {
				list.Add(buyerTaxCode);
			} else {
				string text2 = "";
				int length5 = buyerTaxCode.Length;
				byte b = 0;
				// Each character is XORed with 193 and with its index mod 16, and all but the last
				// three are also XORed with one of the last three characters. Each byte then
				// becomes two letters, high nibble plus 97 and low nibble plus 107; for example
				// '5' at index 17 of an 18-character code gives 0x35^0xC1^1 = 0xF5, which becomes
				// "pp".
				while (b < buyerTaxCode.Length) {
					byte b2 = (byte)buyerTaxCode[b];
					b2 ^= 193;
					b2 ^= (byte)(b % 16);
					if (b < length5 - 3) {
						b2 ^= (byte)buyerTaxCode[length5 - 1 - b % 3];
					}
					text2 += (char)((b2 >> 4) + 97);
					text2 += (char)((b2 & 15) + 107);
					b += 1;
				}
				list.Add(text2);
			}
			list.Add((taxAmount < 0.0) ? Math.Abs(taxAmount).ToString() : taxAmount.ToString());
			list.Add((amount < 0.0) ? Math.Abs(amount).ToString() : amount.ToString());
			list.Add(buyerField);
			// Relies on enum order, so only card types at or after tctGeneral carry the numeric
			// invoice type.
			if (this.cardType >= CTaxCardType.tctGeneral) {
				List<string> list2 = list;
				int num3 = (int)invoiceType;
				list2.Add(num3.ToString());
			}
			if (invoiceType == InvoiceType.transportation) {
				list.Add(AppResources.ResourceStrings.GetString(5030));
			} else if (invoiceType == InvoiceType.vehiclesales) {
				// Takes the field after the third separator, replaces the marked substring, and
				// caps the result at 17 characters. If no separator follows, the final Substring
				// gets length -1 and throws ArgumentOutOfRangeException.
				string text3 = buyerInfo;
				for (int i = 0; i < 3; i++) {
					text3 = text3.Substring(text3.IndexOf(AppResources.ResourceStrings.GetString(5752)) + 1);
				}
				text3 = text3.Substring(0, text3.IndexOf(AppResources.ResourceStrings.GetString(5752)));
				text3 = text3.Replace(AppResources.ResourceStrings.GetString(5758), AppResources.ResourceStrings.GetString(5764));
				if (text3.Length > 17) {
					text3 = text3.Substring(0, 17);
				}
				AppLogger.TraceLog.Debug(AppResources.ResourceStrings.GetString(5770) + buyerInfo);
				AppLogger.TraceLog.Debug(AppResources.ResourceStrings.GetString(5796) + text3);
				list.Add(text3);
			} else if (invoiceType == InvoiceType.secondhandcar) {
				// Uses the same extraction as vehicle sales, but for the field after the
				// nineteenth separator and with no length cap.
				string text4 = buyerInfo;
				for (int j = 0; j < 19; j++) {
					text4 = text4.Substring(text4.IndexOf(AppResources.ResourceStrings.GetString(5752)) + 1);
				}
				text4 = text4.Substring(0, text4.IndexOf(AppResources.ResourceStrings.GetString(5752)));
				text4 = text4.Replace(AppResources.ResourceStrings.GetString(5758), AppResources.ResourceStrings.GetString(5764));
				AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(5834) + text4);
				list.Add(text4);
			} else {
				list.Add(AppResources.ResourceStrings.GetString(5030));
			}
			string text5 = AppResources.ResourceStrings.GetString(5030);
			// The first option, upper-cased, selects the alternative final field, while null or
			// empty options keep the default.
			if (options != null && options.Length > 0 && options[0] != null && !string.IsNullOrEmpty(options[
	0].ToString()) && options[0].ToString().ToUpper() == AppResources.ResourceStrings.GetString(5846)) {
				text5 = AppResources.ResourceStrings.GetString(5860);
			}
			list.Add(text5);
			// Command 25 is built from the field list, and the raw buyer bytes are then written
			// over the packet at fixed offsets.
			byte[] array3 = this.BuildCommandPacket(25, 0, list);
			AppLogger.TraceLog.Info(AppResources.ResourceStrings.GetString(5870) + BitConverter.ToString(array3, 0, 200));
			int value = array2.Length;
			// Writes the byte count as a 4-byte unsigned value at offset 1000 and the bytes from
			// 1004 onward, so 24 merged bytes occupy offsets 1004 to 1027.
			byte[] bytes = BitConverter.GetBytes((uint)value);
			bytes.CopyTo(array3, 1000);
			array2.CopyTo(array3, 1004);
			Stopwatch stopwatch2 = new Stopwatch();
			stopwatch2.Start();
			this.LastErrorCode = this.ExecuteCardCommand(array3, this.responseBuffer);
			stopwatch2.Stop();
			AppLogger.TraceLog.Info(string.Format(AppResources.ResourceStrings.GetString(5888), stopwatch2.Elapsed.TotalMilliseconds.ToString()));
			string text6 = string.Empty;
			if (this.LastErrorCode == 0) {
				// The response starts with a 2-byte length, followed by that many bytes of cipher
				// text from offset 2.
				ushort num4 = BitConverter.ToUInt16(this.responseBuffer, 0);
				text6 = Encoding.GetEncoding(AppResources.ResourceStrings.GetString(1336)).GetString(this.responseBuffer, 2, num4);
				AppLogger.TraceLog.Info(string.Format(AppResources.ResourceStrings.GetString(5996), this.currentInvCode.InvTypeCode.ToString(), this.currentInvCode.InvNum.ToString(), text6));
			}
			AppLogger.TraceLog.Info(string.Format(AppResources.ResourceStrings.GetString(6044), this.LastErrorCode));
			stopwatch.Stop();
			AppLogger.TraceLog.Info(string.Format(AppResources.ResourceStrings.GetString(6196), stopwatch.Elapsed.TotalMilliseconds.ToString()));
			return text6;
		}

		public string CreateInvCipher(string buyerTaxCode, double amount, double taxRate, double taxAmount, string buyerInfo, string sellerTaxCode, byte[] extraData, InvoiceType invoiceType, object[] options, object[] reserved, int flags, out string cipher) {
			// Delegates to the main overload and returns ErrCode as its result.
			cipher = this.CreateInvCipher(buyerTaxCode, amount, taxRate, taxAmount, buyerInfo, sellerTaxCode, extraData, invoiceType, options, reserved);
			return this.ErrCode;
		}
	}
}
