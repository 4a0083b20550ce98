using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Alritec.FTaxBase
{
    /// <summary>Whether a card is present (tcmHave), absent, simulated, or served by a server (Fwq).</summary>
    public enum CTaxCardMode { tcmNone, tcmHave, tcmSimulate, Fwq }

    /// <summary>The driver state of the card (GetDrvState).</summary>
    public enum DrvState { dsClose, dsOpen, dsInvAllot, dsInvReturn }

    /// <summary>The card hardware (GetCardType, cmd 23); Hainan and SKYP_BOHC are names Alritec.Fwkp.BusinessObject uses.</summary>
    public enum ECardType { ectDefault, ectOldBulky, ectSK, ectNewBulky, Hainan, SKYP_BOHC }

    /// <summary>
    /// Success has the same value as irSuccess, so comparing with either name gives the same
    /// result. ToString of that value may print either name.
    /// </summary>
    public enum InvResult { irSuccess, irFault, irWaste, Success = irSuccess }

    public enum RepResult { rrSuccess, rrFault, rrNextCard }

    public enum SetPWResult { success, oldPwError }

    public enum ExtInvType { }

    public delegate void WriteInvVolumn(InvVolumeApp app);

    public delegate int GetInvQryNo(string invCode, uint invNo);

    /// <summary>The next invoice to issue: type code (invoice code) and number (GetCurrentInvCode).</summary>
    public struct InvCodeNum
    {
        public string InvTypeCode;
        public string InvNum;
        public string EndNum;
    }

    /// <summary>What CreateInvoice/CreateInvCipher read back from the card.</summary>
    public struct InvoiceResult
    {
        public string InvCipher;
        public DateTime InvDate;
        public string CipherVersion;
        public string InvVerify;
        public byte RapPeriod;
        public string InvIndex;
        public string InvSeqNo;
        public InvResult InvResultEnum;
        public ulong KeyFlagNo;
        public int InvQryNo;
    }

    public struct InvSimpleDetail
    {
        public string TypeCode;
        public uint InvNo;
        public string Index;
        public DateTime OffTime;
    }

    public struct TaxReportResult
    {
        public string NewOldFlag;
        public string CurPeriod;
        public string Period;
        public string ReportDate;
    }

    public struct OfflineInvAmount
    {
        public double InvAmount;
        public double InvTotalAmount;
    }

    public struct ClearCardInfo
    {
        public byte InvKind;
        public byte InvPeriod;
        public string CSTime;
    }

    /// <summary>An invoice volume held on a main or sub machine (NInv*/NRetInv*).</summary>
    public class UnlockInvoice
    {
        public byte Kind;
        public string TypeCode;
        public string Number;
        public int Count;
        public ushort Machine;
        public byte[] Buffer;
    }

    /// <summary>One invoice as the card keeps it (GetInvDetail, QueryInvInfo).</summary>
    public class InvDetail
    {
        public byte InvType;
        public string TypeCode;
        public uint InvNo;
        public DateTime Date;
        public double Amount;
        public double Tax;
        public double TaxClass;
        public bool CancelFlag;
        public string Index;
        public string InvSqeNo;
        public DateTime WasteTime;
        public byte[] SignBuffer;
        public string OldInvNo;
        public int InvRepPeriod;
        public ulong KeyFlagNo;
        /// <summary>
        /// This is a long here, while InvoiceResult.InvQryNo and the GetInvQryNo delegate use int.
        /// </summary>
        public long InvQryNo;
        public byte[] OldTypeCode;
    }

    public class OilInventoryItem
    {
        public string Code;
        public decimal Value;

        /// <summary>
        /// The value is parsed with the invariant culture, so "1.5" is accepted while "1,5", "" or
        /// "abc" throw a FormatException. That exception escapes the OilInventory constructor as
        /// well.
        /// </summary>
        public OilInventoryItem(string code, string value)
        {
            Code = code;
            Value = decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public string GetKey()
        {
            return Code;
        }
    }

    /// <summary>
    /// The oil stock kept on the card: the text "SLLSH;code=value;code=value..." (UTF-8), ended
    /// by the end of the data, a zero or an erased (0xFF) byte.
    /// </summary>
    public class OilInventory
    {
        public string SLLSH = "";
        public List<OilInventoryItem> OilStock = new List<OilInventoryItem>();

        /// <summary>
        /// A null array leaves SLLSH empty and OilStock empty. An empty array gives the same
        /// result, because splitting "" yields one empty part.
        /// </summary>
        public OilInventory(byte[] data)
        {
            if (data == null)
            {
                return;
            }
            // Scanning for 0 or 0xFF cannot cut a character, since 0xFF never occurs in UTF-8 text
            // and 0 never occurs inside a multi-byte sequence. For example, "S1;A=1.5" followed by
            // 0xFF 0xFF decodes as "S1;A=1.5".
            int end = 0;
            while (end < data.Length && data[end] != 0 && data[end] != 0xFF)
            {
                end++;
            }
            string[] parts = Encoding.UTF8.GetString(data, 0, end).Split(';');
            // The first part is always SLLSH, even when it is empty or the text holds no ';'.
            // "S1;A=1.5;B=2" gives SLLSH "S1" and the items A=1.5 and B=2.
            SLLSH = parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                int eq = parts[i].IndexOf('=');
                // Parts with no '=', or with '=' first (an empty code), are skipped. A part is
                // split at its first '=', so "A=1=2" has code "A" and value "1=2", which the parse
                // then rejects.
                if (eq > 0)
                {
                    OilStock.Add(new OilInventoryItem(parts[i].Substring(0, eq), parts[i].Substring(eq + 1)));
                }
            }
        }

        /// <summary>
        /// Codes are compared exactly and case-sensitively. Null is returned when no item matches,
        /// and the first item is returned when a code appears twice.
        /// </summary>
        public OilInventoryItem this[string key]
        {
            get { return OilStock.Find(item => item.GetKey() == key); }
        }

        public void Reset()
        {
            SLLSH = "";
        }

        /// <summary>
        /// Codes must not contain ';' or '=', and SLLSH must not contain ';', or reading these
        /// bytes back splits them differently. No 0 terminator is written, because the reader also
        /// stops at the end of the data.
        /// </summary>
        public byte[] ToBytes()
        {
            StringBuilder text = new StringBuilder(SLLSH);
            foreach (OilInventoryItem item in OilStock)
            {
                // The invariant culture writes '.' as the separator and keeps the decimal's scale,
                // so 1.50 is written as "1.50" and reads back equal.
                text.Append(';').Append(item.Code).Append('=').Append(item.Value.ToString(CultureInfo.InvariantCulture));
            }
            return Encoding.UTF8.GetBytes(text.ToString());
        }
    }

    /// <summary>An invoice volume in the card's stock (ParseInvStock).</summary>
    public class InvVolumeApp
    {
        public byte InvType;
        public string TypeCode;
        public uint HeadCode;
        public uint Number;
    }

    public class AmountTax
    {
        public double XXZSJE;
        public double XXZFJE;
        public double XXFSJE;
        public double XXFFJE;
        public double XXZSSE;
        public double XXZFSE;
        public double XXFSSE;
        public double XXFFSE;
        public double SJXSJE;
        public double SJXXSE;
    }

    /// <summary>Counts and amounts of one invoice type in a period.</summary>
    public class InvAmountTaxStati
    {
        public ushort InvType;
        public string InvTypeStr;
        public uint PeriodEarlyStockNum;
        public uint BuyNum;
        public uint PeriodEndStockNum;
        public uint ReturnInvNum;
        public uint AllotInvNum;
        public uint ReclaimStockNum;
        public uint PlusInvoiceNum;
        public uint PlusInvWasteNum;
        public uint NegativeInvoiceNum;
        public uint NegativeInvWasteNum;
        /// <summary>
        /// Every AmountTax is created with the object, so none of these fields is null after
        /// construction.
        /// </summary>
        public AmountTax AmountTax_0 = new AmountTax();
        public AmountTax AmountTax_1 = new AmountTax();
        public AmountTax AmountTax_2 = new AmountTax();
        public AmountTax AmountTax_3 = new AmountTax();
        public AmountTax AmountTax_4 = new AmountTax();
        public AmountTax TaxClass0 = new AmountTax();
        public AmountTax TaxClass3 = new AmountTax();
        public AmountTax TaxClass4 = new AmountTax();
        public AmountTax TaxClass5 = new AmountTax();
        public AmountTax TaxClass6 = new AmountTax();
        public AmountTax TaxClass9 = new AmountTax();
        public AmountTax TaxClassOther = new AmountTax();
        public AmountTax Total = new AmountTax();

        public InvAmountTaxStati(ushort invType)
        {
            InvType = invType;
            // Uses the plain decimal form without padding, so 2 becomes "2" and not "02".
            InvTypeStr = invType.ToString();
        }
    }

    /// <summary>The statistics of the invoice types the card reports (0, 2, 11, 12, 41, 42, 51).</summary>
    public class TaxStatisData
    {
        /// <summary>
        /// This order fixes the indexer, so index 0 is type 0 and index 6 is type 51. Count is
        /// always 7.
        /// </summary>
        private static readonly ushort[] types = { 0, 2, 11, 12, 41, 42, 51 };
        private readonly List<InvAmountTaxStati> items = new List<InvAmountTaxStati>();

        public TaxStatisData()
        {
            foreach (ushort type in types)
            {
                items.Add(new InvAmountTaxStati(type));
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public InvAmountTaxStati this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Returns null for a type not in the list, for example 4.
        /// </summary>
        public InvAmountTaxStati InvTypeStatData(int invType)
        {
            return items.Find(item => item.InvType == invType);
        }
    }

    public class TaxRateType
    {
        public string Sm;
        public double Rate;
    }

    public class TaxRateAuthorize
    {
        public List<double> TaxRateTax = new List<double>();
        public List<double> TaxRateNoTax = new List<double>();
    }

    public class InvoiceAmountType
    {
        public string InvType;
        public string KPMoney;
        public string TPMoney;
    }

    /// <summary>One invoice volume as the card reports it (InvRead).</summary>
    public class InvVolumeFace
    {
        public byte Type;
        public string InvCode;
        public uint InvNo;
        public uint Count;
        public int Remain;
        public uint InvLimit;
        public byte Flag;
        public ushort BuyMonth;
        public ushort BuyDay;
        public ushort BuyHour;
        public ushort BuyMinute;
    }

    public class InvReadReValue
    {
        public ReadNewInfoTotal NoReadInvStock;
        public List<InvVolumeApp> ReadNewInvStock;
    }

    public class ErrInvFace
    {
        public byte Type;
        public ushort ErrNo;
        public string InvCode;
        public uint InvNo;
        public int Count;
        public byte[] Reserve = new byte[6];
    }

    /// <summary>The state of one invoice type (reporting/lock dates and flags); a value, as ParseCardInfo fills default(InvTypeInfo).</summary>
    public struct InvTypeInfo
    {
        public byte InvType;
        public byte IsRepTime;
        public byte IsLockTime;
        public byte ICRepInfo;
        public byte ICRepDone;
        public byte ICBuyInv;
        public byte ICRetInv;
        public byte Reserve;
        public byte JSPRepInfo;
        public byte JSPRepDone;
        public byte JSPBuyInv;
        public byte JSPRetInv;
        public string LastRepDate;
        public string LockedDate;
        public string NextRepDate;
    }

    /// <summary>The card's state (ReadTaxState, cmd 16, and ParseCardInfo).</summary>
    public class TaxStateInfo
    {
        public string TaxCode = "";
        public string DriverVersion = "";
        public string CompanyAuth = "";
        public long InvLimit;
        public ushort IsInvEmpty;
        public ushort IsRepReached;
        public ushort IsLockReached;
        public ushort IsMainMachine;
        public ushort IsWithChild;
        public ushort MachineNumber;
        public ushort LockedDays;
        public ushort TutorialFlag;
        public int BigAmountInvCount;
        public ushort ICCapacity;
        public ushort ICCardNo;
        public ushort ICBuyInv;
        public ushort ICRepInfo;
        public ushort ICRetInv;
        public ushort ICAuthInfo;
        public ushort ICRepDone;
        public ushort ICInvSegm;
        public ushort MajorVersion;
        public ushort MinorVersion;
        public ushort IsTBEnable;
        public ushort TBCardNo;
        public ushort TBBuyInv;
        public ushort TBRepInfo;
        public ushort TBRetInv;
        public ushort TBAuthInfo;
        public ushort TBRepDone;
        public ushort TBCapacity;
        public ushort TBRegFlag;
        public List<InvTypeInfo> InvTypeInfo = new List<InvTypeInfo>();

        /// <summary>
        /// InvTypeInfo is a struct, so a missing type returns default(InvTypeInfo) with InvType 0.
        /// Callers therefore cannot tell a missing entry from one for type 0.
        /// </summary>
        public InvTypeInfo GetInvTypeInfo(InvoiceType invoiceType)
        {
            return InvTypeInfo.Find(info => info.InvType == (int)invoiceType);
        }
    }

    /// <summary>The card's authorisation (quota) data (ParseCardInfo).</summary>
    public class InvSQInfo
    {
        public string QuotaFlag = "";
        public string CPYBZ = "";
        public string CPYBMDBZ = "";
        public string CPYQYSJ = "";
        public string CPYJZSJ = "";
        public string CPYBMDQYSJ = "";
        public string CPYBMDJZSJ = "";
        public string DHYBZ = "";
        public string DJKHZC = "";
        public string ESCHYLX = "";
        public string ExtensionInfo = "";
        public string FXBZ = "";
        public string HYLX = "";
        public string HYSQ = "";
        public string NSRXZ = "";
        public string TLQYBS = "";
        public string ZGJGDMMC = "";
        public string SpecialAuthInfo = "";
        public string IndustryFlag = "";
        public string IndustryFlag2 = "";
        public string IndustryFlag3 = "";
        public string IndustryFlag4 = "";
        public bool HasTlqyFlag;
        public bool IsSpecialIndustry;
        public byte LXSSQ;
        public uint LXKPTIME;
        public List<PZSQType> PZSQType = new List<PZSQType>();

        /// <summary>
        /// Returns the first entry for the type, or the default of PZSQType when there is none.
        /// </summary>
        public PZSQType this[InvoiceType invoiceType]
        {
            get { return PZSQType.Find(item => item.invType == invoiceType); }
        }

        public PZSQType GetPZSQType(string invType)
        {
            // Matches only the plain decimal text of the enum value, so "12" matches type 12 but
            // "012" or " 12" do not.
            return PZSQType.Find(item => ((int)item.invType).ToString() == invType);
        }

        public PZSQType GetPZSQAt(int index)
        {
            // The index must lie in 0 to GetPZSQCount() - 1, or List throws
            // ArgumentOutOfRangeException.
            return PZSQType[index];
        }

        public int GetPZSQCount()
        {
            return PZSQType.Count;
        }
    }

    /// <summary>An assembly seen on the call stack with its hash (TaxCard.IntegrityAndClose.cs).</summary>
    public class AssemblyRecord
    {
        private readonly string name;
        private readonly string location;
        private readonly byte[] hash;

        public AssemblyRecord(string name, string fullName, string location, byte[] hash)
        {
            this.name = name;
            this.location = location;
            this.hash = hash;
        }

        public string GetName()
        {
            return name;
        }

        public string GetLocation()
        {
            return location;
        }

        public byte[] GetHash()
        {
            return hash;
        }
    }

    public class CertificateList : IEnumerable
    {
        protected readonly List<AssemblyRecord> records = new List<AssemblyRecord>();

        public void Add(AssemblyRecord record)
        {
            records.Add(record);
        }

        public IEnumerator GetEnumerator()
        {
            // Records are enumerated in the order they were added, as object. Adding or clearing
            // during enumeration makes the enumerator throw.
            return records.GetEnumerator();
        }
    }

    public class SharedState : CertificateList
    {
        public void Clear()
        {
            records.Clear();
        }

        public bool Contains(string name)
        {
            return GetByName(name) != null;
        }

        /// <summary>
        /// The index must lie in 0 to GetCount() - 1.
        /// </summary>
        public AssemblyRecord GetAt(int index)
        {
            return records[index];
        }

        public AssemblyRecord GetByName(string name)
        {
            // The name match is exact and case-sensitive. Returns the first match, or null, which
            // is the null that Contains tests for.
            return records.Find(record => record.GetName() == name);
        }

        public int GetCount()
        {
            return records.Count;
        }
    }

    public class TaxRepCommInfo
    {
        public int InvType;
        public uint InvCount;
        public double InvAmount;
        public double InvTaxAmount;
        public uint InvWasteCount;
        public double InvWasteAmount;
        public double InvWasteTaxAmount;
        public uint NavInvCount;
        public double NavInvAmount;
        public double NavInvTaxAmount;
        public uint NavInvWasteCount;
        public double NavInvWasteAmount;
        public double NavInvWasteTaxAmount;
    }
}

namespace Alritec.FTaxBase
{
    /// <summary>An entry of OtherObjExt's list; nothing reads its content.</summary>
    public class Dlllist
    {
    }
}

namespace Alritec.FTaxBase
{
    /// <summary>Result codes of card commands, as TaxCard.RetCode holds them.</summary>
    public enum tagCardRetCode
    {
        /// <summary>
        /// Because success is 0, default(tagCardRetCode) reads as CRC_SUCCESS.
        /// </summary>
        CRC_SUCCESS = 0
    }

    /// <summary>Formats of the card's dates.</summary>
    public static class BT_Str
    {
        /// <summary>Year and month, e.g. "202403".</summary>
        public const string YearMonth = "yyyyMM";
    }
}
