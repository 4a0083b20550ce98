using System.Security.Cryptography;

namespace Alritec.Framework.Plugin.Core.Crypto
{
    /// <summary>RSA (PKCS#1 v1.5) with a key given as .NET key XML.</summary>
    public static class RSA_Crypt
    {
        public static byte[] Encrypt(string publicKeyXml, byte[] data)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKeyXml);
                // false selects PKCS#1 v1.5; data longer than key size minus 11 bytes throws, e.g.
                // over 117 bytes for a 1024-bit key.
                return rsa.Encrypt(data, false);
            }
        }

        public static byte[] Decrypt(string privateKeyXml, byte[] data)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(privateKeyXml);
                return rsa.Decrypt(data, false);
            }
        }
    }
}
