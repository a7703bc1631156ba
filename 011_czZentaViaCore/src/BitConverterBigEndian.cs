/*
 * Converts unsigned 16- and 64-bit integers to and from bytes, with the most significant byte at
 * startIndex, whatever the machine's own byte order. An index out of range fails with the array's
 * own exception.
 */
namespace cz.ZentaVia.Core
{
    /// <summary>
    /// Reads and writes integers in network byte order (most significant byte first).
    /// </summary>
    public static class BitConverterBigEndian
    {
        public static ushort ToUInt16(byte[] value, int startIndex)
        {
            return (ushort)((value[startIndex] << 8) | value[startIndex + 1]);
        }

        public static ulong ToUInt64(byte[] value, int startIndex)
        {
            ulong result = 0;
            for (int i = 0; i < 8; i++)
                result = (result << 8) | value[startIndex + i];
            return result;
        }

        public static void Int16ToByte(ushort value, byte[] target, int startIndex)
        {
            target[startIndex] = (byte)(value >> 8);
            target[startIndex + 1] = (byte)value;
        }

        public static void Int64ToByte(ulong value, byte[] target, int startIndex)
        {
            // Fills from the last byte backwards, taking the low byte each round; for example,
            // 0x0102 writes six zero bytes followed by 01 02.
            for (int i = 7; i >= 0; i--)
            {
                target[startIndex + i] = (byte)value;
                value >>= 8;
            }
        }
    }
}
