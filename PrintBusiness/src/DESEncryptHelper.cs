/*
 * Encrypts and decrypts strings with DES, using one static key string as both key and IV and
 * Base64 for the cipher text. Both methods return "NO" for null or empty input. Plain-text bytes
 * use Encoding.Default on both sides, so a round trip depends on the same system code page.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PrintBusiness
{
    public class DESEncryptHelper
    {
        //默认密钥向量 
        private static string s_key = "Tm8y}p0D";

        ///   <summary> 
        ///   DES加密字符串 
        ///   </summary> 
        ///   <param   name="str">待加密字符串</param> 
        ///   <returns>加密后的字符串</returns> 
        public static string Encrypt(string str)
        {
            // With num at 9, the loop doubles the key until it has at least nine characters, and
            // then the first eight are kept. An eight-character key comes back unchanged.
            int num = 9;
            if (string.IsNullOrEmpty(str))
            {
                return "NO";
            }
            string str2 = Convert.ToString(s_key);
            while (str2.Length < num)
            {
                str2 = str2 + str2;
            }
            // The trimmed key is written back to the shared static field, so later calls use the
            // eight-character form.
            s_key = str2.Substring(0, 8);

            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            byte[] bytes = Encoding.Default.GetBytes(str);
            // DES needs an 8-byte key, so the key must encode to exactly eight UTF-8 bytes or the
            // setter throws.
            provider.Key = Encoding.UTF8.GetBytes(s_key);
            provider.IV = Encoding.UTF8.GetBytes(s_key);
            MemoryStream stream = new MemoryStream();
            CryptoStream stream2 = new CryptoStream(stream, provider.CreateEncryptor(), CryptoStreamMode.Write);
            stream2.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock writes the padded last block; without it the output would be short.
            stream2.FlushFinalBlock();
            return Convert.ToBase64String(stream.ToArray());
        }


        /// <summary>
        ///   DES解密字符串 
        ///   </summary> 
        ///   <param   name="pToDecrypt">待解密的字符串</param> 
        ///   <returns>解密后的字符串</returns> 
        public static string Decrypt(string pToDecrypt)
        {
            int num = 9;
            if (string.IsNullOrEmpty(pToDecrypt))
            {
                return "NO";
            }
            string str2 = Convert.ToString(s_key);
            while (str2.Length < num)
            {
                str2 = str2 + str2;
            }
            s_key = str2.Substring(0, 8);

            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            // Input must be valid Base64 produced by Encrypt with the same key, or
            // FromBase64String or FlushFinalBlock throws; this method has no catch.
            byte[] buffer = Convert.FromBase64String(pToDecrypt);
            provider.Key = Encoding.UTF8.GetBytes(s_key);
            provider.IV = Encoding.UTF8.GetBytes(s_key);
            MemoryStream stream = new MemoryStream();
            CryptoStream stream2 = new CryptoStream(stream, provider.CreateDecryptor(), CryptoStreamMode.Write);
            stream2.Write(buffer, 0, buffer.Length);
            stream2.FlushFinalBlock();
            return Encoding.Default.GetString(stream.ToArray());
        }
    }
}
