using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Components.Base.Util
{
    /// <summary>
    /// Packs the text of a private section (logic equations, GOOSE references...) so that it
    /// goes into the SCL file as XML text: UTF-8, GZip, then Base64.
    /// </summary>
    public static class CompressManager
    {
        public static string Compress(string text)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    gzip.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Decompress(string compressedText)
        {
            using (MemoryStream input = new MemoryStream(Convert.FromBase64String(compressedText.Trim())))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
