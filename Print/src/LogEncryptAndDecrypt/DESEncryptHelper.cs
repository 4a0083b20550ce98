using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Alritec.Framework.Plugin.Core;

namespace LogEncryptAndDecrypt
{
    /// <summary>
    /// 字符串加解密工具类
    /// </summary>
    public class DESEncryptHelper
    {
        /// <summary>
        /// 加密密钥
        /// </summary>
        private static string DESKey = "CoJaPvXMXZfqaU9abAvU4G==";

        #region 成员方法
        /// <summary>
        /// DES 加密函数
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        public static string Encrypt(string str)
        {
            // The key is shortened only when bLoginOut is not true; in that case it is also the
            // only time empty input returns "".
            if (MainEntry.bLoginOut != true)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return "";
                }
                string oldKey = Convert.ToString(DESKey);

                // DES needs an 8-byte key; shorter keys are doubled until they are long enough,
                // then cut to the first eight characters.
                if (oldKey.Length < 9)
                {
                    while (oldKey.Length < 9)  //加密的key必须是八位的长度, 所以通过迭代让自己和自己相加,截取前面八位
                    {
                        oldKey += oldKey;
                    }
                }

                string newKey = oldKey.Substring(0, 8);
                // The shortened key is written back to the static field, so later calls start from
                // the eight-character key.
                DESKey = newKey;
            }
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.Default.GetBytes(str);
            // The same bytes are used as both key and IV, so Decrypt must derive them the same
            // way.
            cryptoProvider.Key = Encoding.UTF8.GetBytes(DESKey);
            cryptoProvider.IV = Encoding.UTF8.GetBytes(DESKey);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(memoryStream, cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();
            string result = Convert.ToBase64String(memoryStream.ToArray());
            return result;
        }

        /// <summary>
        /// DES 解密函数
        /// </summary>
        /// <param name="pToDecrypt">要解密的字符串</param>
        public static string Decrypt(string pToDecrypt)
        {
            string newKey = null;
            if (MainEntry.bLoginOut != true)
            {
                if (string.IsNullOrEmpty(pToDecrypt))
                {
                    return "";
                }
                string oldKey = Convert.ToString(DESKey);

                if (oldKey.Length < 9)
                {
                    while (oldKey.Length < 9)  //加密的key必须是八位的长度, 所以通过迭代让自己和自己相加,截取前面八位
                    {
                        oldKey += oldKey;
                    }
                }

                newKey = oldKey.Substring(0, 8);
                DESKey = newKey;
            }

            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);
            DES.Key = Encoding.UTF8.GetBytes(DESKey);
            DES.IV = Encoding.UTF8.GetBytes(DESKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, DES.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            // Encrypt and Decrypt both use Encoding.Default, so the text only round-trips under
            // the same code page.
            return Encoding.Default.GetString(ms.ToArray());
        }
        #endregion
    }
}
