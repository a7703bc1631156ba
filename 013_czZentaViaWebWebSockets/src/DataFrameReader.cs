using System;
using cz.ZentaVia.Core;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Since server can receive data that was splitted on several TCP packets, and also
    /// because client can send several messages in sequence, it is neccesary to recheck
    /// all received bytes to see if they form complete response-packet.
    /// </summary>
    internal class DataFrameReader
    {
        //what's expected
        private enum eFrameReadPending : int
        {
            /// <summary>
            /// Members must stay in read order. Each step moves on with "+ 1" to the next member.
            /// </summary>
            FrameCompleted = 0,
            Header = 1, //2 bytes (~2-14)
            PayloadContainer = 2, //optional (0 / 2 / 8)
            Mask = 3, //optional (0 / 4)
            Payload = 4,
        }

        private eFrameReadPending _expectingData;
        private int _payloadPosition;
        private int _payloadLength;
        private DataFrame _currentFrame;


        /// <summary>
        /// Returns one complete frame per call, or null while bytes are still missing. Partial
        /// state is kept between calls, so a frame split over several reads is resumed. Callers
        /// loop until null to drain every frame in the buffer.
        /// </summary>
        public DataFrame CheckBufferForDataFrame(ByteBuffer buffer)
        {
            if (buffer.Length <= 0) return null;
            if (_currentFrame == null)
            {
                _currentFrame = new DataFrame();
                _expectingData = eFrameReadPending.Header;
            }
            //if bytes are in buffer, process them. Continue until buffer is completed or all bytes are processed
            do
            {
            } while (ReadFromBuffer(buffer));

            if (_expectingData != eFrameReadPending.FrameCompleted) return null;

            //if frame is completed, return it and start again
            DataFrame frame = _currentFrame;
            _currentFrame = null;

            return frame;
        }

        private bool ReadFromBuffer(ByteBuffer buffer)
        {
            switch (_expectingData)
            {
                case eFrameReadPending.Header:
                    return ProcessHeader(buffer);
                case eFrameReadPending.PayloadContainer:
                    return ProcessPayloadContainer(buffer);
                case eFrameReadPending.Mask:
                    return ProcessMask(buffer);
                case eFrameReadPending.Payload:
                    return ProcessPayload(buffer);
                case eFrameReadPending.FrameCompleted:
                    return false;
                default:
                    throw new NotImplementedException("Frame pending: " + Enum.GetName(typeof(eFrameReadPending), _expectingData));
            }
        }

        private bool ProcessHeader(ByteBuffer buffer)
        {
            if (buffer.Length < DataFrame.HEADER_MINBYTES) return false;

            byte[] data = buffer.Read(DataFrame.HEADER_MINBYTES);

            // 0x70 covers the three reserved bits. No extension is negotiated, so any set bit is
            // rejected.
            if ((data[0] & 0x70) != 0)
            {
                throw new DataFrameInvalidException("Invalid frame data, RSV1-3 contains data");
            }
            // 0x80 is the final-fragment bit; the low four bits are the opcode.
            _currentFrame.IsComplete = (data[0] & 0x80) != 0;
            _currentFrame.FrameType = (Enums.eDataFrameType)(byte)(data[0] & 0x0F); //t0^3

            _currentFrame.IsMasked = (data[1] & 0x80) != 0;
            // Frames from a client must be masked, so unmasked input fails with
            // DataFrameInvalidException.
            if (!_currentFrame.IsMasked)
            {
                throw new DataFrameInvalidException("Client DataFrame must be masked");
            }
            // 7-bit length field: 0 to 125 is the size itself, 126 means a 16-bit length follows,
            // and 127 means a 64-bit length follows.
            _currentFrame.HeaderPayloadSize = (byte)(data[1] & 0x7F);

            _expectingData = _expectingData + 1;
            return true;
        }

        private bool ProcessPayloadContainer(ByteBuffer buffer)
        {
            //No payload was specified
            if (_currentFrame.HeaderPayloadSize == 0)
            {
                _payloadLength = 0;
                _expectingData = _expectingData + 1;
                return true;
            }
            //head payload size was up to 125, that is our size
            if (_currentFrame.HeaderPayloadSize <= 125)
            {
                _payloadLength = _currentFrame.HeaderPayloadSize;
                // At most 125 bytes, so the whole array is allocated at once.
                _currentFrame._payload = new byte[_payloadLength];
                _payloadPosition = 0;
                _expectingData = _expectingData + 1;
                return true;
            }

            //head payload size was 126, next 2 bytes are real payload length
            if (_currentFrame.HeaderPayloadSize == 126)
            {
                // The length field is read only when all of it is present. Otherwise the state is
                // kept and the step is retried on the next read.
                if (buffer.Length < 2) return false;

                int size = BitConverterBigEndian.ToUInt16(buffer.Read(2), 0);

                BeginPayload((ulong)size, buffer);
                _payloadPosition = 0;
                _expectingData = _expectingData + 1;
                return true;
            }
            else //must be 127
            {
                if (buffer.Length < 8) return false;

                ulong size = BitConverterBigEndian.ToUInt64(buffer.Read(8), 0);
                BeginPayload(size, buffer);
                _payloadPosition = 0;
                _expectingData = _expectingData + 1;
                return true;
            }
        }

        //payload storage grows with the data that actually arrives
        private void BeginPayload(ulong size, ByteBuffer buffer)
        {
            // Lengths above int.MaxValue cannot index a byte array, so they are rejected before
            // any allocation.
            if (size > int.MaxValue)
                throw new DataFrameInvalidException("Invalid frame data, payload length is too large");
            _payloadLength = (int)size;
            // Allocates only what is already buffered, so a header announcing 2 GB does not
            // reserve 2 GB up front. EnsurePayloadCapacity grows the array as data arrives.
            _currentFrame._payload = new byte[Math.Min(_payloadLength, Math.Max(buffer.Length, 0))];
        }

        private void EnsurePayloadCapacity(int required)
        {
            byte[] payload = _currentFrame._payload;
            if (payload.Length >= required) return;
            // Doubles the array but never past the announced length, and always to at least what
            // is needed. Example: length 300, 10 bytes held, 60 needed: 20 is raised to 60. Once
            // everything arrives the array is exactly 300 bytes, which the unmasking loop relies
            // on.
            int newLength = (int)Math.Min((long)_payloadLength, (long)payload.Length * 2);
            if (newLength < required) newLength = required;
            Array.Resize(ref _currentFrame._payload, newLength);
        }

        private bool ProcessMask(ByteBuffer buffer)
        {
            if (_currentFrame.IsMasked)
            {
                // Waits until all four key bytes are present, as with the length fields.
                if (buffer.Length < 4) return false;
                _currentFrame._mask = buffer.Read(4);

                _expectingData = _expectingData + 1;
                return true;
            }
            //no mask was specified. Directly move forward
            _expectingData = _expectingData + 1;
            return true;
        }

        private bool ProcessPayload(ByteBuffer buffer)
        {
            //no content to process? Then our mission is completed
            if (_currentFrame._payload == null || _payloadLength == 0)
            {
                _expectingData = eFrameReadPending.FrameCompleted;
                return false;
            }

            //do not load too much so we do not drain main buffer
            int size = _payloadLength - _payloadPosition;
            // Takes only what the buffer holds; the rest comes in later calls.
            if (size > buffer.Length) size = buffer.Length;

            EnsurePayloadCapacity(_payloadPosition + size);
            buffer.Read(_currentFrame._payload, _payloadPosition, size);
            _payloadPosition += size;

            //if content is still too short, we will continue next time
            if (_payloadPosition < _payloadLength)
                return false;

            if (_currentFrame.IsMasked)
            {
                // Unmasking runs once, after the last byte arrives: byte i is XOR-ed with key byte
                // i % 4.
                for (ulong i = 0; i < (ulong)_currentFrame._payload.Length; ++i)
                {
                    _currentFrame._payload[i] ^= _currentFrame._mask[i % 4];
                }
            }

            _expectingData = eFrameReadPending.FrameCompleted;//if next wants to read something, it is beginning of next frame, lets return control 
            return false;
        }
    }
}
