/*
 * Turns a DataFrame into the bytes that WebSocketContext.Write sends. GetFrameSize first picks the
 * exact array size from the payload length, WriteHeader then fills the final/opcode byte and the
 * length field, and WritePayload copies the payload after them. All three must use the same length
 * thresholds, or the payload offset will not match the header. The mask bit is never set and no
 * mask key is written, so frames leave unmasked.
 */
using System;
using cz.ZentaVia.Core;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Converts DataFrame instance to array of bytes so it can be sended over network
    /// </summary>
    public static class DataFrameSerializer
    {
        /// <summary>
        /// Largest length that fits in the 7-bit field of the second header byte. The values 126
        /// and 127 in that field mark the extended 2-byte and 8-byte lengths.
        /// </summary>
        private const int PAYLOAD_SIZELIMIT_0 = 125;
        private const int PAYLOAD_SIZELIMIT_1 = 65535;

        /// <summary>
        /// Serialize frame so it can be sended over network
        /// </summary>
        /// <param name="frame">Frame to be serialized</param>
        /// <returns>Array of bytes representing frame</returns>
        public static  byte[] GetFrameBytes(DataFrame frame)
        {
            byte[] array = new byte[GetFrameSize(frame)];
            
            WriteHeader(array, frame);
            if(frame.Payload!=null)
                WritePayload(array, frame);

            return array;
        }

        private static int GetFrameSize(DataFrame frame)
        {
            int size = DataFrame.HEADER_MINBYTES;
            int payloadSize = frame.Payload == null ? 0 : frame.Payload.Length;

            if (payloadSize <= 0) return size;

            if (payloadSize <= PAYLOAD_SIZELIMIT_0) return (size + payloadSize);
            if (payloadSize <= PAYLOAD_SIZELIMIT_1) return (size + 2 + payloadSize);
            return (size + 8 + payloadSize);
        }


        private static void WriteHeader(byte[] buffer, DataFrame frame)
        {
            byte header = 0x00; //don't set directly
            //final
            if (frame.IsComplete) header += 0x80;
            //opCode
            header += (byte)frame.FrameType;
            buffer[0] = header;

            //no payload? End
            int payloadSize = frame.Payload == null ? 0 : frame.Payload.Length;
            // With a null or empty payload, byte 1 keeps the zero it got when the array was
            // created, which reads as length 0 with no mask.
            if (payloadSize <= 0) return;

            //payload length to next header bytes
            if (payloadSize <= PAYLOAD_SIZELIMIT_0)
            {
                buffer[1] = (byte)payloadSize;
            }
            else if (payloadSize <= PAYLOAD_SIZELIMIT_1)
            {
                // Example: a 300-byte payload sets byte 1 to 126 and writes 300 big-endian into
                // bytes 2-3, so the payload starts at offset 4 of a 304-byte array.
                buffer[1] = (byte)126;
                BitConverterBigEndian.Int16ToByte((ushort)payloadSize, buffer, 2);
            }
            else
            {
                buffer[1] = (byte)127;
                BitConverterBigEndian.Int64ToByte((ulong)payloadSize, buffer, 2);
            }
        }
        private static void WritePayload(byte[] buffer, DataFrame frame)
        {
            int payloadSize = frame.Payload == null ? 0 : frame.Payload.Length;
            if (payloadSize <= 0) return;

            int offset = DataFrame.HEADER_MINBYTES;
            if (payloadSize > PAYLOAD_SIZELIMIT_0) offset += 2;
            // Example: 70000 bytes passes both checks, so offset is 2 + 2 + 6 = 10, just after the
            // 8-byte length field written at index 2.
            if (payloadSize > PAYLOAD_SIZELIMIT_1) offset += 6;

            Buffer.BlockCopy(frame.Payload, 0, buffer, offset, frame.Payload.Length);
        }
    }
}
