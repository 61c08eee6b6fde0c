/*
 * Turns text into GZip-compressed UTF-8 bytes and back; Unzip reverses Zip.
 */
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;

namespace APICommon
{
    /// <summary>
    /// GZip of UTF-8 text, as sent to the server and stored in the action tracking table.
    /// </summary>
    public static class CompressionHelper
    {
        public static byte[] Zip(string text)
        {
            byte[] textBytes = Encoding.UTF8.GetBytes(text);
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipOutputStream(output))
                {
                    // Closing the gzip stream writes its trailer but leaves output open. ToArray
                    // after this using therefore sees complete data.
                    gzip.IsStreamOwner = false;
                    gzip.Write(textBytes, 0, textBytes.Length);
                }
                return output.ToArray();
            }
        }

        public static string Unzip(byte[] zippedData)
        {
            using (var gzip = new GZipInputStream(new MemoryStream(zippedData)))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
