using System.IO;
using System.IO.Compression;

namespace Alritec.Framework.Plugin.Core.Util
{
    public static class ZipUtil
    {
        /// <summary>The content of GZip-compressed data.</summary>
        public static byte[] UnCompress(byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
