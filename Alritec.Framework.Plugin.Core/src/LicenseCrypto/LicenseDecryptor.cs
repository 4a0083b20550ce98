/*
 * Unpacks a license blob in two stages. A 1024-byte header is kept as is. The RSA-encrypted block
 * behind it is checked against a one-byte sum, decrypted, and spliced back between the header and
 * the tail. DecryptPayload then AES-decrypts the rebuilt bytes with a key and IV that are
 * themselves AES-decrypted from base64 strings fetched through FeatureGate. A checksum mismatch
 * returns null.
 */
using Alritec.Framework.Plugin.Core.Crypto;
using Features;
using System;
using System.IO;
using System.Security.Cryptography;

namespace LicenseCrypto
{
	internal class LicenseDecryptor
	{
		internal static byte[] DecryptLicense(byte[] data)
		{
			byte[] result;
			int num2 = 1024;
			RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider();
			byte[] array = Convert.FromBase64String(FeatureGate.GetString(73650));
			rSACryptoServiceProvider.ImportCspBlob(array);
			// The 4-byte length n at offset 1024 covers the n - 1 ciphertext bytes from offset
			// 1028 plus the checksum byte after them.
			int num3 = BitConverter.ToInt32(data, num2);
			byte[] array2 = new byte[num3 - 1];
			Array.Copy(data, 1028, array2, 0, num3 - 1);
			byte b = 0;
			for (int i = 0; i < array2.Length; i++)
			{
				// Byte addition wraps, so 200 + 100 sums to 44.
				b += array2[i];
			}
			bool flag = data[num2 + num3 + 4 - 1] != b;
			if (flag)
			{
				result = null;
			}
			else
			{
				byte[] array3 = rSACryptoServiceProvider.Decrypt(array2, false);
				MemoryStream memoryStream = new MemoryStream();
				memoryStream.Write(data, 0, num2);
				memoryStream.Write(array3, 0, array3.Length);
				memoryStream.Write(data, num2 + num3 + 4, data.Length - num2 - num3 - 4);
				result = LicenseDecryptor.DecryptPayload(memoryStream.ToArray());
			}
			return result;
		}

		private static byte[] DecryptPayload(byte[] data)
		{
			byte[] result;
			byte[] array = Convert.FromBase64String(FeatureGate.GetString(75246));
			byte[] array2 = new byte[32];
			Array.Copy(array, 0, array2, 0, 32);
			byte[] array3 = new byte[16];
			Array.Copy(array, 32, array3, 0, 16);
			byte[] encryptData = Convert.FromBase64String(FeatureGate.GetString(75506));
			byte[] array4 = AES_Crypt.Decrypt(encryptData, array2, array3, null);
			byte[] array5 = new byte[32];
			Array.Copy(array4, 0, array5, 0, 32);
			byte[] array6 = new byte[16];
			Array.Copy(array4, 32, array6, 0, 16);
			byte[] array7 = AES_Crypt.Decrypt(data, array5, array6, null);
			result = array7;
			return result;
		}
	}
}
