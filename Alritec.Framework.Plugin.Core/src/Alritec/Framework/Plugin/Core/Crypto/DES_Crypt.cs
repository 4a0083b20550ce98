/*
 * Triple DES encryption and decryption helpers: each static method builds a fresh
 * TripleDESCryptoServiceProvider, derives the key and optional IV from UTF-8 strings, and runs one
 * TransformFinalBlock call. Nothing is shared between calls. Encryption returns raw cipher bytes,
 * and DecryptBase64String expects Base64 text, so a caller pairing them must Base64-encode the
 * output of EncryptString itself. Every failure is swallowed and reported as null.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Alritec.Framework.Plugin.Core.Crypto
{
    public class DES_Crypt
    {
        public DES_Crypt()
        {
        }
        
        #region "加密方法 string->byte[] "
        /// <summary>
        /// 加密方法(字符trDESData为明文byEncKey为密钥)
        /// </summary>
        public static byte[] EncryptString(string trDESData, string byEncKey, CipherMode cipherMode = CipherMode.ECB, string iv = "12345678")
        {
            try
            {
                var desCrypto = new TripleDESCryptoServiceProvider();
                // The UTF-8 byte length of the key must be 16 or 24. A 24-character ASCII key
                // gives 24 bytes, but non-ASCII characters take several bytes each, so a key with
                // any other length throws and the method returns null.
                desCrypto.Key = Encoding.UTF8.GetBytes(byEncKey);
                desCrypto.Mode = cipherMode;
                if (cipherMode == CipherMode.CBC)
                {
                    // The IV is only applied in CBC mode, and its UTF-8 form must be exactly 8
                    // bytes (one block).
                    desCrypto.IV = Encoding.UTF8.GetBytes(iv);
                }
                ICryptoTransform desEncrypt = desCrypto.CreateEncryptor();
                byte[] buffer = Encoding.UTF8.GetBytes(trDESData);
                // Padding is left at the provider default, PKCS7, so the output rounds up to the
                // next multiple of 8: 5 plaintext bytes give 8, and 8 give 16.
                return desEncrypt.TransformFinalBlock(buffer, 0, buffer.Length);
            }
            catch (Exception)
            {
                // A bad key, bad IV or null input all end here, so callers must check for null
                // rather than catch.
                return null;
            }   
        }
        #endregion

        #region "加密方法 byte[] -> byte[]"
        /// <summary>
        /// byte[]--加密
        /// </summary>
        public static byte[] EncryptBytes(byte[] inputData, string byEncKey, CipherMode cipherMode = CipherMode.ECB, string iv = "12345678")
        {
            try
            {
                var desCrypto = new TripleDESCryptoServiceProvider();
                desCrypto.Key = Encoding.UTF8.GetBytes(byEncKey);
                desCrypto.Mode = cipherMode;
                if (cipherMode == CipherMode.CBC)
                {
                    desCrypto.IV = Encoding.UTF8.GetBytes(iv);
                }
                ICryptoTransform desEncrypt = desCrypto.CreateEncryptor();
                return desEncrypt.TransformFinalBlock(inputData, 0, inputData.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region "解密方法 string -> byte[]"
        /// <summary>
        /// 解密方法(字符rm24DESInfo为密文byDecKey为密钥)
        /// </summary>
        public static byte[] DecryptBase64String(string rm24DESInfo, string byDecKey, CipherMode cipherMode = CipherMode.ECB, string iv = "12345678")
        {
            try
            {
                var desCrypto = new TripleDESCryptoServiceProvider();
                desCrypto.Key = Encoding.UTF8.GetBytes(byDecKey);
                desCrypto.Mode = cipherMode;
                // PKCS7 is set explicitly here; it matches the default the encrypt methods rely
                // on, so their output strips cleanly.
                desCrypto.Padding = PaddingMode.PKCS7;
                if (cipherMode == CipherMode.CBC)
                {
                    desCrypto.IV = Encoding.UTF8.GetBytes(iv);
                }
                ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                // Malformed Base64 throws a FormatException, which the catch turns into null.
                byte[] bytes = Convert.FromBase64String(rm24DESInfo);
                // The result is plaintext bytes; decode them as UTF-8 to recover what
                // EncryptString was given.
                return desDecrypt.TransformFinalBlock(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region "解密方法 byte[] -> byte[]"
        /// <summary>
        /// byte[]--解密
        /// </summary>
        public static byte[] DecryptBytes(byte[] inputData, string byDecKey, CipherMode cipherMode = CipherMode.ECB, string iv = "12345678")
        {
            try
            {
                var desCrypto = new TripleDESCryptoServiceProvider();
                desCrypto.Key = Encoding.UTF8.GetBytes(byDecKey);
                desCrypto.Mode = cipherMode;
                desCrypto.Padding = PaddingMode.PKCS7;
                if (cipherMode == CipherMode.CBC)
                {
                    desCrypto.IV = Encoding.UTF8.GetBytes(iv);
                }
                ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                // Ciphertext whose length is not a multiple of 8, or whose final padding does not
                // check out, throws and yields null.
                return desDecrypt.TransformFinalBlock(inputData, 0, inputData.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }
}
