using System;
using System.Configuration;
using System.IO;
using System.Text;

namespace Alritec.FTaxBase
{
    /// <summary>Byte, date and settings helpers the tax-card layer uses.</summary>
    public static class CommonTool
    {
        /// <summary>
        /// A card date of count bytes from offset: mode 2 is binary with the year in two bytes
        /// (century, year of century), mode 1 is BCD with a two-digit year; the fields follow as
        /// month, day, hour, minute, second as far as count reaches.
        /// </summary>
        public static DateTime AcqTaxDateTime(byte[] buffer, int offset, int count, int mode)
        {
            int[] fields = { 2000, 1, 1, 0, 0, 0 };
            int pos = offset;
            int field = 0;
            if (mode == 2)
            {
                fields[0] = buffer[pos] * 100 + buffer[pos + 1];
                pos += 2;
            }
            else
            {
                fields[0] = 2000 + FromBcd(buffer[pos]);
                pos += 1;
            }
            for (field = 1; field < 6 && pos < offset + count; field++, pos++)
            {
                fields[field] = mode == 2 ? buffer[pos] : FromBcd(buffer[pos]);
            }
            return new DateTime(fields[0], fields[1], fields[2], fields[3], fields[4], fields[5]);
        }

        /// <summary>A date from separate parts: two-digit year, month, day, hour (minute, second).</summary>
        public static DateTime AcqTaxDateTime(byte year, byte month, byte day, byte hour)
        {
            return new DateTime(2000 + year, month, day, hour, 0, 0);
        }

        public static DateTime AcqTaxDateTime(byte year, byte month, byte day, byte hour, byte minute, byte second, int millisecond)
        {
            return new DateTime(2000 + year, month, day, hour, minute, second, millisecond);
        }

        private static int FromBcd(byte value)
        {
            return (value >> 4) * 10 + (value & 0x0F);
        }

        public static byte[] ByteArrayMerge(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }

        public static byte[] GetSubArray(byte[] source, int start, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(source, start, result, 0, length);
            return result;
        }

        /// <summary>The zero-terminated text from offset; end is the index of the terminator.</summary>
        public static string GetStingByteArray(byte[] buffer, int offset, out int end)
        {
            end = offset;
            while (end < buffer.Length && buffer[end] != 0)
            {
                end++;
            }
            return Encoding.ASCII.GetString(buffer, offset, end - offset);
        }

        public static string GetStingByteArray(byte[] buffer, int offset)
        {
            int end;
            return GetStingByteArray(buffer, offset, out end);
        }

        public static string GetStingByteArray(byte[] buffer)
        {
            return GetStingByteArray(buffer, 0);
        }

        /// <summary>length bytes from offset as text, without padding zeros or blanks.</summary>
        public static string GetStringFromBuffer(byte[] buffer, int offset, int length)
        {
            return Encoding.ASCII.GetString(buffer, offset, Math.Min(length, buffer.Length - offset)).TrimEnd('\0', ' ').Trim();
        }

        public static long ToPow10(int exponent)
        {
            long result = 1;
            for (int i = 0; i < exponent; i++)
            {
                result *= 10;
            }
            return result;
        }

        /// <summary>A folder under the user's application data, created when missing.</summary>
        public static string GetAppDataPath(string folder)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), folder);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The sign server type of the settings (InvSignServer), "RTU" by default.</summary>
        public static string GetInvSignServer()
        {
            return ConfigurationManager.AppSettings["InvSignServer"] ?? "RTU";
        }

        /// <summary>This client's machine (issuing terminal) number of the settings (Machine), "0" by default.</summary>
        public static string GetMachine()
        {
            return ConfigurationManager.AppSettings["Machine"] ?? "0";
        }
    }

    /// <summary>Decodes byte 2 of the card's identity reply: compress code (high nibble) and machine (low nibble).</summary>
    public static class CardInfoReader
    {
        public static string GetCompressCode(byte value)
        {
            return (value >> 4).ToString();
        }

        public static int GetMachine(byte value)
        {
            return value & 0x0F;
        }
    }
}

namespace TaxCodeConstants
{
    public static class InvoiceCodes
    {
        /// <summary>An invoice/authorisation code is invalid when blank or not all digits.</summary>
        public static bool IsInvalid(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return true;
            }
            foreach (char c in code.Trim())
            {
                if (!char.IsDigit(c))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
