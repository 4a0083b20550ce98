using System;
using System.Security.Cryptography;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.Plugin.Core.Crypto
{
    /// <summary>MD5 digests; text is hashed in the program's encoding (ToolUtil.GetBytes).</summary>
    public static class MD5_Crypt
    {
        public static byte[] GetHash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(ToolUtil.GetBytes(text));
            }
        }

        /// <summary>The digest of the text as 32 upper-case hex digits.</summary>
        public static string GetHashStr(string text)
        {
            return BitConverter.ToString(GetHash(text)).Replace("-", "");
        }

        /// <summary>The digest of the bytes as 32 upper-case hex digits.</summary>
        public static string GetHashString(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
            }
        }

        /// <summary>The digest of the text as 32 lower-case hex digits.</summary>
        public static string GetHashString32(string text)
        {
            return GetHashStr(text).ToLowerInvariant();
        }
    }
}
