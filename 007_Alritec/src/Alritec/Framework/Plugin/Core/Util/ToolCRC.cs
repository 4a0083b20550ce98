using System.IO;

namespace ChecksumUtil
{
    /// <summary>CRC-32 (IEEE 802.3) of a file, as written into exported file names.</summary>
    public static class ToolCRC
    {
        private static readonly uint[] table = CreateTable();

        private static uint[] CreateTable()
        {
            uint[] result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                result[i] = c;
            }
            return result;
        }

        public static uint GetFileCRC(string path)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in File.ReadAllBytes(path))
            {
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
