/*
 * Describes a tax card as an enum of card kinds plus a partial class of mostly read-only
 * properties over private fields. Several properties derive values rather than just returning a
 * field. ErrCode builds a coded string from the error state, IsTrain checks the tax code and
 * company name, and the date getters split stored dates into parts. Some values come from members
 * declared in other parts of the class: stateInfo, cardClockTime, LastErrorCode, companyName and
 * lastCipherVersion. Static lock objects and a static instance slot are shared across all TaxCard
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Alritec.FTaxBase
{
    /// <summary>
    /// Values follow declaration order from 0 to 7. Inserting or reordering members changes the
    /// numbers that stored or exchanged values map to. The kinds after Other are the later
    /// devices TaxCard compares with >= (tctPlain/tctGeneral, tctiTaxSK, ctCIIC, Backup); the
    /// names at the end are the ones CreateInstance's callers use, each naming the program's one card, a tax disk.
    /// </summary>
    public enum CTaxCardType
    {
        tctAddedTax,
        tctFuelTax,
        tctWasteOld,
        tctAgentInv,
        tctBizCommerce,
        tctCommonInv,
        tctMultiInv,
        Other,
        /// <summary>
        /// Members after Other keep counting: tctPlain is 8, tctiTaxSK 9, ctCIIC 10 and Backup 11.
        /// </summary>
        tctPlain,
        tctiTaxSK,
        ctCIIC,
        Backup,

        /// <summary>
        /// Aliases add no values: tctGeneral is 8, and every name set to TaxDisk is 9 because
        /// TaxDisk equals tctiTaxSK. The forward reference compiles because there is no cycle.
        /// Converting 9 back to a name may yield any of these aliases.
        /// </summary>
        tctGeneral = tctPlain,
        CT_Invoice = TaxDisk,
        TAXCARD = TaxDisk,
        EnumTaxCardVATOut = TaxDisk,
        STExport = TaxDisk,
        CTAXCARDTYPE_CORP = TaxDisk,
        tctAddedInvoice = TaxDisk,
        InvoiceM = TaxDisk,
        TaxDisk = tctiTaxSK
    }


    /// <summary>
    /// Many properties have no setter, so their fields keep default values (null, false, 0,
    /// DateTime.MinValue) unless set from inside this class. RetCode (LastErrorCode), retSubCode and internalFlag
    /// are internal and can also be set from this assembly.
    /// </summary>
    public partial class TaxCard
    {
        internal bool internalFlag;
        private bool reservedFlagA;
        private bool isLargeStorage;
        private bool isLargeInvDetail;
        private bool easyLevy;
        private bool reservedFlagB;
        private bool isTaxOpen;
        private bool reservedFlagC;
        private bool booleanValue;
        private bool reservedFlagD;
        private byte[] rawData;
        private DateTime reservedDateA;
        private DateTime reservedDateB;
        private DateTime cardBeginDate;
        private DateTime reservedDateC;
        private DateTime lastRepDate;
        private DateTime repDate;
        private DateTime reservedDateD;
        private Dictionary<string, string> settings;
        private IntPtr handle;
        private int reservedIntA;
        private int reservedIntB;
        private int reservedIntC;
        /// <summary>
        /// ErrCode treats -1 as "no sub-code". Because an int field starts at 0, ErrCode appends 0
        /// unless something sets this to -1.
        /// </summary>
        internal int retSubCode;
        /// <summary>
        /// Read only by ErrCode, in its CA_ branches.
        /// </summary>
        private int caErrorCode;
        private long reservedLongA;
        private long reservedLongB;
        private long reservedLongC;
        /// <summary>
        /// Static, so each of these locks is shared by every TaxCard in the process.
        /// </summary>
        private static readonly object lockA = new object();
        private static readonly object lockB = new object();
        private static readonly object lockC = new object();
        private string reservedTextA;
        private string subSoftVersion;
        private string telephone;
        private string corpCode;
        private string compressCode;
        private string regType;
        private string corpAgent;
        private string cipherVersion;
        private string reservedTextC;
        private string reservedTextD;
        private string regionCode;
        private string softVersion;
        private string dzfpFlag;
        private string reserve;
        private string fxsjJdc;
        private string fxsjDz;
        private string fxsjJt;
        private string oldTaxCode;
        private string reservedTextE;
        private string reservedTextF;
        private string reservedTextG;
        private string reservedTextH;
        private string reservedTextI;
        private string cardEffectDate;
        private string reservedTextJ;
        private string reservedTextK;
        private string reservedTextL;
        private string reservedTextM;
        private string reservedTextN;
        private string certPassword;
        private string reservedTextB;
        private string bankAccount;
        private string address;
        /// <summary>
        /// Static slot shared by all instances; it starts as null.
        /// </summary>
        private static TaxCard instance = null;
        private ulong[] reservedValues;
        private string stringValue;
        public string Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = value;
            }
        }
        public string BankAccount
        {
            get
            {
                return this.bankAccount;
            }
            set
            {
                this.bankAccount = value;
            }
        }
        public bool Boolean_0
        {
            get
            {
                return this.booleanValue;
            }
        }
        public DateTime CardBeginDate
        {
            get
            {
                return this.cardBeginDate;
            }
        }
        public string CardEffectDate
        {
            get
            {
                return this.cardEffectDate;
            }
        }
        public string CertPassWord
        {
            get
            {
                return this.certPassword;
            }
        }
        /// <summary>
        /// Returns lastCipherVersion, a member of another part of this class, not the cipherVersion
        /// field declared above.
        /// </summary>
        public string CipherVersion
        {
            get
            {
                return this.lastCipherVersion;
            }
        }
        public string CompressCode
        {
            get
            {
                return this.compressCode;
            }
            set
            {
                this.compressCode = value;
            }
        }
        public string CorpAgent
        {
            get
            {
                return this.corpAgent;
            }
        }
        public string CorpCode
        {
            get
            {
                return this.corpCode;
            }
        }
        public string DZFPFlag
        {
            get
            {
                return this.dzfpFlag;
            }
            set
            {
                this.dzfpFlag = value;
            }
        }
        public bool EasyLevy
        {
            get
            {
                return this.easyLevy;
            }
        }
        /// <summary>
        /// Checks run in order and the first match wins. The CA_ forms take priority over the TCD_
        /// forms.
        /// </summary>
        public string ErrCode
        {
            get
            {
                // Math.Abs drops the sign, so -1111 gives "CA_1111".
                if (this.LastErrorCode == -1111)
                    return "CA_" + Math.Abs(this.LastErrorCode).ToString();
                if (this.LastErrorCode == -1112)
                    return "CA_" + this.caErrorCode.ToString();
                // Compares decimal text, so 7777771 or 777777 take this branch, while a negative
                // code begins with '-' and never matches.
                if (this.LastErrorCode.ToString().StartsWith("777777"))
                    return "CA_" + this.caErrorCode.ToString();
                // For example LastErrorCode 3 with retSubCode 5 gives "TCD_3_5".
                if (this.retSubCode != -1)
                    return "TCD_" + this.LastErrorCode.ToString() + "_" + this.retSubCode.ToString();
                // Reached only when retSubCode is -1; code 3 gives "TCD_3_ " with a trailing
                // space.
                return "TCD_" + this.LastErrorCode.ToString() + "_" + " ";
            }
        }
        public string FXSJDZ
        {
            get
            {
                return this.fxsjDz;
            }
        }
        public string FXSJJDC
        {
            get
            {
                return this.fxsjJdc;
            }
        }
        public string FXSJJT
        {
            get
            {
                return this.fxsjJt;
            }
        }
        public int InvEleKindCode
        {
            get
            {
                // A fixed value, whatever the card's state.
                return 51;
            }
        }
        public bool IsLargeInvDetail
        {
            get
            {
                return this.isLargeInvDetail;
            }
        }
        public bool IsLargeStorage
        {
            get
            {
                return this.isLargeStorage;
            }
        }
        public bool IsTaxOpen
        {
            get
            {
                return this.isTaxOpen;
            }
        }
        public bool IsTrain
        {
            get
            {
                // The code needs at least 12 characters, with characters 6 to 11 all '9'. For
                // example "110101999999123" passes, and then the company name must equal the fixed
                // string. A null TaxCode throws on Length.
                if (this.stateInfo.TaxCode.Length >= 12 && this.stateInfo.TaxCode.Substring(6, 6) == "999999")
                    return this.companyName == "航信培训企业";
                return false;
            }
        }
        public bool IsUseCert
        {
            get
            {
                // Always true; no card state is read.
                return true;
            }
        }
        public DateTime LastRepDate
        {
            get
            {
                return this.lastRepDate;
            }
        }
        public int LastRepDateMonth
        {
            get
            {
                // lastRepDate has no setter in this part, so if it was never set it is
                // DateTime.MinValue and this returns 1 (year 1 likewise).
                return this.lastRepDate.Month;
            }
        }
        public int LastRepDateYear
        {
            get
            {
                return this.lastRepDate.Year;
            }
        }
        public int Machine
        {
            get
            {
                // Comes from the state object, as does TaxCode.
                return this.stateInfo.MachineNumber;
            }
        }
        public string OldTaxCode
        {
            get
            {
                return this.oldTaxCode;
            }
        }
        public string RegionCode
        {
            get
            {
                return this.regionCode;
            }
        }
        public string RegType
        {
            get
            {
                return this.regType;
            }
        }
        public DateTime RepDate
        {
            get
            {
                return this.repDate;
            }
        }
        public string Reserve
        {
            get
            {
                return this.reserve;
            }
            set
            {
                this.reserve = value;
            }
        }
        public int RetCode
        {
            get
            {
                // Shares storage with LastErrorCode, so setting RetCode changes what ErrCode
                // reports.
                return this.LastErrorCode;
            }
            set
            {
                this.LastErrorCode = value;
            }
        }
        public string SoftVersion
        {
            get
            {
                return this.softVersion;
            }
            set
            {
                this.softVersion = value;
            }
        }
        public string String_0
        {
            // Expression-bodied accessors that behave like the block-bodied ones elsewhere.
            get => this.stringValue;
            set => this.stringValue = value;
        }
        public string SubSoftVersion
        {
            get
            {
                return this.subSoftVersion;
            }
            set
            {
                this.subSoftVersion = value;
            }
        }
        public int SysMonth
        {
            get
            {
                // SysMonth, SysYear and TaxClock all read cardClockTime, so they always agree with
                // each other.
                return this.cardClockTime.Month;
            }
        }
        public int SysYear
        {
            get
            {
                return this.cardClockTime.Year;
            }
        }
        public DateTime TaxClock
        {
            get
            {
                return this.cardClockTime;
            }
        }
        public string TaxCode
        {
            get
            {
                return this.stateInfo.TaxCode;
            }
        }
        public int TaxDay
        {
            get
            {
                // Uses repDate, not lastRepDate; if repDate was never set, this returns 1.
                return this.repDate.Day;
            }
        }
        public string Telephone
        {
            get
            {
                return this.telephone;
            }
            set
            {
                this.telephone = value;
            }
        }
        public event EventHandler ChangeDateEvent;
        public event CustomMsgBox CustomMessageBox;
        /// <summary>
        /// Nested delegate, so outside the class its name is TaxCard.CustomMsgBox. It takes the
        /// return-code string and returns a bool.
        /// </summary>
        public delegate bool CustomMsgBox(string retCode);
    }
}
