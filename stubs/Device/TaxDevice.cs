// Stand-in for the tax-control device itself: a small in-memory device (taxpayer, machine number,
// clock, invoice stock, issued invoices, limits, oil stock) loaded from device.json, answering the
// command packets TaxCard sends through CardDriverApi.CardDriver in the byte layout TaxCard's
// parsers read. Packet: [0..1] command, [2..3] sub-command, [4] parameter count, then each
// parameter as a 16-bit length and its UTF-8 bytes; raw payload from byte 997/1000.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Stubs.Device
{
    public class StockVolume
    {
        public int InvType;
        public string InvCode;
        public uint StartNo;
        public uint Count;
        public uint Used;

        public uint Remaining
        {
            get { return Count - Used; }
        }
    }

    public class IssuedInvoice
    {
        public int InvType;
        public string InvCode;
        public uint InvNo;
        public DateTime Date;
        public double Amount;
        public double Tax;
        public bool Cancelled;
        public int Period;
        public uint SeqNo;
        public string Cipher;
        public string Verify;
        public byte[] Record;
        public bool Confirmed;
    }

    /// <summary>The device file's content.</summary>
    public class DeviceData
    {
        public string DeviceCode;
        public string TaxCode;
        public string CompanyName;
        public string CardNumber;
        /// <summary>The region code the card information block carries (10 digits, e.g. "1101000000").</summary>
        public string RegionCode;
        public int Machine;
        public string Clock;
        public string Password;
        public string CertStart;
        public string CertEnd;
        public double InvLimit;
        public int Nsrxz;
        public uint OfflineHours;
        public string LastReport;
        public string LockDate;
        public string Oil;
        public string BspOil;
        /// <summary>Whether the device allows the tax office to reset it remotely (card state 4).</summary>
        public bool RemoteReset;
        public List<StockVolume> Stock = new List<StockVolume>();
        public List<StockVolume> Purchases = new List<StockVolume>();
    }

    public partial class TaxDevice
    {
        /// <summary>Environment variable naming the device file; without it, stubs/Device/device.json is
        /// looked for from Stubs.dll's folder upwards.</summary>
        public const string FileVariable = "TAXDEVICE_FILE";

        public const int Ok = 0;
        public const int UnknownCommand = 1;
        public const int WrongPassword = 16;
        public const int NoStock = 9;
        public const int NoSuchInvoice = 244;
        public const int NumberMismatch = 521;
        public const int WrongMachine = 1001;

        private static TaxDevice current;

        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        private string pendingCipher = "";

        private DateTime? countedMonth;

        static TaxDevice()
        {
        }

        public DeviceData Data { get; private set; }

        public DateTime Clock;

        public DateTime LastReport;

        public DateTime LockDate;

        public readonly List<IssuedInvoice> Issued = new List<IssuedInvoice>();

        public static TaxDevice Current
        {
            get
            {
                if (current == null)
                {
                    current = Load(Environment.GetEnvironmentVariable(FileVariable));
                }
                return current;
            }
        }

        /// <summary>Loads the device from its file (or the given file), as freshly delivered.</summary>
        public static TaxDevice Load(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = FindDefaultFile();
            }
            TaxDevice device = new TaxDevice();
            device.Data = JsonConvert.DeserializeObject<DeviceData>(File.ReadAllText(path));
            device.Clock = DateTime.Parse(device.Data.Clock);
            device.LastReport = DateTime.Parse(device.Data.LastReport);
            device.LockDate = DateTime.Parse(device.Data.LockDate);
            device.files["[2018]"] = Encoding.UTF8.GetBytes(device.Data.Oil ?? "");
            device.files["[1801]"] = Encoding.UTF8.GetBytes(device.Data.BspOil ?? "");
            current = device;
            return device;
        }

        private static string FindDefaultFile()
        {
            for (DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(typeof(TaxDevice).Assembly.Location)); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "Device", "device.json");
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            throw new FileNotFoundException("device.json not found; set " + FileVariable);
        }

        /// <summary>A session may be opened on this device by its code, or without one.</summary>
        public bool Attach(string deviceCode)
        {
            return string.IsNullOrEmpty(deviceCode) || deviceCode == Data.DeviceCode;
        }

        public int Execute(byte[] packet, byte[] reply)
        {
            int command = BitConverter.ToUInt16(packet, 0);
            int sub = BitConverter.ToUInt16(packet, 2);
            List<string> p = ReadParameters(packet);
            switch (command)
            {
                case 0: return p.Count == 3 && int.Parse(p[2]) == Data.Machine ? Ok : WrongMachine;
                case 1: return Login(p, reply);
                case 2: Data.Password = p.Count > 1 ? p[1] : ""; return Ok;
                case 3: return Ok;
                case 4: return Query(sub, p, reply);
                case 5: return p.Count >= 9 ? Issue(packet, p, reply) : CurrentCode(p, reply);
                case 11: return Report(packet, reply);
                case 12: BitConverter.GetBytes((short)20).CopyTo(reply, 0); return Ok;
                case 13: return sub == 1 ? StockList(reply) : ReturnVolume(p, reply);
                case 15: WriteClock(reply, 0); return Ok;
                case 16: return State(reply);
                case 17: return SetPassword(p);
                case 18: Clock = new DateTime(2000 + int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]), int.Parse(p[4]), int.Parse(p[5]), int.Parse(p[6])); return Ok;
                case 19: return sub == 1 ? Ok : AllotPurchases(p, reply);
                case 21: return Query21(sub, packet, p, reply);
                case 23: return CardNumber(reply);
                case 25: return Cipher(p, reply);
                case 29:
                    // CheckCardState: "[1802]", 6, state, 6; byte 4 answers the remote-reset state.
                    if (p.Count > 2 && p[0] == "[1802]" && p[2] == "4")
                    {
                        reply[4] = (byte)(Data.RemoteReset ? 1 : 0);
                    }
                    return Ok;
                case 30:
                case 36: CardInfo(reply); return Ok;
                case 35: return Storage(packet, p, reply);
                default: return UnknownCommand;
            }
        }

        private static List<string> ReadParameters(byte[] packet)
        {
            List<string> list = new List<string>();
            int pos = 5;
            for (int i = 0; i < packet[4]; i++)
            {
                int length = BitConverter.ToUInt16(packet, pos);
                list.Add(Encoding.UTF8.GetString(packet, pos + 2, length));
                pos += 2 + length;
            }
            return list;
        }

        private int Login(List<string> p, byte[] reply)
        {
            if (!string.IsNullOrEmpty(Data.Password) && (p.Count < 2 || p[1] != Data.Password))
            {
                return WrongPassword;
            }
            CardInfo(reply);
            return Ok;
        }

        private int SetPassword(List<string> p)
        {
            string old = p[1];
            if ((Data.Password ?? "") != old)
            {
                return WrongPassword;
            }
            Data.Password = p[3];
            return Ok;
        }

        /// <summary>The card information block TaxCard.ParseCardInfo reads (login, restart).</summary>
        private void CardInfo(byte[] r)
        {
            Array.Clear(r, 0, r.Length);
            r[0] = (byte)(46 + (int)Math.Round(Math.Log10(Data.InvLimit)));
            r[1] = (byte)(Data.Machine >> 8);
            Encoding.ASCII.GetBytes(Data.TaxCode).CopyTo(r, 2);
            WriteClock(r, 18);
            r[32] = (byte)(Clock.Year / 100);
            r[33] = (byte)(Clock.Year % 100);
            r[34] = (byte)Clock.Month;
            r[35] = (byte)Clock.Day;
            r[40] = (byte)(HasStock() ? 0 : 1);
            r[43] = (byte)(Data.Machine == 0 ? 1 : 0);
            r[45] = (byte)(Data.Machine & 0xFF);
            byte[] code = Encoding.ASCII.GetBytes(Data.DeviceCode);
            r[46] = (byte)code.Length;
            code.CopyTo(r, 47);
            r[155] = (byte)(LastReport.Year % 100);
            r[156] = (byte)LastReport.Month;
            r[157] = (byte)LastReport.Day;
            r[158] = (byte)LastReport.Hour;
            r[159] = (byte)LastReport.Minute;
            r[160] = (byte)LastReport.Second;
            r[165] = 1;
            Encoding.ASCII.GetBytes((Data.RegionCode ?? "").PadRight(10).Substring(0, 10)).CopyTo(r, 167);
            r[177] = 255;
            r[207] = 255;
            // The segment block: its marker, then no segment (type 0, length 0); the type block follows it.
            r[237] = 170;
            WriteTypeBlock(r, 4101);
            r[4338] = (byte)Data.Nsrxz;
            Encoding.ASCII.GetBytes("0000000000").CopyTo(r, 4339);
            r[4349] = (byte)'0';
            BitConverter.GetBytes(Data.OfflineHours).CopyTo(r, 4351);
            r[4387] = 1;
            BitConverter.GetBytes((ushort)LockDate.Year).CopyTo(r, 4388);
            r[4390] = (byte)LockDate.Month;
            Encoding.ASCII.GetBytes(LockDate.ToString("yyyyMMdd")).CopyTo(r, 4391);
        }

        /// <summary>Clock as century, year, month, day, hour, minute, second.</summary>
        private void WriteClock(byte[] r, int at)
        {
            r[at] = (byte)(Clock.Year / 100);
            r[at + 1] = (byte)(Clock.Year % 100);
            r[at + 2] = (byte)Clock.Month;
            r[at + 3] = (byte)Clock.Day;
            r[at + 4] = (byte)Clock.Hour;
            r[at + 5] = (byte)Clock.Minute;
            r[at + 6] = (byte)Clock.Second;
        }

        private bool HasStock()
        {
            return Data.Stock.Exists(v => v.Remaining > 0);
        }

        private int CardNumber(byte[] r)
        {
            Encoding.ASCII.GetBytes(Data.CardNumber.PadRight(9).Substring(0, 9)).CopyTo(r, 0);
            byte[] date = Bcd(Clock.ToString("yyyyMMddHHmm"));
            date.CopyTo(r, 15);
            return Ok;
        }

        private static byte[] Bcd(string digits)
        {
            byte[] result = new byte[digits.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (byte)(((digits[2 * i] - '0') << 4) | (digits[2 * i + 1] - '0'));
            }
            return result;
        }

        private byte RepReached
        {
            get { return (byte)(Clock >= LockDate.AddDays(-15) ? 1 : 0); }
        }

        private byte LockReached
        {
            get { return (byte)(Clock >= LockDate ? 1 : 0); }
        }

        /// <summary>The state block TaxCard.ReadTaxState reads (cmd 16).</summary>
        private int State(byte[] r)
        {
            r[0] = (byte)(HasStock() ? 0 : 1);
            r[1] = RepReached;
            r[2] = LockReached;
            r[3] = (byte)(Data.Machine == 0 ? 1 : 0);
            r[4] = (byte)(Data.Machine & 0xFF);
            r[6] = 1;
            WriteTypeBlock(r, 39);
            r[1000] = (byte)(Data.Machine >> 8);
            return Ok;
        }

        /// <summary>The 26-byte reporting records of the invoice types (state and card information block).</summary>
        private void WriteTypeBlock(byte[] r, int start)
        {
            int[] types = { 0, 2, 11, 12, 41, 42, 51 };
            for (int i = 0; i < types.Length; i++)
            {
                int at = start + i * 26;
                r[at] = (byte)types[i];
                r[at + 1] = RepReached;
                r[at + 2] = LockReached;
                Bcd(LastReport.ToString("yyyyMMddHHmm")).CopyTo(r, at + 8);
                Bcd(LockDate.AddMonths(-1).AddDays(1).ToString("yyyyMMdd")).CopyTo(r, at + 14);
                Bcd(LockDate.ToString("yyyyMMdd")).CopyTo(r, at + 18);
            }
        }

        /// <summary>The invoice volume in use for a type: the first with invoices left.</summary>
        private StockVolume VolumeOf(int type)
        {
            return Data.Stock.Find(v => v.InvType == type && v.Remaining > 0);
        }

        /// <summary>Next invoice (cmd 5 with 7 or 8 parameters; the 8th is the type).</summary>
        private int CurrentCode(List<string> p, byte[] r)
        {
            int type = p.Count > 7 ? int.Parse(p[7]) : 0;
            StockVolume volume = VolumeOf(type);
            if (volume == null)
            {
                return NoStock;
            }
            BitConverter.GetBytes(volume.StartNo + volume.Used).CopyTo(r, 0);
            Bcd(volume.InvCode.PadLeft(10, '0')).CopyTo(r, 4);
            r[9] = (byte)(46 + (int)Math.Round(Math.Log10(Data.InvLimit)));
            BitConverter.GetBytes(volume.StartNo + volume.Count - 1).CopyTo(r, 10);
            return Ok;
        }

        /// <summary>The cipher of the next invoice (cmd 25): a hash of seller, amounts and buyer.</summary>
        private int Cipher(List<string> p, byte[] r)
        {
            pendingCipher = Hash(Data.TaxCode + "|" + p[3] + "|" + p[4] + "|" + p[5] + "|" + Clock.ToString("yyyyMMdd"), 54);
            byte[] bytes = Encoding.ASCII.GetBytes(pendingCipher);
            BitConverter.GetBytes((ushort)bytes.Length).CopyTo(r, 0);
            bytes.CopyTo(r, 2);
            return Ok;
        }

        private static string Hash(string text, int digits)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder result = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    result.Append((b % 100).ToString("00"));
                }
                while (result.Length < digits)
                {
                    result.Append(result.ToString());
                }
                return result.ToString(0, digits);
            }
        }

        /// <summary>Undoes TaxCard.CreateInvoice's scrambling of the invoice number.</summary>
        private static string DecodeNumber(string encoded)
        {
            int length = encoded.Length / 2;
            byte[] raw = new byte[length];
            for (int i = 0; i < length; i++)
            {
                raw[i] = (byte)(((encoded[2 * i] - 97) << 4) | (encoded[2 * i + 1] - 107));
                raw[i] ^= 193;
                raw[i] ^= (byte)(i % 16);
            }
            for (int i = 0; i < length - 3; i++)
            {
                raw[i] ^= raw[length - 1 - i % 3];
            }
            return Encoding.ASCII.GetString(raw);
        }

        /// <summary>Issues the next invoice of the volume whose code is sent (cmd 5 with the invoice data).</summary>
        private int Issue(byte[] packet, List<string> p, byte[] r)
        {
            StockVolume volume = Data.Stock.Find(v => v.InvCode == p[2] && v.Remaining > 0);
            if (volume == null)
            {
                return NoStock;
            }
            uint number = volume.StartNo + volume.Used;
            if (uint.Parse(DecodeNumber(p[3])) != number)
            {
                return NumberMismatch;
            }
            // The offset is 80, +32/-64 for three decimals, +16 for a negative invoice, + a few for the rate.
            bool negative = ((int.Parse(p[0]) - 80) % 32 + 32) % 32 >= 16;
            double tax = double.Parse(p[4]) * (negative ? -1 : 1);
            double amount = double.Parse(p[5]) * (negative ? -1 : 1);
            int buyerLength = (int)BitConverter.ToUInt32(packet, 1000);
            int detailAt = 1004 + buyerLength + 4;
            int detailLength = BitConverter.ToUInt16(packet, detailAt);
            int goodsAt = detailAt + 2 + detailLength;
            int goodsLength = BitConverter.ToUInt16(packet, goodsAt);
            int remarkAt = goodsAt + 2 + goodsLength;
            int remarkLength = BitConverter.ToUInt16(packet, remarkAt);
            byte[] record = new byte[remarkAt + 2 + remarkLength - 1000];
            Array.Copy(packet, 1000, record, 0, record.Length);

            IssuedInvoice invoice = new IssuedInvoice();
            invoice.InvType = volume.InvType;
            invoice.InvCode = volume.InvCode;
            invoice.InvNo = number;
            invoice.Date = Clock;
            invoice.Amount = amount;
            invoice.Tax = tax;
            invoice.Period = (LockDate.Year * 12 + LockDate.Month) % 256;
            invoice.SeqNo = (uint)Issued.FindAll(i => i.InvType == volume.InvType).Count + 1;
            invoice.Cipher = pendingCipher.Length > 0 ? pendingCipher : Hash(Data.TaxCode + "|" + p[3] + "|" + p[4] + "|" + p[5], 54);
            invoice.Verify = Hash(invoice.InvCode + invoice.InvNo + invoice.Cipher, 20);
            invoice.Record = record;
            pendingCipher = "";
            volume.Used++;
            Issued.Add(invoice);

            Array.Clear(r, 0, r.Length);
            int pos = Encoding.ASCII.GetBytes(invoice.Cipher, 0, invoice.Cipher.Length, r, 0);
            pos++;
            WriteClock(r, pos);
            r[pos + 12] = (byte)(HasStock() ? 0 : 1);
            r[pos + 15] = 1;
            int end = pos + 16 + Encoding.ASCII.GetBytes(invoice.Verify, 0, invoice.Verify.Length, r, pos + 16);
            r[end + 1] = (byte)invoice.Period;
            byte[] index = BitConverter.GetBytes((uint)Issued.Count);
            Array.Reverse(index);
            index.CopyTo(r, end + 6);
            BitConverter.GetBytes(invoice.SeqNo).CopyTo(r, end + 10);
            return Ok;
        }

        /// <summary>
        /// Invoice queries (cmd 4): a month's count without parameters (sub 1: this month, 2: the
        /// one before ...), details by index or by code and number. The card numbers the invoices
        /// of the month last counted from that count on (TaxCard.GetInvDetail adds the count to
        /// the month's index).
        /// </summary>
        private int Query(int sub, List<string> p, byte[] r)
        {
            if (p.Count == 0)
            {
                countedMonth = Clock.AddMonths(1 - Math.Max(sub, 1));
                BitConverter.GetBytes((uint)CountedInvoices().Count).CopyTo(r, 0);
                return Ok;
            }
            IssuedInvoice invoice = null;
            if (sub == 2 && p.Count == 1)
            {
                List<IssuedInvoice> month = CountedInvoices();
                int index = int.Parse(p[0]) - (countedMonth == null ? 0 : month.Count);
                invoice = index >= 0 && index < month.Count ? month[index] : null;
            }
            else if (sub == 3)
            {
                invoice = Issued.Find(i => i.InvCode == p[0] && i.InvNo == uint.Parse(p[1]));
            }
            if (invoice == null)
            {
                return NoSuchInvoice;
            }
            WriteDetail(invoice, r);
            return Ok;
        }

        /// <summary>The invoices of the month last counted; before any count, of the clock's month.</summary>
        private List<IssuedInvoice> CountedInvoices()
        {
            DateTime month = countedMonth ?? Clock;
            return Issued.FindAll(i => i.Date.Year == month.Year && i.Date.Month == month.Month);
        }

        /// <summary>An invoice in the layout TaxCard.ParseInvDetail reads.</summary>
        private void WriteDetail(IssuedInvoice invoice, byte[] r)
        {
            r[0] = (byte)invoice.InvType;
            Encoding.ASCII.GetBytes(invoice.InvCode).CopyTo(r, 1);
            BitConverter.GetBytes(invoice.InvNo).CopyTo(r, 21);
            r[25] = (byte)(invoice.Date.Year / 100);
            r[26] = (byte)(invoice.Date.Year % 100);
            r[27] = (byte)invoice.Date.Month;
            r[28] = (byte)invoice.Date.Day;
            r[29] = (byte)invoice.Date.Hour;
            r[30] = (byte)invoice.Date.Minute;
            r[31] = (byte)invoice.Date.Second;
            BitConverter.GetBytes(invoice.Amount).CopyTo(r, 32);
            BitConverter.GetBytes(invoice.Tax).CopyTo(r, 40);
            BitConverter.GetBytes(invoice.Amount == 0 ? 0 : Math.Round(invoice.Tax / invoice.Amount, 3)).CopyTo(r, 48);
            r[56] = (byte)(invoice.Cancelled ? 1 : 0);
            r[57] = (byte)invoice.Period;
            BitConverter.GetBytes((uint)(Issued.IndexOf(invoice) + 1)).CopyTo(r, 58);
            BitConverter.GetBytes(invoice.SeqNo).CopyTo(r, 62);
            byte[] sign = Encoding.ASCII.GetBytes(invoice.Verify);
            BitConverter.GetBytes((ushort)sign.Length).CopyTo(r, 73);
            sign.CopyTo(r, 75);
            BitConverter.GetBytes((ushort)invoice.Record.Length).CopyTo(r, 75 + sign.Length);
            invoice.Record.CopyTo(r, 77 + sign.Length);
        }

        /// <summary>The stock list (cmd 13/1) in the layout TaxCard.ParseInvStock reads.</summary>
        private int StockList(byte[] r)
        {
            List<StockVolume> volumes = Data.Stock.FindAll(v => v.Remaining > 0);
            BitConverter.GetBytes((ushort)volumes.Count).CopyTo(r, 0);
            for (int i = 0; i < volumes.Count; i++)
            {
                int at = 2 + i * 29;
                r[at] = (byte)volumes[i].InvType;
                Encoding.ASCII.GetBytes(volumes[i].InvCode).CopyTo(r, at + 1);
                BitConverter.GetBytes(volumes[i].StartNo + volumes[i].Used).CopyTo(r, at + 21);
                BitConverter.GetBytes(volumes[i].Remaining).CopyTo(r, at + 25);
            }
            return Ok;
        }

        /// <summary>Returns the unused invoices of the listed volume (cmd 13/0: kind, index).</summary>
        private int ReturnVolume(List<string> p, byte[] r)
        {
            List<StockVolume> volumes = Data.Stock.FindAll(v => v.Remaining > 0);
            int index = int.Parse(p[1]);
            if (index < 0 || index >= volumes.Count)
            {
                return NoStock;
            }
            volumes[index].Count = volumes[index].Used;
            r[0] = (byte)(HasStock() ? 0 : 1);
            return Ok;
        }

        /// <summary>Writes the purchased volumes waiting on the device into its stock (cmd 19/0).</summary>
        private int AllotPurchases(List<string> p, byte[] r)
        {
            if (Data.Purchases.Count == 0)
            {
                return NoStock;
            }
            Data.Stock.AddRange(Data.Purchases);
            Data.Purchases.Clear();
            BitConverter.GetBytes((ushort)0).CopyTo(r, 0);
            return Ok;
        }

        /// <summary>Copy-tax (cmd 11): closes the period of the type in byte 1001 and moves the lock date on.</summary>
        private int Report(byte[] packet, byte[] r)
        {
            int type = packet[1001];
            LastReport = Clock;
            LockDate = new DateTime(Clock.Year, Clock.Month, 1).AddMonths(1).AddDays(14);
            r[1] = (byte)(Data.Machine >> 8);
            r[2] = (byte)(Clock.Year % 100);
            r[4] = (byte)Clock.Month;
            r[6] = (byte)Clock.Day;
            r[8] = (byte)Clock.Hour;
            r[9] = (byte)(HasStock() ? 0 : 1);
            r[12] = (byte)(Data.Machine == 0 ? 1 : 0);
            r[14] = (byte)(Data.Machine & 0xFF);
            Bcd(Clock.ToString("yyMMddHHmmss")).CopyTo(r, 16);
            r[346] = 1;
            r[347] = (byte)LockDate.Month;
            r[348] = (byte)Clock.Month;
            return Ok;
        }

        /// <summary>The queries of cmd 21, chosen by the first parameter.</summary>
        private int Query21(int sub, byte[] packet, List<string> p, byte[] r)
        {
            string what = p.Count > 0 ? p[0] : "";
            switch (what)
            {
                case "S7756":
                    return Block(Encoding.UTF8.GetBytes(Data.CompanyName), r);
                case "CompanyInfo":
                    return Block(Encoding.UTF8.GetBytes(Data.TaxCode + "|" + Data.CompanyName), r);
                case "FileHash":
                    if (sub == 1)
                    {
                        files["FileHash"] = Sub(packet, 1000, int.Parse(p[1]));
                        return Ok;
                    }
                    byte[] hash;
                    files.TryGetValue("FileHash", out hash);
                    (hash ?? new byte[4]).CopyTo(r, 0);
                    return Ok;
                case "CSDate":
                    BitConverter.GetBytes((ushort)2).CopyTo(r, 0);
                    Encoding.ASCII.GetBytes(LastReport.ToString("yyyy-MM-dd")).CopyTo(r, 2);
                    Encoding.ASCII.GetBytes(LockDate.ToString("yyyy-MM-dd")).CopyTo(r, 12);
                    return Ok;
                case "TaxRepComm":
                    return RepComm(int.Parse(p[1]), int.Parse(p[2]), r);
                case "MonthStat":
                    return int.Parse(p[1]) <= Clock.Month ? Ok : 83;
                case "HistStat":
                    return Ok;
                case "S4884":
                    // ApplyRemoteResetTaxCard: the 8 request bytes the tax office signs.
                    new byte[8].CopyTo(r, 2);
                    return Ok;
                case "5500":
                    {
                        // UpdateRemoteResetTaxCard: "BG" and the new company record "TaxCode|CompanyName".
                        string[] record = Encoding.UTF8.GetString(r, 2, int.Parse(p[1]) - 2).Split('|');
                        if (record.Length != 2)
                        {
                            return UnknownCommand;
                        }
                        Data.TaxCode = record[0];
                        Data.CompanyName = record[1];
                        return Ok;
                    }
                default:
                    return UnknownCommand;
            }
        }

        private static byte[] Sub(byte[] source, int start, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(source, start, result, 0, length);
            return result;
        }

        private static int Block(byte[] bytes, byte[] r)
        {
            BitConverter.GetBytes((ushort)bytes.Length).CopyTo(r, 0);
            bytes.CopyTo(r, 2);
            return Ok;
        }

        /// <summary>Per invoice type of the month: issued/voided, positive/negative counts and sums.</summary>
        private int RepComm(int year, int month, byte[] r)
        {
            List<int> types = new List<int>();
            foreach (IssuedInvoice i in Issued)
            {
                if (i.Date.Year == year && i.Date.Month == month && !types.Contains(i.InvType))
                {
                    types.Add(i.InvType);
                }
            }
            BitConverter.GetBytes((ushort)types.Count).CopyTo(r, 0);
            for (int t = 0; t < types.Count; t++)
            {
                int at = 2 + t * 81;
                r[at] = (byte)types[t];
                for (int kind = 0; kind < 4; kind++)
                {
                    bool negative = kind >= 2;
                    bool cancelled = kind % 2 == 1;
                    uint count = 0;
                    double amount = 0, tax = 0;
                    foreach (IssuedInvoice i in Issued)
                    {
                        if (i.Date.Year == year && i.Date.Month == month && i.InvType == types[t] && (i.Amount < 0) == negative && i.Cancelled == cancelled)
                        {
                            count++;
                            amount += Math.Abs(i.Amount);
                            tax += Math.Abs(i.Tax);
                        }
                    }
                    BitConverter.GetBytes(count).CopyTo(r, at + 1 + kind * 20);
                    BitConverter.GetBytes(amount).CopyTo(r, at + 5 + kind * 20);
                    BitConverter.GetBytes(tax).CopyTo(r, at + 13 + kind * 20);
                }
            }
            return Ok;
        }

        /// <summary>
        /// The device's storage files (cmd 35): its own oil stock, read by "[2018]" and written by
        /// "[1797]"/"[1E04]", and the report disk's (BSP) oil stock, read by "[1801]" and written by "[200C]".
        /// </summary>
        private int Storage(byte[] packet, List<string> p, byte[] r)
        {
            string tag = p[0].Substring(0, 6);
            switch (tag)
            {
                case "[2018]":
                    return Block(files["[2018]"], r);
                case "[1801]":
                    return Block(files["[1801]"], r);
                case "[1797]":
                case "[1E04]":
                    files["[2018]"] = Sub(packet, 1000, int.Parse(p[1]));
                    return Ok;
                case "[200C]":
                    files["[1801]"] = Sub(packet, 1000, int.Parse(p[1]));
                    return Ok;
                default:
                    return UnknownCommand;
            }
        }

        /// <summary>Allots invoices to/from a sub device (jsk_operate_r 34/35): not kept by this device.</summary>
        public int Allot(int function, short slot, string deviceCode, byte[] inData, ushort inLength, byte[] outData, ref ushort outLength)
        {
            outLength = 0;
            return UnknownCommand;
        }
    }
}
