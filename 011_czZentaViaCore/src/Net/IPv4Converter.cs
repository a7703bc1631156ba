/*
 * Converts between dotted IPv4 text and a packed uint, in one of two byte orders chosen by a flag.
 * FromString and ToString mirror each other: with the flag off, the first octet sits in the most
 * significant byte, and with it on, in the least significant byte. A value round-trips only when
 * both calls use the same flag.
 */
using System;

namespace cz.ZentaVia.Core.Net
{
    public static class IPv4Converter
    {
        private static char[] DELIMITTER = new char[] { '.' };

        public static uint FromString(string ip, bool asBigEndian = false)
        {
            if (string.IsNullOrEmpty(ip))
                return 0;

            if (ip == "::1" || ip == "localhost" || ip == "127.0.0.1")
            {
                if (!asBigEndian)
                    return 0x7F000001;
                else
                    return 0x0100007F;
            }

            try
            {
                var chunks = ip.Split(DELIMITTER, StringSplitOptions.RemoveEmptyEntries);
                if (chunks.Length != 4)
                    throw new ApplicationException("Invalid chunks count, expected 4");

                if (asBigEndian)
                    return (byte.Parse(chunks[0])) +
                        ((uint)(byte.Parse(chunks[1])) << 8) +
                        ((uint)(byte.Parse(chunks[2])) << 16) +
                        ((uint)(byte.Parse(chunks[3])) << 24);
                else
                    return (byte.Parse(chunks[3])) +
                        ((uint)(byte.Parse(chunks[2])) << 8) +
                        ((uint)(byte.Parse(chunks[1])) << 16) +
                        ((uint)(byte.Parse(chunks[0])) << 24);
            }
            catch (Exception ex)
            {
                // A wrong part count and any parse failure are rethrown as ArgumentException, with
                // the original exception as the inner one.
                throw new ArgumentException($"Invalid IPv4 address [{ip}]", ex);
            }
        }
        public static string ToString(uint ip, bool asBigEndiand = false)
        {
            if (ip == 0)
                return null;

            uint first = (ip & 0x000000FF);
            uint second = (ip & 0x0000FF00) >> 8;
            uint third = (ip & 0x00FF0000) >> 16;
            uint fourth = (ip & 0xFF000000) >> 24;


            if (asBigEndiand)
                return $"{first}.{second}.{third}.{fourth}";
            else
                return $"{fourth}.{third}.{second}.{first}";
        }

    }
}
