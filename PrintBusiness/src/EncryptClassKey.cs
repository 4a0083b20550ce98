/*
 * Provides AES (Rijndael) encryption in ECB mode with PKCS7 padding, carrying the cipher text as
 * an uppercase hex string, plus a byte-wise XOR-then-Base64 transform. AesEncrypt pairs with
 * AesDecrypt through toHex and PraseHexStr2Byte. AesDecryptForJson decrypts a JSON object and
 * returns its "key" field; on any failure it logs and returns an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrintBusiness
{
    public class EncryptClassKey
    {
        private static readonly ILog _logKey = LogManager.GetLogger(typeof(EncryptClassKey));
        public static string AesEncrypt(String str, String key)
        {
            // Null or empty input returns null, not an empty string.
            if (String.IsNullOrEmpty(str)) return null;
            Byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);

            // The key's UTF-8 bytes must number 16, 24 or 32, the AES key sizes, or setting Key
            // throws. ECB mode uses no IV.
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            ICryptoTransform cTransform = rm.CreateEncryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return toHex(resultArray);
        }

        /// <summary>
        /// XORs each UTF-8 byte with 0x01 and Base64-encodes the result. For "A" (0x41) the byte
        /// becomes 0x40, which encodes as "QA==". Applying the XOR again restores the original
        /// bytes.
        /// </summary>
        public static string Newstr(string str)
        {
            byte[] s = Encoding.UTF8.GetBytes(str);
           byte[] ss = new byte[s.Length];
           byte temp = 0x01;
           for (int i = 0; i < s.Length; i++)
           {
                ss[i] = (byte)(s[i] ^ temp);
           }
            string CreateAfterbase64 = Convert.ToBase64String(ss);
           return CreateAfterbase64;
        }
        public static String AesDecrypt(String str, String key)
        {
            if (String.IsNullOrEmpty(str)) return null;
            Byte[] toEncryptArray = PraseHexStr2Byte(str);

            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            ICryptoTransform cTransform = rm.CreateDecryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Encoding.UTF8.GetString(resultArray);
        }

        public static String AesDecryptForJson(String str, String key)
        {
            try
            {
                string newstr = AesDecrypt(str, key);
                // A result that is not a JSON object, or has no "key" property, throws and lands
                // in the catch below.
                JObject jo = (JObject)JsonConvert.DeserializeObject(newstr);
                string newkey = jo["key"].ToString();
                return newkey;
            }
            catch (Exception ex)
            {
                _logKey.Error(ex.ToString());
                return string.Empty;
            }
           
        }
        public static Byte[] PraseHexStr2Byte(String str)
        {
            // Reads two hex digits per byte, and an odd trailing character is dropped: "4A1" gives
            // the single byte 0x4A. Non-hex characters make int.Parse throw.
            Byte[] result = new Byte[str.Length / 2];
            for (int i = 0; i < str.Length / 2; i++)
            {
                int high = int.Parse(str.Substring(i*2, 1), System.Globalization.NumberStyles.HexNumber);
                int low = int.Parse(str.Substring(i * 2 + 1, 1), System.Globalization.NumberStyles.HexNumber);
               // Example: "4A" gives high 4 and low 10, so 4*16+10 = 74.
               result[i] = (Byte)(high*16+low);
            }
            return result;
        }

        /// <summary>
        /// Returns "" for null or empty arrays. Otherwise each byte becomes two uppercase hex
        /// digits, so the output is twice as long as the input.
        /// </summary>
        private static String toHex(Byte[] bb)
        {
            String result = "";
            if (bb != null)
            {
                for (int i = 0; i < bb.Length; i++)
                {
                    result += bb[i].ToString("X2").ToUpper();
                }
            }
            return result;
        }
    }
}
