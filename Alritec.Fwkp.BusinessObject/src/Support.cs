using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using log4net;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>Result texts and numeric constants the line setters use.</summary>
    internal static class OutputCode
    {
        internal const string Invoice_0001 = "0001";
        internal const string Invoice_1 = "1";
        internal const string Invoice_ZeroText = "0";
        internal const string Invoice_TipDigit = "-";
    }

    /// <summary>Separator of the fields the registration store joins into one text.</summary>
    internal static class SplitUtil
    {
        internal const string FIRST_SPLIT = "|";
    }

    /// <summary>Whether debug-only samples run (off).</summary>
    internal static class Debug
    {
        internal static bool Debugging = false;
    }

    /// <summary>Serialised form of a record sent to the card.</summary>
    internal static class SerializeUtil
    {
        internal static byte[] Serialize(InvoiceRecord fpxx)
        {
            return fpxx.Seriealize();
        }
    }

    /// <summary>
    /// Tells a companion program about an issued invoice. No companion program exists here, so
    /// the message is written to the log.
    /// </summary>
    internal static class CommunicateWith51Util
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(CommunicateWith51Util));

        internal static void SendInvMsg(InvoiceType2 fplx, string fpdm, string fphm, int kind)
        {
            Logger.InfoFormat("invoice message {0} {1} {2} {3}", fplx, fpdm, fphm, kind);
        }
    }

    /// <summary>Reading the structured parts of an invoice remark.</summary>
    internal static class NotesUtil
    {
        /// <summary>A red-letter notice number: 16 digits.</summary>
        internal static bool CheckTzdh(string tzdh, string fplx)
        {
            return Regex.IsMatch(tzdh ?? "", "^[0-9]{16}$");
        }

        /// <summary>Field index of a remark whose fields are separated by spaces, or the default.</summary>
        internal static string GetInfo(string remark, int index, string dflt)
        {
            string[] parts = (remark ?? "").Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return index >= 0 && index < parts.Length ? parts[index] : dflt;
        }

        /// <summary>
        /// The withholding company named in a remark ("代开企业税号:... 代开企业名称:..."): its tax
        /// number and name; returns "" when the remark names none or both parts.
        /// </summary>
        internal static string GetDKQYFromInvNotes(string remark, out string zzsh, out string mc)
        {
            Match sh = Regex.Match(remark ?? "", "代开企业税号[:：]\\s*([0-9A-Z]+)");
            Match name = Regex.Match(remark ?? "", "代开企业名称[:：]\\s*(\\S+)");
            zzsh = sh.Success ? sh.Groups[1].Value : "";
            mc = name.Success ? name.Groups[1].Value : "";
            return sh.Success == name.Success ? "" : "代开企业信息不完整";
        }
    }

    /// <summary>Wraps goods names (MC) and units (DW) into the printed line widths.</summary>
    internal static class Common
    {
        internal static string[] ZheHang(string text, string kind)
        {
            if (text == null)
            {
                return null;
            }
            int width = kind == "DW" ? 8 : 36;
            List<string> lines = new List<string>();
            StringBuilder line = new StringBuilder();
            int n = 0;
            foreach (char c in text)
            {
                int w = c > 0x7F ? 2 : 1;
                if (n + w > width)
                {
                    lines.Add(line.ToString());
                    line.Length = 0;
                    n = 0;
                }
                line.Append(c);
                n += w;
            }
            lines.Add(line.ToString());
            return lines.ToArray();
        }
    }

    /// <summary>
    /// Exports an issued motor-vehicle invoice as a "field=value" text file into the JDC folder
    /// of the invoice store.
    /// </summary>
    internal class FPExport
    {
        public void Export(InvoiceRecord fpxx, bool legacy)
        {
            string dir = Path.Combine(InvoiceStore.Folder, "JDC");
            Directory.CreateDirectory(dir);
            StringBuilder sb = new StringBuilder();
            sb.Append("format=").Append(legacy ? "legacy" : "new").AppendLine();
            foreach (System.Reflection.FieldInfo field in typeof(InvoiceRecord).GetFields())
            {
                object value = field.GetValue(fpxx);
                if (value is string || value is bool || value is int || value is Enum)
                {
                    sb.Append(field.Name).Append('=').Append(value).AppendLine();
                }
            }
            File.WriteAllText(Path.Combine(dir, fpxx.fpdm + "_" + fpxx.fphm + ".txt"), sb.ToString(), Encoding.UTF8);
        }

        public void ExportLegacy(InvoiceRecord fpxx)
        {
            Export(fpxx, true);
        }
    }

    /// <summary>The IDEA block cipher (64-bit blocks, 128-bit key), ECB; a short last block is zero-padded.</summary>
    internal static class IDEA_Ctypt
    {
        private static ushort[] subKeys;

        internal static void SetCryptoKey(byte[] key)
        {
            ushort[] z = new ushort[52];
            byte[] k = new byte[16];
            Array.Copy(key, k, Math.Min(16, key.Length));
            for (int i = 0; i < 8; i++)
            {
                z[i] = (ushort)((k[2 * i] << 8) | k[2 * i + 1]);
            }
            for (int i = 8; i < 52; i++)
            {
                int b = i & ~7;
                int j = i & 7;
                ushort a1 = z[b - 8 + ((j + 1) & 7)];
                ushort a2 = z[b - 8 + ((j + 2) & 7)];
                z[i] = (ushort)((a1 << 9) | (a2 >> 7));
            }
            subKeys = z;
        }

        private static ushort Mul(ushort a, ushort b)
        {
            long x = a == 0 ? 0x10000 : a;
            long y = b == 0 ? 0x10000 : b;
            long r = (x * y) % 0x10001;
            return (ushort)(r == 0x10000 ? 0 : r);
        }

        internal static byte[] Crypto(byte[] data)
        {
            int len = (data.Length + 7) / 8 * 8;
            byte[] output = new byte[len];
            byte[] input = new byte[len];
            Array.Copy(data, input, data.Length);
            for (int off = 0; off < len; off += 8)
            {
                ushort x1 = (ushort)((input[off] << 8) | input[off + 1]);
                ushort x2 = (ushort)((input[off + 2] << 8) | input[off + 3]);
                ushort x3 = (ushort)((input[off + 4] << 8) | input[off + 5]);
                ushort x4 = (ushort)((input[off + 6] << 8) | input[off + 7]);
                int p = 0;
                for (int round = 0; round < 8; round++)
                {
                    x1 = Mul(x1, subKeys[p++]);
                    x2 = (ushort)(x2 + subKeys[p++]);
                    x3 = (ushort)(x3 + subKeys[p++]);
                    x4 = Mul(x4, subKeys[p++]);
                    ushort t0 = Mul((ushort)(x1 ^ x3), subKeys[p++]);
                    ushort t1 = Mul((ushort)(t0 + (x2 ^ x4)), subKeys[p++]);
                    t0 = (ushort)(t0 + t1);
                    x1 ^= t1;
                    x4 ^= t0;
                    ushort t = (ushort)(x2 ^ t0);
                    x2 = (ushort)(x3 ^ t1);
                    x3 = t;
                }
                ushort y1 = Mul(x1, subKeys[p++]);
                ushort y2 = (ushort)(x3 + subKeys[p++]);
                ushort y3 = (ushort)(x2 + subKeys[p++]);
                ushort y4 = Mul(x4, subKeys[p]);
                ushort[] y = { y1, y2, y3, y4 };
                for (int i = 0; i < 4; i++)
                {
                    output[off + 2 * i] = (byte)(y[i] >> 8);
                    output[off + 2 * i + 1] = (byte)y[i];
                }
            }
            return output;
        }
    }
}
