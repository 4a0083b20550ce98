using System.IO;
using System.Security.Cryptography;

namespace Alritec.Framework.Plugin.Core.Crypto
{
    /// <summary>AES (Rijndael, CBC, PKCS7) with the caller's key and IV.</summary>
    public static class AES_Crypt
    {
        public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (RijndaelManaged aes = new RijndaelManaged())
            using (ICryptoTransform transform = aes.CreateEncryptor(key, iv))
            {
                return Transform(transform, data);
            }
        }

        /// <summary>The fourth argument, which every caller passes as null, is not used.</summary>
        public static byte[] Decrypt(byte[] data, byte[] key, byte[] iv, byte[] reserved)
        {
            // With a wrong key or IV the padding check usually fails and throws
            // CryptographicException when the stream closes.
            using (RijndaelManaged aes = new RijndaelManaged())
            using (ICryptoTransform transform = aes.CreateDecryptor(key, iv))
            {
                return Transform(transform, data);
            }
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream stream = new CryptoStream(output, transform, CryptoStreamMode.Write))
                {
                    // The CryptoStream must close before ToArray: closing writes the final padded
                    // block, which would otherwise be missing.
                    stream.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }
    }
}
