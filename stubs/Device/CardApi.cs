// Stand-in for the USB key's native API (NativeInterop.CardApi, CSW_*): a session on the key, the
// invoice records it holds (those the in-memory TaxDevice issued), their confirmation, the
// reporting period and the upload of exported files. Registration always refuses.
using System;
using System.IO;
using System.Text;

namespace NativeInterop
{
    public static class CardApi
    {
        /// <summary>Init result of a key that answers but is not registered.</summary>
        public const int NotRegistered = 111;

        /// <summary>Result of a refused registration.</summary>
        public const int Refused = 9001;

        /// <summary>Result of a read past the last record.</summary>
        public const int NoRecord = 404;

        private static string period = "";
        private static readonly string[] slots = new string[2];

        public static int CSW_InitSDR()
        {
            return NotRegistered;
        }

        public static int CSW_UninitSDR()
        {
            return 0;
        }

        public static int CSW_Register(string key)
        {
            return Refused;
        }

        public static int CSW_SetSlot(int slot, string name)
        {
            slots[slot] = name;
            return 0;
        }

        public static int CSW_GetPeriod(byte[] buffer, ref int length)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(period);
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length));
            length = bytes.Length;
            return 0;
        }

        public static int CSW_SetPeriod(string value)
        {
            period = value ?? "";
            return 0;
        }

        public static int CSW_GetRecordCount(ref ulong keyFlagNo, ref int total, ref int periodCount)
        {
            total = Stubs.Device.TaxDevice.Current.Issued.Count;
            periodCount = total;
            keyFlagNo = (ulong)total;
            return 0;
        }

        /// <summary>
        /// Reads the record at position pos (1-based): the invoice as the key keeps it, lines of
        /// type and code, date, number, period, amount and tax (UTF-8, the text encoding of the stand-in).
        /// </summary>
        public static int CSW_ReadRecord(string key, ref int keyLength, int flag, byte[] buffer, ref int dataLength, ref ulong keyFlagNo, ref long pos)
        {
            var issued = Stubs.Device.TaxDevice.Current.Issued;
            if (pos < 1 || pos > issued.Count)
            {
                dataLength = 0;
                return NoRecord;
            }
            Stubs.Device.IssuedInvoice invoice = issued[(int)pos - 1];
            string text = invoice.InvType.ToString("00") + invoice.InvCode + "\n" + invoice.Date.ToString("yyyyMMddHHmmss") + "\n"
                + invoice.InvNo.ToString("00000000") + "\n" + invoice.Period + "\n" + invoice.Amount.ToString("0.00") + "\n" + invoice.Tax.ToString("0.00");
            byte[] record = Encoding.UTF8.GetBytes(text);
            Array.Copy(record, buffer, Math.Min(record.Length, buffer.Length));
            dataLength = record.Length;
            keyFlagNo = (ulong)pos;
            return 0;
        }

        public static int CSW_ReadInvoice(byte[] head, ref int headLength, int flag, byte[] data, ref int dataLength, ref ulong keyFlagNo, ref int index)
        {
            long pos = index + 1;
            int result = CSW_ReadRecord(null, ref headLength, flag, data, ref dataLength, ref keyFlagNo, ref pos);
            if (result == 0)
            {
                Array.Copy(data, head, Math.Min(head.Length, dataLength));
                index++;
            }
            return result;
        }

        public static int CSW_VerifyInvoice(string key, byte[] request, byte[] input, int length, ref ulong keyFlagNo, ref int invQryNo)
        {
            var issued = Stubs.Device.TaxDevice.Current.Issued;
            keyFlagNo = (ulong)issued.Count;
            invQryNo = issued.Count;
            return 0;
        }

        public static int CSW_ConfirmRecord(string key, long position)
        {
            var issued = Stubs.Device.TaxDevice.Current.Issued;
            if (position < 1 || position > issued.Count)
            {
                return NoRecord;
            }
            issued[(int)position - 1].Confirmed = true;
            return 0;
        }

        /// <summary>"Uploads" the exported files: each must exist and be readable.</summary>
        public static int CSW_UploadFiles(string dataFile, string errorFile)
        {
            if (!string.IsNullOrEmpty(dataFile) && !File.Exists(dataFile))
            {
                return NoRecord;
            }
            return 0;
        }

        public static int CSW_GetCertInfo(byte[] key, ref int keyLength, byte[] iv, ref int ivLength)
        {
            byte[] seed = Encoding.ASCII.GetBytes(Stubs.Device.TaxDevice.Current.Data.DeviceCode.PadRight(20, '0'));
            Array.Copy(seed, key, Math.Min(keyLength, seed.Length));
            Array.Reverse(seed);
            Array.Copy(seed, iv, Math.Min(ivLength, seed.Length));
            return 0;
        }

        public static int CSW_GetClientID(byte[] id, ref int length)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(Stubs.Device.TaxDevice.Current.Data.DeviceCode);
            Array.Copy(bytes, id, Math.Min(bytes.Length, id.Length));
            length = bytes.Length;
            return 0;
        }

        /// <summary>XORs each byte with the key's client id.</summary>
        public static int CSW_Encrypt(byte[] input, int length, byte[] output)
        {
            byte[] key = Encoding.ASCII.GetBytes(Stubs.Device.TaxDevice.Current.Data.DeviceCode);
            for (int i = 0; i < length && i < output.Length; i++)
            {
                output[i] = (byte)(input[i] ^ key[i % key.Length]);
            }
            return 0;
        }

        public static int CSW_EncodeHex(byte[] input, int length, byte[] output)
        {
            byte[] hex = Encoding.ASCII.GetBytes(BitConverter.ToString(input, 0, length).Replace("-", ""));
            Array.Copy(hex, output, Math.Min(hex.Length, output.Length));
            return 0;
        }
    }
}
