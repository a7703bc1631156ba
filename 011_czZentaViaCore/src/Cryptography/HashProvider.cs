using System;
using System.Security.Cryptography;
using System.Text;

namespace cz.ZentaVia.Core.Cryptography
{
    public enum eHashFunc
    {
        MD5,
        SHA1
    }

    public enum eHexOutput
    {
        LowerCase,
        UpperCase
    }

    public static class HashProvider
    {
        /// <summary>
        /// Hash of the UTF-8 bytes of the text, as Base64.
        /// </summary>
        public static string getHashBase64(string text, eHashFunc func)
        {
            return Convert.ToBase64String(getHash(text, func));
        }

        /// <summary>
        /// Hash of the UTF-8 bytes of the text, as hexadecimal digits.
        /// </summary>
        public static string getHashHex(string text, eHashFunc func, eHexOutput output)
        {
            string format = output == eHexOutput.UpperCase ? "X2" : "x2";
            StringBuilder sb = new StringBuilder();
            foreach (byte b in getHash(text, func))
                sb.Append(b.ToString(format));
            return sb.ToString();
        }

        private static byte[] getHash(string text, eHashFunc func)
        {
            using (HashAlgorithm algorithm = func == eHashFunc.SHA1 ? (HashAlgorithm)SHA1.Create() : MD5.Create())
            {
                return algorithm.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }
    }
}
