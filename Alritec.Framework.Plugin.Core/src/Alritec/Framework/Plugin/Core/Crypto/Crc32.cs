using System.IO;

namespace Alritec.Framework.Plugin.Core.Crypto
{
    /// <summary>CRC-32 (IEEE 802.3) of a file.</summary>
    public static class Crc32
    {
        private static readonly uint[] table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    // 0xEDB88320 is the bit-reversed IEEE polynomial, matching the right shifts.
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                result[i] = c;
            }
            return result;
        }

        public static uint GetFileCRC32(string fileName)
        {
            // Start from all ones and invert at the end; an empty file gives 0.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in File.ReadAllBytes(fileName))
            {
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
