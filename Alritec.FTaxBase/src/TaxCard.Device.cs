using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;

namespace Alritec.FTaxBase
{
    /// <summary>
    /// The slice of TaxCard no file held: construction, the properties its callers read, and
    /// the command transport to the device. A command packet is laid out as
    /// [0..1] command, [2..3] sub-command, [4] parameter count, then each parameter as a 16-bit
    /// length and its UTF-8 bytes (all before byte 997); bytes 997.. carry the raw payload the
    /// callers place there (red flag at 997, data from 1000).
    /// </summary>
    public partial class TaxCard
    {
        /// <summary>Size of a command packet and of a reply buffer.</summary>
        internal const int PacketSize = 71680;

        /// <summary>Where the raw payload of a packet starts.</summary>
        internal const int PayloadOffset = 1000;

        /// <summary>Device command that opens a card session (SendCardCommand).</summary>
        internal const int OpenCommand = 0;

        private DrvState drvState = DrvState.dsClose;

        private string recordCheck = "";

        /// <summary>A reporting period to restrict the month statistics to (0: none; nothing sets it).</summary>
        private int filterRepPeriod;

        private TaxCard(CTaxCardType taxCardType)
        {
            cardType = taxCardType;
            cardMode = CTaxCardMode.tcmHave;
            responseBuffer = new byte[PacketSize];
            stateInfo = new TaxStateInfo();
            QuotaInfo = new InvSQInfo();
            taxRateAuth = new TaxRateAuthorize();
            taxRateAuthBackup = new TaxRateAuthorize();
            InvStock = new List<InvVolumeApp>();
            extendedParams = new Dictionary<string, string>();
            logBuilder = new StringBuilder();
            DeviceCode = ConfigurationManager.AppSettings["TaxDeviceCode"] ?? "";
            SignServerType = CommonTool.GetInvSignServer();
            cardNumber = "";
            RegisteredTaxCode = "";
            cardDriver = TaxCardManager.GetInstance(this);
        }

        public CTaxCardMode TaxMode
        {
            get { return cardMode; }
        }

        public InvSQInfo SQInfo
        {
            get { return QuotaInfo; }
        }

        public TaxStateInfo StateInfo
        {
            get { return stateInfo; }
        }

        public ECardType ECardType
        {
            get { return eCardType; }
        }

        public ECardType ECardType_0
        {
            get { return eCardType; }
        }

        /// <summary>The taxpayer name the card holds (GetCompressTaxCode).</summary>
        public string Corporation
        {
            get { return companyName; }
        }

        /// <summary>The file-hash record the card keeps, as hex (ReadFileHash).</summary>
        public string RecordCheck
        {
            get { return recordCheck; }
        }

        /// <summary>
        /// The authorisation flags, worked out once from the card's quota data (ParseCardInfo)
        /// and dropped when the card is restarted.
        /// </summary>
        public SQXXLIST SqDetailList
        {
            get
            {
                if (InventoryOptions == null)
                {
                    SQXXLIST list = new SQXXLIST();
                    list.ISZYFP = QuotaInfo[InvoiceType.special] != null;
                    list.ISPTFP = QuotaInfo[InvoiceType.common] != null;
                    list.ISHY = QuotaInfo[InvoiceType.transportation] != null;
                    list.ISJDC = QuotaInfo[InvoiceType.vehiclesales] != null;
                    list.ISPTFPJSP = QuotaInfo[InvoiceType.volticket] != null;
                    list.ISESC = QuotaInfo[InvoiceType.secondhandcar] != null;
                    list.ISPTFPDZ = QuotaInfo[InvoiceType.Electronic] != null;
                    list.ISTLQY = QuotaInfo.HasTlqyFlag;
                    list.ISCPYSC = QuotaInfo.CPYBZ == AppResources.ResourceStrings.Get(5030);
                    list.ISCPYJX = QuotaInfo.CPYBZ == AppResources.ResourceStrings.Get(5030);
                    list.ISCPYBMD = QuotaInfo.CPYBMDBZ == AppResources.ResourceStrings.Get(5030);
                    InventoryOptions = list;
                }
                return InventoryOptions;
            }
        }

        public SQXXLIST QYLX
        {
            get { return SqDetailList; }
        }

        public bool ConfirmMessage(string message)
        {
            if (CustomMessageBox != null)
            {
                return CustomMessageBox(message);
            }
            return MessageShow.ConfirmDlg(message, "");
        }

        internal byte[] BuildCommandPacket(int command, int sub, List<string> parameters)
        {
            byte[] packet = new byte[PacketSize];
            BitConverter.GetBytes((ushort)command).CopyTo(packet, 0);
            BitConverter.GetBytes((ushort)sub).CopyTo(packet, 2);
            int count = parameters == null ? 0 : parameters.Count;
            packet[4] = (byte)count;
            int pos = 5;
            for (int i = 0; i < count; i++)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(parameters[i] ?? "");
                if (pos + 2 + bytes.Length > 997)
                {
                    throw new ArgumentException("command parameters too long");
                }
                BitConverter.GetBytes((ushort)bytes.Length).CopyTo(packet, pos);
                bytes.CopyTo(packet, pos + 2);
                pos += 2 + bytes.Length;
            }
            return packet;
        }

        /// <summary>Sends a packet on the open session; the result code also becomes RetCode.</summary>
        internal int ExecuteCardCommand(byte[] packet, byte[] reply)
        {
            if (cardSession == null)
            {
                return 11113;
            }
            Array.Clear(reply, 0, reply.Length);
            int code = cardSession.Transmit(packet, reply);
            LastErrorCode = code;
            return code;
        }

        /// <summary>Like ExecuteCardCommand, but the caller's first reply bytes are kept (TaxCard.MaintenanceAndSigning.cs presets them).</summary>
        internal int ExecuteSecureCommand(byte[] packet, byte[] reply)
        {
            if (cardSession == null)
            {
                return 11113;
            }
            int code = cardSession.Transmit(packet, reply);
            LastErrorCode = code;
            return code;
        }

        /// <summary>Opens the card session on the device: card code, device code, machine and optional clock.</summary>
        private int SendCardCommand(ushort cardCode, string deviceCode, int machine, byte[] date)
        {
            byte[] packet = BuildCommandPacket(OpenCommand, 0, new List<string>
            {
                cardCode.ToString(),
                deviceCode ?? "",
                machine.ToString()
            });
            if (date != null)
            {
                date.CopyTo(packet, PayloadOffset);
            }
            int code = ExecuteCardCommand(packet, responseBuffer);
            if (code == 0)
            {
                OpenPending = true;
                drvState = DrvState.dsOpen;
            }
            return code;
        }

        /// <summary>
        /// Logs in to the card: the expired-invoice clear with the card password (cmd 1), which
        /// parses the card information on success. ClearExpiredInvoices returns false on success.
        /// </summary>
        private bool TryInitializeCard()
        {
            return !ClearExpiredInvoices();
        }

        /// <summary>The card is usable once it answers its card number (cmd 23).</summary>
        private bool IsAlwaysValid()
        {
            return ReadCardNumber().Length > 0;
        }

        private DrvState GetDrvState()
        {
            return OpenPending ? drvState : DrvState.dsClose;
        }

        /// <summary>After a close: the driver state follows the session.</summary>
        private void GetDeviceStatus()
        {
            drvState = DrvState.dsClose;
        }

        /// <summary>Opens the certificate (sign) device on the given server; sets SignHandle.</summary>
        private void OpenDevice(string server, string parameter)
        {
            ISignAPI signAPI = (SignServerType.ToUpper() != "RTU") ? ((ISignAPI)new SignSvrAPI()) : ((ISignAPI)new SignAPI());
            LastErrorCode = signAPI.OpenDevice(server, parameter, out SignHandle);
        }

        /// <summary>
        /// Reads the invoice the last command left in the reply: [0] type, [1..20] invoice code,
        /// [21..24] number, [25..31] date (AcqTaxDateTime, 7 bytes), [32..39] amount, [40..47] tax,
        /// [48..55] tax rate, [56] cancel flag, [57] reporting period, [58..61] index,
        /// [62..65] sequence number, [66..72] void time, then the signature and the stored
        /// invoice bytes, each with a 16-bit length in front.
        /// </summary>
        private InvDetail ParseInvDetail(bool flush)
        {
            if (RetCode != 0)
            {
                return null;
            }
            InvDetail detail = new InvDetail();
            detail.InvType = responseBuffer[0];
            detail.TypeCode = Encoding.ASCII.GetString(responseBuffer, 1, 20).TrimEnd('\0');
            detail.InvNo = BitConverter.ToUInt32(responseBuffer, 21);
            detail.Date = CommonTool.AcqTaxDateTime(responseBuffer, 25, 7, 2);
            detail.Amount = BitConverter.ToDouble(responseBuffer, 32);
            detail.Tax = BitConverter.ToDouble(responseBuffer, 40);
            detail.TaxClass = BitConverter.ToDouble(responseBuffer, 48);
            detail.CancelFlag = responseBuffer[56] != 0;
            detail.InvRepPeriod = responseBuffer[57];
            detail.Index = BitConverter.ToUInt32(responseBuffer, 58).ToString();
            detail.InvSqeNo = BitConverter.ToUInt32(responseBuffer, 62).ToString();
            if (detail.CancelFlag)
            {
                detail.WasteTime = CommonTool.AcqTaxDateTime(responseBuffer, 66, 7, 2);
            }
            int signLength = BitConverter.ToUInt16(responseBuffer, 73);
            detail.SignBuffer = CommonTool.GetSubArray(responseBuffer, 75, signLength);
            int length = BitConverter.ToUInt16(responseBuffer, 75 + signLength);
            detail.OldTypeCode = CommonTool.GetSubArray(responseBuffer, 77 + signLength, length);
            detail.OldInvNo = Convert.ToBase64String(detail.OldTypeCode);
            return detail;
        }

        /// <summary>
        /// Reads the invoice stock the last command (13/1) left in the reply: a 16-bit count, then
        /// 29-byte volumes: type, 20-byte invoice code, 4-byte first number, 4-byte count left.
        /// </summary>
        private void ParseInvStock()
        {
            InvStock.Clear();
            int count = BitConverter.ToUInt16(responseBuffer, 0);
            for (int i = 0; i < count; i++)
            {
                int at = 2 + i * 29;
                InvVolumeApp volume = new InvVolumeApp();
                volume.InvType = responseBuffer[at];
                volume.TypeCode = Encoding.ASCII.GetString(responseBuffer, at + 1, 20).TrimEnd('\0');
                volume.HeadCode = BitConverter.ToUInt32(responseBuffer, at + 21);
                volume.Number = BitConverter.ToUInt32(responseBuffer, at + 25);
                InvStock.Add(volume);
            }
        }

        /// <summary>
        /// The month's issued/voided/negative counts and amounts per invoice type (cmd 21 "TaxRepComm"):
        /// a 16-bit record count, then records of type (1), count (4) and amount/tax (8+8) for
        /// issued, voided, negative and negative voided invoices.
        /// </summary>
        private List<TaxRepCommInfo> QueryTaxRepCommInfo(int year, int month)
        {
            List<TaxRepCommInfo> list = new List<TaxRepCommInfo>();
            byte[] packet = BuildCommandPacket(21, 0, new List<string> { "TaxRepComm", year.ToString(), month.ToString() });
            LastErrorCode = ExecuteCardCommand(packet, responseBuffer);
            if (RetCode != 0)
            {
                return list;
            }
            int count = BitConverter.ToUInt16(responseBuffer, 0);
            for (int i = 0; i < count; i++)
            {
                int at = 2 + i * 81;
                TaxRepCommInfo info = new TaxRepCommInfo();
                info.InvType = responseBuffer[at];
                info.InvCount = BitConverter.ToUInt32(responseBuffer, at + 1);
                info.InvAmount = BitConverter.ToDouble(responseBuffer, at + 5);
                info.InvTaxAmount = BitConverter.ToDouble(responseBuffer, at + 13);
                info.InvWasteCount = BitConverter.ToUInt32(responseBuffer, at + 21);
                info.InvWasteAmount = BitConverter.ToDouble(responseBuffer, at + 25);
                info.InvWasteTaxAmount = BitConverter.ToDouble(responseBuffer, at + 33);
                info.NavInvCount = BitConverter.ToUInt32(responseBuffer, at + 41);
                info.NavInvAmount = BitConverter.ToDouble(responseBuffer, at + 45);
                info.NavInvTaxAmount = BitConverter.ToDouble(responseBuffer, at + 53);
                info.NavInvWasteCount = BitConverter.ToUInt32(responseBuffer, at + 61);
                info.NavInvWasteAmount = BitConverter.ToDouble(responseBuffer, at + 65);
                info.NavInvWasteTaxAmount = BitConverter.ToDouble(responseBuffer, at + 73);
                list.Add(info);
            }
            return list;
        }

        /// <summary>Fetches the month's statistics records (8 x 121 bytes, read by AcqTaxHistStaticsInfo).</summary>
        private int QueryHistStatistics(int year, int month)
        {
            byte[] packet = BuildCommandPacket(21, 0, new List<string> { "HistStat", year.ToString(), month.ToString() });
            return ExecuteCardCommand(packet, responseBuffer);
        }

        /// <summary>0 when the card holds statistics of the month, 83 past the last month.</summary>
        private int GetMonthStatState(int month, int cardFlag)
        {
            byte[] packet = BuildCommandPacket(21, 0, new List<string> { "MonthStat", month.ToString(), cardFlag.ToString() });
            return ExecuteCardCommand(packet, responseBuffer);
        }

        /// <summary>
        /// The reporting dates of an invoice type (0 = the card's own): last copy-tax date, then
        /// the lock date, each "yyyy-MM-dd", from a 16-bit count and 10-byte ASCII dates.
        /// </summary>
        public List<string> GetCSDate(int invType)
        {
            List<string> list = new List<string>();
            byte[] packet = BuildCommandPacket(21, 0, new List<string> { "CSDate", invType.ToString() });
            LastErrorCode = ExecuteCardCommand(packet, responseBuffer);
            if (RetCode == 0)
            {
                int count = BitConverter.ToUInt16(responseBuffer, 0);
                for (int i = 0; i < count; i++)
                {
                    list.Add(Encoding.ASCII.GetString(responseBuffer, 2 + i * 10, 10));
                }
            }
            return list;
        }

        /// <summary>Reads an invoice back by code and number (cmd 4/3) and checks it against the issue data given.</summary>
        public InvDetail QueryInvInfo(string invCode, int invNo, string invIndex, string invSeqNo, DateTime invDate)
        {
            byte[] packet = BuildCommandPacket(4, 3, new List<string> { invCode ?? "", invNo.ToString(), invIndex ?? "", invSeqNo ?? "" });
            LastErrorCode = ExecuteCardCommand(packet, responseBuffer);
            return ParseInvDetail(true);
        }

        /// <summary>The same read for the issuing terminal machine; the result is ErrCode.</summary>
        public string QueryInvInfo(string invCode, int invNo, string invIndex, string invSeqNo, DateTime invDate, out InvDetail invDetail, int machine)
        {
            invDetail = QueryInvInfo(invCode, invNo, invIndex, invSeqNo, invDate);
            return ErrCode;
        }

        /// <summary>The company information block the card keeps (cmd 21 "CompanyInfo"): length-prefixed bytes.</summary>
        public byte[] ReadCompanyInfo()
        {
            byte[] packet = BuildCommandPacket(21, 0, new List<string> { "CompanyInfo" });
            LastErrorCode = ExecuteCardCommand(packet, responseBuffer);
            if (RetCode != 0)
            {
                return null;
            }
            return CommonTool.GetSubArray(responseBuffer, 2, BitConverter.ToUInt16(responseBuffer, 0));
        }

        /// <summary>The 4-byte file hash record the card keeps (cmd 21 "FileHash").</summary>
        public byte[] ReadFileHash()
        {
            byte[] packet = BuildCommandPacket(21, 0, new List<string> { "FileHash" });
            LastErrorCode = ExecuteCardCommand(packet, responseBuffer);
            byte[] hash = CommonTool.GetSubArray(responseBuffer, 0, 4);
            recordCheck = BitConverter.ToString(hash).Replace("-", "");
            return hash;
        }

        public void WriteFileHash(byte[] hash)
        {
            List<string> list = new List<string> { "FileHash", hash.Length.ToString() };
            byte[] packet = BuildCommandPacket(21, 1, list);
            hash.CopyTo(packet, PayloadOffset);
            LastErrorCode = ExecuteCardCommand(packet, responseBuffer);
            if (RetCode == 0)
            {
                recordCheck = BitConverter.ToString(hash).Replace("-", "");
            }
        }

        private string BytesToHexString(byte[] bytes, int length)
        {
            return BitConverter.ToString(bytes, 0, Math.Min(length, bytes.Length)).Replace("-", "");
        }

        private string BytesToHexRange(byte[] bytes, int start, int length)
        {
            return BitConverter.ToString(bytes, start, length).Replace("-", "");
        }

        /// <summary>
        /// An invoice code as the card keeps it: a first byte of 0xC0 or above marks a code
        /// given in hex digits, otherwise the bytes are the code's characters.
        /// </summary>
        private string FormatCardNumber(byte[] bytes)
        {
            if (bytes.Length > 0 && bytes[0] >= 0xC0)
            {
                return BytesToHexString(CommonTool.GetSubArray(bytes, 1, bytes.Length - 1), bytes.Length - 1);
            }
            return Encoding.ASCII.GetString(bytes).TrimEnd('\0', ' ');
        }

        private string PadLeftWithChar(string text, int width, char pad)
        {
            return text.PadLeft(width, pad);
        }

        /// <summary>Adds an invoice's amount and tax to the bucket its tax class (rate) names.</summary>
        private void SWLB_ProcessSaleTax(InvDetail detail, InvAmountTaxStati stati, double taxClass)
        {
            AmountTax bucket;
            switch (Convert.ToInt32(taxClass * 1000.0))
            {
                case 0: bucket = stati.TaxClass0; break;
                case 30: bucket = stati.TaxClass3; break;
                case 40: bucket = stati.TaxClass4; break;
                case 50: bucket = stati.TaxClass5; break;
                case 60: bucket = stati.TaxClass6; break;
                case 90: bucket = stati.TaxClass9; break;
                case 100: bucket = stati.AmountTax_4; break;
                case 110: bucket = stati.AmountTax_3; break;
                case 130: bucket = stati.AmountTax_2; break;
                case 160: bucket = stati.AmountTax_1; break;
                case 170: bucket = stati.AmountTax_0; break;
                default: bucket = stati.TaxClassOther; break;
            }
            SWLB_ProcessSaleTax0(detail, bucket, detail.Amount, detail.Tax);
        }

        /// <summary>
        /// Adds amount and tax to a bucket: positive or negative, issued or voided; the actual
        /// sales (SJXS) count issued invoices only, negatives subtracting.
        /// </summary>
        private void SWLB_ProcessSaleTax0(InvDetail detail, AmountTax bucket, double amount, double tax)
        {
            if (detail.Amount >= 0)
            {
                if (detail.CancelFlag)
                {
                    bucket.XXZFJE += amount;
                    bucket.XXZFSE += tax;
                    return;
                }
                bucket.XXZSJE += amount;
                bucket.XXZSSE += tax;
            }
            else
            {
                if (detail.CancelFlag)
                {
                    bucket.XXFFJE += amount;
                    bucket.XXFFSE += tax;
                    return;
                }
                bucket.XXFSJE += amount;
                bucket.XXFSSE += tax;
            }
            bucket.SJXSJE += amount;
            bucket.SJXXSE += tax;
        }
    }
}
