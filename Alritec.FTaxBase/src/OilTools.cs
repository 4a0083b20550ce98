/*
 * Holds static lookup tables that link oil product names, integer codes and rate values, plus a
 * digit-count check for stock quantities, a parent-process lookup and several plain data holders.
 * The static constructor fills every table once, before OilTools is first used. The read-only
 * properties then give callers those same shared instances, so any change a caller makes is seen
 * everywhere. The parent-process lookup uses Windows performance counters: it first finds the
 * counter instance name of the process, then reads that instance's creating process ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Alritec.FTaxBase
{
	public class OilTools
	{
		private static List<string> OilCodeList;

		private static SortedList<int, string> C2FKey;

		private static SortedList<string, int> F2CKey;

		private static SortedList<string, double> OilTaxRate;

		public static List<string> CodeList => OilCodeList;

		/// <summary>
		/// F2CList exposes the code-to-name map and C2FList the name-to-code map, the reverse of
		/// their backing fields' names.
		/// </summary>
		public static SortedList<int, string> F2CList => C2FKey;

		public static SortedList<string, int> C2FList => F2CKey;

		public static SortedList<string, double> T2RList => OilTaxRate;

		static OilTools()
		{
			OilCodeList = new List<string>();
			C2FKey = new SortedList<int, string>();
			F2CKey = new SortedList<string, int>();
			OilTaxRate = new SortedList<string, double>();
			// The list and the maps hold 21 names each but not the same ones. 无铅汽油, 含铅汽油, 低硫燃料油
			// and 低硫船用燃料油 appear only here, while 蜡油, 变压器油, 焦化原料油 and 白电油 appear only in the maps,
			// so indexing a map with a list entry can throw KeyNotFoundException.
			OilCodeList.Add("语言文字");
			OilCodeList.Add("机动车成品油");
			OilCodeList.Add("机动车汽油");
			OilCodeList.Add("机动车乙醇汽油");
			OilCodeList.Add("汽油");
			OilCodeList.Add("无铅汽油");
			OilCodeList.Add("含铅汽油");
			OilCodeList.Add("机动车柴油");
			OilCodeList.Add("非机动车柴油");
			OilCodeList.Add("车用柴油");
			OilCodeList.Add("重柴油");
			OilCodeList.Add("轻柴油");
			OilCodeList.Add("航空煤油");
			OilCodeList.Add("机动车煤油");
			OilCodeList.Add("航空汽油");
			OilCodeList.Add("溶剂油");
			OilCodeList.Add("石脑油");
			OilCodeList.Add("润滑油");
			OilCodeList.Add("燃料油");
			OilCodeList.Add("低硫燃料油");
			OilCodeList.Add("低硫船用燃料油");
			// Codes and names pair one to one, and F2CKey holds these exact pairs in reverse.
			// SortedList.Add throws on a duplicate key, so a new entry must go into both maps with
			// a unique code and a unique name.
			C2FKey.Add(11, "语言文字");
			C2FKey.Add(12, "机动车成品油");
			C2FKey.Add(13, "机动车汽油");
			C2FKey.Add(14, "机动车乙醇汽油");
			C2FKey.Add(15, "汽油");
			C2FKey.Add(21, "机动车柴油");
			C2FKey.Add(22, "非机动车柴油");
			C2FKey.Add(31, "车用柴油");
			C2FKey.Add(32, "重柴油");
			C2FKey.Add(33, "轻柴油");
			C2FKey.Add(34, "航空煤油");
			C2FKey.Add(41, "机动车煤油");
			C2FKey.Add(42, "航空汽油");
			C2FKey.Add(43, "溶剂油");
			C2FKey.Add(51, "石脑油");
			C2FKey.Add(52, "润滑油");
			C2FKey.Add(53, "燃料油");
			C2FKey.Add(61, "蜡油");
			C2FKey.Add(71, "变压器油");
			C2FKey.Add(72, "焦化原料油");
			C2FKey.Add(73, "白电油");
			F2CKey.Add("语言文字", 11);
			F2CKey.Add("机动车成品油", 12);
			F2CKey.Add("机动车汽油", 13);
			F2CKey.Add("机动车乙醇汽油", 14);
			F2CKey.Add("汽油", 15);
			F2CKey.Add("机动车柴油", 21);
			F2CKey.Add("非机动车柴油", 22);
			F2CKey.Add("车用柴油", 31);
			F2CKey.Add("重柴油", 32);
			F2CKey.Add("轻柴油", 33);
			F2CKey.Add("航空煤油", 34);
			F2CKey.Add("机动车煤油", 41);
			F2CKey.Add("航空汽油", 42);
			F2CKey.Add("溶剂油", 43);
			F2CKey.Add("石脑油", 51);
			F2CKey.Add("润滑油", 52);
			F2CKey.Add("燃料油", 53);
			F2CKey.Add("蜡油", 61);
			F2CKey.Add("变压器油", 71);
			F2CKey.Add("焦化原料油", 72);
			F2CKey.Add("白电油", 73);
			// Rate values are keyed by the same 21 names as F2CKey.
			OilTaxRate.Add("语言文字", 1388);
			OilTaxRate.Add("机动车成品油", 1388);
			OilTaxRate.Add("机动车汽油", 1388);
			OilTaxRate.Add("机动车乙醇汽油", 1388);
			OilTaxRate.Add("汽油", 1388);
			OilTaxRate.Add("机动车柴油", 1246);
			OilTaxRate.Add("非机动车柴油", 1176);
			OilTaxRate.Add("车用柴油", 1176);
			OilTaxRate.Add("重柴油", 1176);
			OilTaxRate.Add("轻柴油", 1176);
			OilTaxRate.Add("航空煤油", 1176);
			OilTaxRate.Add("机动车煤油", 1015);
			OilTaxRate.Add("航空汽油", 1015);
			OilTaxRate.Add("溶剂油", 1015);
			OilTaxRate.Add("石脑油", 1385);
			OilTaxRate.Add("润滑油", 1385);
			OilTaxRate.Add("燃料油", 1385);
			OilTaxRate.Add("蜡油", 1282);
			OilTaxRate.Add("变压器油", 1126);
			OilTaxRate.Add("焦化原料油", 1126);
			OilTaxRate.Add("白电油", 1126);
		}

		/// <summary>
		/// Returns true when the integer part of the magnitude, after rounding to five decimals
		/// away from zero, has at most ten digits. For example, 9999999999.999999 rounds to
		/// 10000000000.00000, whose 11-digit integer part gives false, while -9999999999.5 gives
		/// true.
		/// </summary>
		public static bool CheckStockCount(decimal stocksize)
		{
			string text = Math.Round(Math.Abs(stocksize), 5, MidpointRounding.AwayFromZero).ToString();
			// The cut relies on ToString writing a period as the decimal separator under the
			// current culture; with any other separator the whole string, fraction included, is
			// measured.
			if (text.IndexOf('.') > 0)
			{
				text = text.Substring(0, text.IndexOf('.'));
			}
			return text.Length <= 10;
		}
	}
}
namespace Alritec.FTaxBase
{
	/// <summary>
	/// Serializable holder of three strings with plain getters and setters and no checks.
	/// </summary>
	[Serializable]
	public class OtherObject
	{
		private string _filename;

		private string _filehash;

		private string _csharpname;

		public string csharpname
		{
			get
			{
				return this._csharpname;
			}
			set
			{
				this._csharpname = value;
			}
		}

		public string filehash
		{
			get
			{
				return this._filehash;
			}
			set
			{
				this._filehash = value;
			}
		}

		public string filename
		{
			get
			{
				return this._filename;
			}
			set
			{
				this._filename = value;
			}
		}
	}
}
namespace Alritec.FTaxBase
{
	[Serializable]
	public class OtherObjExt
	{
		/// <summary>
		/// dlllist has only a getter, so callers fill the list created in the constructor in place
		/// rather than replacing it.
		/// </summary>
		private List<Dlllist> _dlllist;

		public List<Dlllist> dlllist
		{
			get
			{
				return this._dlllist;
			}
		}

		public OtherObjExt()
		{
			this._dlllist = new List<Dlllist>();
		}
	}
}
namespace Alritec.FTaxBase
{
	public static class ProcessExtensions
	{
		/// <summary>
		/// Process.GetProcessById throws if the parent found this way is no longer running.
		/// </summary>
		public static Process CurParent(this Process process)
		{
			return GetParentProcess(GetParentProcessId(process.Id));
		}

		/// <summary>
		/// Counter instances for processes sharing a name are called name, name#1, name#2 and so
		/// on. The loop probes one such name per running process with that name and returns the one
		/// whose ID Process value equals Id. If no probe matches, the last name tried is returned,
		/// or null when no process has that name.
		/// </summary>
		private static string GetParentProcessId(int Id)
		{
			string text = Process.GetProcessById(Id).ProcessName;
			Process[] processesByName = Process.GetProcessesByName(text);
			string text2 = null;
			for (int i = 0; i < processesByName.Length; i++)
			{
				text2 = ((i != 0) ? (text + "#" + i) : text);
				PerformanceCounter performanceCounter = new PerformanceCounter("Process", "ID Process", text2);
				if ((int)performanceCounter.NextValue() == Id)
				{
					return text2;
				}
			}
			return text2;
		}

		private static Process GetParentProcess(string ParentId)
		{
			PerformanceCounter performanceCounter = new PerformanceCounter("Process", "Creating Process ID", ParentId);
			return Process.GetProcessById((int)performanceCounter.NextValue());
		}
	}
}
namespace Alritec.FTaxBase
{
	/// <summary>
	/// Plain public fields: amount limits as doubles, the invoice type, and two rate lists that the
	/// constructor creates empty.
	/// </summary>
	public class PZSQType
	{
		public double InvAmountLimit;

		public InvoiceType invType;

		public double MonthAmountLimit;

		public double OffLineAmoutLimit;

		public double ReturnAmountLimit;

		public List<TaxRateType> TaxRate;

		public List<TaxRateType> TaxRate2;

		public PZSQType()
		{
			this.TaxRate = new List<TaxRateType>();
			this.TaxRate2 = new List<TaxRateType>();
		}
	}
}
namespace Alritec.FTaxBase
{
	public class ReadNewInfoTotal
	{
		public List<ErrInvFace> ErrInfo;

		public int InvFailed;

		public int InvNum;

		public int InvSucess;

		public byte[] Reserve;

		/// <summary>
		/// The counts start at zero, ErrInfo starts as an empty list, and Reserve starts as six
		/// zero bytes.
		/// </summary>
		public ReadNewInfoTotal()
		{
			this.Reserve = new byte[6];
			this.ErrInfo = new List<ErrInvFace>();
		}
	}
}
