using System.IO;
using System.IO.Compression;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>GZip packing of the data the tax server sends (tax-code tables and the like).</summary>
    public static class ZipUtil
    {
        public static byte[] Compress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                // ToArray runs after the GZipStream is disposed, because disposing writes the last
                // block and trailer. Read any earlier, the data would be incomplete.
                return output.ToArray();
            }
        }

        public static byte[] UnCompress(byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                // Input that is not GZip data throws here.
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
