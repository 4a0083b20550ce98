/*
 * Drives a tax control card through one shared TaxCard instance per process, which CreateInstance
 * makes on first use. Most methods put string parameters into a packet with BuildCommandPacket,
 * send it through ExecuteCardCommand or ExecuteSecureCommand, store the status in LastErrorCode
 * and read results from fixed offsets of the reply buffer. The allotment methods call
 * WebInvStockAPI.jsk_operate_r directly with SlotIndex and DeviceCode. Several methods return a
 * status text made of two resource strings with LastErrorCode between them, so callers must read
 * LastErrorCode or parse that text to detect failure.
 */
using AppLogger;
using AppResources;
using CardDriverApi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Alritec.FTaxBase
{
	public partial class TaxCard
	{
		private static bool isFirstRun;

		private bool aisionKeyVerified;

		private bool isBusy;

		private bool isCardReady;

		internal bool IsAuthorized;

		private bool IsCertMatched;

		private bool IsBlocked;

		private bool cardInfoFlagged;

		private bool cardDateExpired;

		private bool isTimerEnabled;

		private bool IsOpened;

		private bool OpenPending;

		private bool isDirty;

		private static byte[] assemblyHash;

		private static byte[] defaultIvBytes;

		/// <summary>
		/// Reply buffer shared by several commands; each call that uses it overwrites what the
		/// previous call left there, so decode it before sending another command.
		/// </summary>
		private byte[] responseBuffer;

		private TaxCardManager cardDriver;

		private CardDriver cardSession;

		private static SharedState knownCertificates;

		private static SharedState pendingCertificates;

		private static SharedState certificateStore;

		private CTaxCardMode cardMode;

		private CTaxCardType cardType;

		private CustomMsgBox customMsgBoxHandler;

		private DateTime CertStartDate;

		private DateTime CertEndDate;

		private DateTime lastWriteTime;

		private DateTime lastReadTime;

		private DateTime LastCheckDate;

		private DateTime cardClockTime;

		private DateTime CardClock;

		private DateTime lastInvAllotTime;

		private Dictionary<string, string> extendedParams;

		private ECardType eCardType;

		private EventHandler cardRestarted;

		private GetInvQryNo invQueryHandler;

		/// <summary>
		/// IntPtr.Zero means no signing device is open; CloseDevice clears it only after a
		/// successful close.
		/// </summary>
		private IntPtr SignHandle;

		private int callCount;

		private int retryCount;

		private int LastRepCode;

		private int SlotIndex;

		private int LastInvCode;

		/// <summary>
		/// Status of the most recent card or device call; 0 means success, and most command methods
		/// here overwrite it.
		/// </summary>
		internal int LastErrorCode;

		internal int BufferLength;

		private int PreviousErrorCode;

		private InvCodeNum currentInvCode;

		private InvoiceType currentInvoiceType;

		private InvSQInfo QuotaInfo;

		private List<InvVolumeApp> InvStock;

		private List<string> pendingItems;

		private long lastInvoiceNo;

		private long invCountBase;

		private long offlineInvCount;

		/// <summary>
		/// Guards only the creation of sharedInstance in CreateInstance.
		/// </summary>
		private static readonly object createLock;

		private static readonly object cacheLock;

		/// <summary>
		/// Serialises clock setting and the card restart that follows it in AutoSetTaxClock.
		/// </summary>
		private static readonly object syncLock;

		private static OilInventory cachedOilInventory;

		private SQXXLIST InventoryOptions;

		private StringBuilder logBuilder;

		private static string cachedSerial;

		private string SignServerType;

		private string serialNo;

		private string cardNo;

		private string taxId;

		private string companyName;

		private string auxiliaryCode;

		private string rawInvoiceInfo;

		private string lastCipherVersion;

		private string adminPin;

		private string cardNumber;

		private string signature;

		private string invoiceTitle;

		private string sellerAddress;

		private string sellerBank;

		private string sellerPhone;

		private string buyerName;

		private string buyerTaxId;

		private string buyerAddress;

		private string RegisteredTaxCode;

		private string NormalLimitText;

		private string SpecialLimitText;

		private string VolTicketLimitText;

		private string ServerAddress;

		private string ElectronicLimitText;

		private string TransportLimitText;

		private string VehicleSalesLimitText;

		private string CurrentInvCode;

		private string volumeNo;

		private string startNo;

		private string endNo;

		private string CurrentTaxNumber;

		private string pubKeyHex;

		private string DeviceCode;

		private string xmlPath;

		/// <summary>
		/// Process-wide instance returned by CreateInstance; null until the first call.
		/// </summary>
		private static TaxCard sharedInstance;

		private TaxRateAuthorize taxRateAuth;

		private TaxRateAuthorize taxRateAuthBackup;

		private TaxStateInfo stateInfo;

		private ulong[] bitmapFlags;

		private WriteInvVolumn InvVolumeWritten;

		private string lastMessage;

		private List<string> pendingMessages;

		/// <summary>
		/// Runs once per process, before any static member is used, so the locks and the three
		/// SharedState stores exist before any instance is created.
		/// </summary>
		static TaxCard()
		{
			isFirstRun = true;
			cachedSerial = string.Empty;
			cachedOilInventory = null;
			knownCertificates = new SharedState();
			pendingCertificates = new SharedState();
			certificateStore = new SharedState();
			createLock = new object();
			cacheLock = new object();
			syncLock = new object();
			sharedInstance = null;
		}

		/// <summary>
		/// The native libraries are loaded on the first call to each import, so a missing DLL shows
		/// up only when that method is called.
		/// </summary>
		[DllImport("CertSecurity.dll")]
		public static extern int ChangeCertPwd(string oldPassword, string newPassword);

		[DllImport("AddedRealTax.dll")]
		private static extern int CheckAlritecKey(string key, ushort length, ref byte result);

		[DllImport("user32.dll")]
		private static extern IntPtr FindWindow(string className, string windowName);

		[DllImport("user32.dll")]
		private static extern IntPtr GetWindowLong(IntPtr hWnd, int index);

		/// <summary>
		/// Arguments are passed to QueryTaxRepCommInfo as year, month, the reverse of this method's
		/// order. Only the first InvType 0 row counts: amount is InvAmount minus NavInvAmount, e.g.
		/// 1000 - 200 = 800. An empty list or an exception returns "". A non-empty list with no
		/// InvType 0 row formats zeros.
		/// </summary>
		public string AcqMonthTax(int month, int year)
		{
			string result = "";
			double num = 0.0;
			double num2 = 0.0;
			try
			{
				List<TaxRepCommInfo> list = QueryTaxRepCommInfo(year, month);
				if (list.Count > 0)
				{
					using (List<TaxRepCommInfo>.Enumerator enumerator = list.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							TaxRepCommInfo current = enumerator.Current;
							if (current.InvType == 0)
							{
								num = current.InvAmount - current.NavInvAmount;
								num2 = current.InvTaxAmount - current.NavInvTaxAmount;
								break;
							}
						}
					}
					result = string.Format(Strings.Get(4496), num, num2);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(string.Format(Strings.Get(4514), year, month, ex));
			}
			return result;
		}

		/// <summary>
		/// Decodes only if the query returns 0 and the card type is ctCIIC or later; otherwise
		/// returns an empty TaxStatisData.
		/// </summary>
		public TaxStatisData AcqTaxHistStaticsInfo(int year, int month)
		{
			TaxStatisData result = new TaxStatisData();
			RetCode = QueryHistStatistics(year, month);
			if (RetCode == 0 && cardType >= CTaxCardType.ctCIIC)
			{
				// The reply holds 8 records of 121 bytes each: a type byte, ten 4-byte counters at
				// offsets 1 to 40, then four 20-byte numeric text fields at offsets 41 to 120.
				// Record 2, for example, starts at byte 242.
				for (int i = 0; i < 8; i++)
				{
					ushort num = Convert.ToUInt16(responseBuffer[i * 121]);
					// Only the listed type codes are decoded. Other codes, and codes for which
					// InvTypeStatData returns null, leave their record untouched.
					switch (num)
					{
					case 0:
					case 2:
					case 11:
					case 12:
					case 41:
					case 42:
					case 51:
						break;
					default:
						continue;
					}
					InvAmountTaxStati invAmountTaxStati = result.InvTypeStatData(num);
					if (invAmountTaxStati == null)
					{
						continue;
					}
					// Counters are read with BitConverter, so they use the host byte order.
					invAmountTaxStati.PeriodEarlyStockNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1);
					invAmountTaxStati.BuyNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 4);
					invAmountTaxStati.PeriodEndStockNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 8);
					invAmountTaxStati.ReturnInvNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 12);
					invAmountTaxStati.AllotInvNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 16);
					invAmountTaxStati.ReclaimStockNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 20);
					invAmountTaxStati.PlusInvoiceNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 24);
					invAmountTaxStati.PlusInvWasteNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 28);
					invAmountTaxStati.NegativeInvoiceNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 32);
					invAmountTaxStati.NegativeInvWasteNum = BitConverter.ToUInt32(responseBuffer, i * 121 + 1 + 36);
					Logger.Info(string.Format(Strings.Get(4568), num, invAmountTaxStati.PeriodEarlyStockNum, invAmountTaxStati.BuyNum, invAmountTaxStati.PeriodEndStockNum, invAmountTaxStati.ReturnInvNum, invAmountTaxStati.AllotInvNum, invAmountTaxStati.ReclaimStockNum));
					invAmountTaxStati.Total.XXZSJE = Convert.ToDouble(CommonTool.GetStringFromBuffer(responseBuffer, i * 121 + 1 + 40, 20));
					invAmountTaxStati.Total.XXZSSE = Convert.ToDouble(CommonTool.GetStringFromBuffer(responseBuffer, i * 121 + 1 + 60, 20));
					invAmountTaxStati.Total.XXFSJE = Convert.ToDouble(CommonTool.GetStringFromBuffer(responseBuffer, i * 121 + 1 + 80, 20));
					invAmountTaxStati.Total.XXFSSE = Convert.ToDouble(CommonTool.GetStringFromBuffer(responseBuffer, i * 121 + 1 + 100, 20));
					// Net figures are the positive minus the negative totals, e.g. XXZSJE 500 and
					// XXFSJE 120 give SJXSJE 380.
					invAmountTaxStati.Total.SJXSJE = invAmountTaxStati.Total.XXZSJE - invAmountTaxStati.Total.XXFSJE;
					invAmountTaxStati.Total.SJXXSE = invAmountTaxStati.Total.XXZSSE - invAmountTaxStati.Total.XXFSSE;
					Logger.Info(string.Format(Strings.Get(4702), num, invAmountTaxStati.Total.XXZSJE, invAmountTaxStati.Total.XXZSSE, invAmountTaxStati.Total.XXFSJE, invAmountTaxStati.Total.XXFSSE, invAmountTaxStati.Total.SJXSJE, invAmountTaxStati.Total.SJXXSE));
				}
			}
			return result;
		}

		/// <summary>
		/// Operation 35 passes allotment data received from another device to this card. The
		/// 100-byte output is discarded, and a null allotData throws at .Length.
		/// </summary>
		public string AllotInvFromMainDev(byte[] allotData)
		{
			ushort pUnLen = 100;
			byte[] pOutData = new byte[100];
			LastErrorCode = WebInvStockAPI.jsk_operate_r(35, 0, (short)SlotIndex, DeviceCode, allotData, (ushort)allotData.Length, pOutData, ref pUnLen);
			return Strings.Get(4840) + LastErrorCode + Strings.Get(4852);
		}

		public string AllotInvToSubDev(InvoiceType invoiceType, string invoiceCode, int startNumber, int count, out byte[] allotData)
		{
			ushort pUnLen = 100;
			// Request layout: bytes 0-3 hold the start number, 4-19 the encoded invoice code,
			// 20-21 the count and 22 the invoice type. Code bytes past 16 are overwritten by the
			// count, and more than 19 throw ArgumentException.
			byte[] array = new byte[23];
			byte[] bytes = BitConverter.GetBytes((uint)startNumber);
			bytes.CopyTo(array, 0);
			byte[] bytes2 = Encoding.GetEncoding(Strings.Get(1336)).GetBytes(invoiceCode);
			bytes2.CopyTo(array, 4);
			// The count is cast to ushort, so 70000 becomes 4464.
			byte[] bytes3 = BitConverter.GetBytes((ushort)count);
			bytes3.CopyTo(array, 20);
			array[22] = Convert.ToByte(invoiceType);
			byte[] pOutData = new byte[100];
			LastErrorCode = WebInvStockAPI.jsk_operate_r(34, 0, (short)SlotIndex, DeviceCode, array, 23, pOutData, ref pUnLen);
			// On success allotData holds the first pUnLen bytes of the reply; on failure it is a
			// 1-byte array.
			if (LastErrorCode == 0)
			{
				allotData = new byte[pUnLen];
				Array.Copy(pOutData, 0, allotData, 0, pUnLen);
			}
			else
			{
				byte[] array2 = new byte[1];
				allotData = array2;
			}
			return Strings.Get(4840) + LastErrorCode + Strings.Get(4862);
		}

		public byte[] ApplyRemoteResetBSP()
		{
			byte[] result = null;
			List<string> list = new List<string>();
			// The buffer is both input and output. Two marker bytes go in before the secure call,
			// and on success the 8 bytes from offset 2 are returned, so PacketSize must be at
			// least 10. Failure returns null.
			byte[] array = new byte[PacketSize];
			list.Add(Strings.Get(4872));
			list.Add(Strings.Get(4878));
			byte[] commandBytes = BuildCommandPacket(21, 0, list);
			array[0] = 83;
			array[1] = 81;
			LastErrorCode = ExecuteSecureCommand(commandBytes, array);
			if (LastErrorCode == 0)
			{
				result = new byte[8];
				Array.Copy(array, 2, result, 0, 8);
			}
			return result;
		}

		/// <summary>
		/// Same exchange as ApplyRemoteResetBSP; only the first parameter string differs.
		/// </summary>
		public byte[] ApplyRemoteResetTaxCard()
		{
			byte[] result = null;
			List<string> list = new List<string>();
			byte[] array = new byte[PacketSize];
			list.Add(Strings.Get(4884));
			list.Add(Strings.Get(4878));
			byte[] commandBytes = BuildCommandPacket(21, 0, list);
			array[0] = 83;
			array[1] = 81;
			LastErrorCode = ExecuteSecureCommand(commandBytes, array);
			if (LastErrorCode == 0)
			{
				result = new byte[8];
				Array.Copy(array, 2, result, 0, 8);
			}
			return result;
		}

		public int AutoSetTaxClock(DateTime clock)
		{
			int num = -1;
			try
			{
				MessageShow.MsgWait(Strings.Get(4890));
				List<string> list = new List<string>();
				// The year is sent as two digits (2024 gives "24"), followed by month, day, a
				// fixed resource string, hour, minute and second.
				list.Add((clock.Year % 100).ToString());
				list.Add(clock.Month.ToString());
				list.Add(clock.Day.ToString());
				list.Add(Strings.Get(4922));
				list.Add(clock.Hour.ToString());
				list.Add(clock.Minute.ToString());
				list.Add(clock.Second.ToString());
				bool lockTaken = false;
				try
				{
					Monitor.Enter(syncLock, ref lockTaken);
					byte[] commandBytes = BuildCommandPacket(18, 0, list);
					num = ExecuteCardCommand(commandBytes, responseBuffer);
					Logger.Info(Strings.Get(4928) + num.ToString());
					// Statuses 0 and 510 both count as a completed set and trigger a card restart.
					// If the restart fails the result becomes 706; otherwise the original 0 or 510
					// is returned.
					if (num == 0 || num == 510)
					{
						int num2 = num;
						num = ReStartTaxCard();
						if (num != 0)
						{
							Logger.Info(Strings.Get(4964) + num + Strings.Get(4984));
							num = 706;
						}
						else
						{
							num = num2;
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncLock);
					}
				}
				MessageShow.MsgWait();
			}
			catch (Exception ex)
			{
				Logger.Error(ex.ToString());
			}
			finally
			{
				// The parameterless MsgWait closes the wait message. Calling it in finally closes
				// the message even after an exception, in which case the result stays -1 if the
				// command never ran.
				MessageShow.MsgWait();
			}
			return num;
		}

		public void BakFileForHighDev()
		{
			byte[] commandBytes = BuildCommandPacket(31, 0, new List<string>
			{
				Strings.Get(5030)
			});
			// Only LastErrorCode reports the outcome; the reply is left in responseBuffer.
			LastErrorCode = ExecuteCardCommand(commandBytes, responseBuffer);
		}

		public Dictionary<string, object> BusinessProcess(Dictionary<string, string> parameters)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			return result;
		}

		/// <summary>
		/// The out values stay false and 0 unless the command succeeds. Even on success, canWrite
		/// is true only when reply byte 8 is 0; available then comes from bytes 4-7.
		/// </summary>
		public string CanWriteInvCount(InvoiceType invoiceType, int count, out bool canWrite, out long available)
		{
			canWrite = false;
			available = 0L;
			List<string> list = new List<string>();
			list.Clear();
			list.Add(Strings.Get(5036));
			list.Add(Strings.Get(5030));
			list.Add(((int)invoiceType).ToString());
			list.Add(count.ToString());
			byte[] commandBytes = BuildCommandPacket(29, 0, list);
			LastErrorCode = ExecuteCardCommand(commandBytes, responseBuffer);
			Logger.Info(string.Format(Strings.Get(5042), LastErrorCode));
			if (LastErrorCode == 0)
			{
				Logger.Info(string.Format(Strings.Get(5092), BitConverter.ToString(responseBuffer, 0, 10)));
				if (responseBuffer[8] == 0)
				{
					canWrite = true;
					available = BitConverter.ToUInt32(responseBuffer, 4);
				}
				Logger.Info(string.Format(Strings.Get(5142), canWrite, available));
			}
			return Strings.Get(4840) + LastErrorCode + Strings.Get(5228);
		}

		/// <summary>
		/// True exactly when the command status is 0; no reply bytes are read.
		/// </summary>
		public bool CheckConfirmBSP()
		{
			bool result = false;
			List<string> list = new List<string>();
			list.Clear();
			list.Add(Strings.Get(5238));
			list.Add(Strings.Get(5030));
			byte[] commandBytes = BuildCommandPacket(21, 0, list);
			LastErrorCode = ExecuteCardCommand(commandBytes, responseBuffer);
			if (LastErrorCode == 0)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// The reply is discarded. The command packet is logged as text in the encoding named by
		/// the resource string.
		/// </summary>
		public void CheckInOutBSP()
		{
			List<string> list = new List<string>();
			byte[] pOutData = new byte[PacketSize];
			list.Clear();
			list.Add(Strings.Get(5244));
			list.Add(Strings.Get(5030));
			byte[] commandBytes = BuildCommandPacket(21, 0, list);
			LastErrorCode = ExecuteCardCommand(commandBytes, pOutData);
			Logger.Info(Strings.Get(5250) + Encoding.GetEncoding(Strings.Get(1336)).GetString(commandBytes));
		}

		public bool CheckIsOilCode(string code)
		{
			return OilTools.C2FList.ContainsKey(code);
		}

		public bool CheckIsSelf()
		{
			List<string> list = new List<string>();
			list.Clear();
			list.Add(Strings.Get(5264));
			list.Add(Strings.Get(5030));
			byte[] commandBytes = BuildCommandPacket(21, 0, list);
			// Byte 2 of the reply encodes both a compression code and a machine number. The result
			// is true only when both decode and match this instance's CompressCode and Machine.
			byte[] array = new byte[71680];
			LastErrorCode = ExecuteCardCommand(commandBytes, array);
			if (LastErrorCode != 0)
			{
				return false;
			}
			string text = CardInfoReader.GetCompressCode(array[2]);
			int num = CardInfoReader.GetMachine(array[2]);
			if (!string.IsNullOrEmpty(text) && num != -1)
			{
				return text == CompressCode && num == Machine;
			}
			return false;
		}

		public byte[] CheckRegCode(byte[] regData)
		{
			Logger.Debug(Strings.Get(5270));
			// Without a card in mode tcmHave, the card is not contacted and the 16 bytes 0 to 15
			// are returned.
			if (cardMode != CTaxCardMode.tcmHave)
			{
				byte[] array = new byte[16];
				for (int i = 0; i < 16; i++)
				{
					array[i] = (byte)i;
				}
				return array;
			}
			List<string> list = new List<string>();
			byte[] array2 = new byte[71680];
			list.Add(Strings.Get(5344));
			list.Add(regData.Length.ToString());
			byte[] commandBytes = BuildCommandPacket(21, 0, list);
			// regData is copied to the start of the buffer, which also receives the reply: a
			// 2-byte length, then that many bytes, e.g. a length of 16 returns bytes 2 to 17. Any
			// other outcome returns a 1-byte array.
			regData.CopyTo(array2, 0);
			LastErrorCode = ExecuteSecureCommand(commandBytes, array2);
			if (RetCode == 0)
			{
				int num = BitConverter.ToUInt16(array2, 0);
				byte[] subArray = CommonTool.GetSubArray(array2, 2, num);
				Logger.Debug(string.Format(Strings.Get(5350), num.ToString(), BitConverter.ToString(subArray)));
				return subArray;
			}
			return new byte[1];
		}

		public string CheckRegCode(byte[] regData, out byte[] result, int mode = 0)
		{
			// Delegates to the byte-array overload and reports its status as ErrCode text.
			result = CheckRegCode(regData);
			return ErrCode;
		}

		public bool CheckStock(string oilCode, string quantity)
		{
			OilInventory oilInventory = SearchOilInventory();
			decimal expectedStock;
			// Expected stock is the current stock for the code, if any, plus the quantity, e.g.
			// 120.5 + 30 = 150.5. decimal.Parse throws on non-numeric text and follows the current
			// culture.
			if (oilInventory[oilCode] == null)
			{
				expectedStock = decimal.Parse(quantity);
			}
			else
			{
				expectedStock = oilInventory[oilCode].Value + decimal.Parse(quantity);
			}
			return OilTools.CheckStockCount(expectedStock);
		}

		public void ClearInvStore()
		{
			List<string> list = new List<string>();
			byte[] pOutData = new byte[PacketSize];
			list.Clear();
			list.Add(Strings.Get(5384));
			list.Add(Strings.Get(5030));
			// Command 4; the reply buffer is discarded and only LastErrorCode shows the outcome.
			byte[] commandBytes = BuildCommandPacket(4, 0, list);
			LastErrorCode = ExecuteCardCommand(commandBytes, pOutData);
		}

		public void CloseDevice()
		{
			// With no open handle this is a no-op that reports status 0.
			if (SignHandle == IntPtr.Zero)
			{
				LastErrorCode = 0;
				return;
			}
			ISignAPI signApi;
			// SignAPI is used only when the upper-cased SignServerType equals the resource string;
			// any other value selects SignSvrAPI.
			if (SignServerType.ToUpper() != Strings.Get(4198))
			{
				signApi = new SignSvrAPI();
			}
			else
			{
				signApi = new SignAPI();
			}
			int result = signApi.CloseDevice(SignHandle);
			// A failed close keeps the handle, so a later CloseDevice can try again.
			if (result != 0)
			{
				LastErrorCode = 0;
			}
			else
			{
				SignHandle = IntPtr.Zero;
			}
		}

		public static TaxCard CreateInstance(CTaxCardType taxCardType)
		{
			// Double-checked locking: the second null test under the lock stops two threads from
			// both creating an instance. taxCardType matters only on the first call, and later
			// calls return the existing instance whatever type they pass.
			if (sharedInstance == null)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(createLock, ref lockTaken);
					if (sharedInstance == null)
					{
						sharedInstance = new TaxCard(taxCardType);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(createLock);
					}
				}
			}
			return sharedInstance;
		}
	}
}
