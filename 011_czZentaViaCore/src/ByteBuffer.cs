/*
 * Stores the unread bytes as one run from _start to _start + _length. Append makes room by sliding
 * that run to the front or by growing the array. Read copies bytes from the front and advances
 * _start, and resets _start to 0 once the buffer is empty, so later appends begin at index 0.
 */
using System;

namespace cz.ZentaVia.Core
{
    /// <summary>
    /// Growable FIFO byte queue: Append adds at the end, Read takes (and removes) from the start.
    /// Not thread safe by itself, callers lock SyncRoot.
    /// </summary>
    public class ByteBuffer
    {
        private readonly object _syncRoot = new object();
        private byte[] _data;
        private int _start;
        private int _length;

        public ByteBuffer(int capacity)
        {
            _data = new byte[Math.Max(capacity, 1)];
        }

        public object SyncRoot { get { return _syncRoot; } }

        /// <summary>Number of unread bytes.</summary>
        public int Length { get { return _length; } }

        public void Append(byte[] data, int offset, int count)
        {
            if (_start + _length + count > _data.Length)
            {
                // Grows to double the size or to the exact size needed, whichever is larger; for
                // example, capacity 8 with 6 unread bytes and 5 new bytes grows to 16.
                if (_length + count > _data.Length)
                {
                    byte[] newData = new byte[Math.Max(_data.Length * 2, _length + count)];
                    Buffer.BlockCopy(_data, _start, newData, 0, _length);
                    _data = newData;
                }
                else
                    Buffer.BlockCopy(_data, _start, _data, 0, _length);
                _start = 0;
            }

            Buffer.BlockCopy(data, offset, _data, _start + _length, count);
            _length += count;
        }

        public byte[] Read(int count)
        {
            byte[] result = new byte[count];
            Read(result, 0, count);
            return result;
        }

        public int Read(byte[] target, int offset, int count)
        {
            // Asking for more than is stored throws and leaves the buffer unchanged; a count of 0
            // copies nothing.
            if (count > _length)
                throw new ArgumentOutOfRangeException("count", "Not enough data in buffer");

            Buffer.BlockCopy(_data, _start, target, offset, count);
            _start += count;
            _length -= count;
            if (_length == 0)
                _start = 0;
            return count;
        }
    }
}
