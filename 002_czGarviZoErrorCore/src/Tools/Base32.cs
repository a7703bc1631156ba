/*
 * Encodes bytes as Base32 text. The bytes are first deflated when a compression level is given,
 * then fed through a bit buffer that emits five bits per character, and finally padded with '=' on
 * request. Null input returns null.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace cz.GarviZo.Error.Core.Tools
{
    /// <summary>
    /// Base32 text (RFC 4648 alphabet A-Z, 2-7) of bytes, optionally deflated first.
    /// </summary>
    public static class Base32
    {
        private const string ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string Encode(byte[] data, bool withPadding, CompressionLevel compressionLevel)
        {
            if (data == null)
                return null;

            if (compressionLevel != CompressionLevel.NoCompression)
            {
                using (var ms = new MemoryStream())
                {
                    // Disposing the DeflateStream before ToArray flushes the last compressed bytes
                    // into the memory stream.
                    using (var deflate = new DeflateStream(ms, compressionLevel))
                        deflate.Write(data, 0, data.Length);
                    data = ms.ToArray();
                }
            }

            // Each 5 bytes give 8 characters, so the capacity is rounded up to whole groups.
            var sb = new StringBuilder((data.Length + 4) / 5 * 8);
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                // Older bits are shifted beyond the top of the int and lost, which does no harm:
                // at most 12 of the lowest bits are ever read, through the 0x1F mask.
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    sb.Append(ALPHABET[(buffer >> bits) & 0x1F]);
                }
            }
            // Leftover bits are filled with zeros on the right. For example, the single byte 0xFF
            // gives '7' from its first five bits, then 111 becomes 11100 = 28, which is '4', so
            // the result is "74".
            if (bits > 0)
                sb.Append(ALPHABET[(buffer << (5 - bits)) & 0x1F]);

            // Pads to a multiple of 8 characters, for example "74" becomes "74======".
            if (withPadding)
                while (sb.Length % 8 != 0)
                    sb.Append('=');

            return sb.ToString();
        }
    }
}
