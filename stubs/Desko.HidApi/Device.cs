// Stand-in for the vendor's Desko.HidApi device API (DESKO HID passport reader), which can't be had here.
// It holds only the members the project calls. It has no data of its own: it hands the listener the bytes
// of the file named by the environment variable DESKO_HIDAPI_INPUT, as the reader's RFID module would send
// them when a document is laid on it, each time that file appears or is written while connected.
using System;
using System.IO;
using System.Threading;

namespace Desko.HidApi
{
    /// <summary>
    /// Reader modules that report read data.
    /// </summary>
    public enum Module
    {
        eModuleRfid,
        eModuleContactCard
    }

    /// <summary>
    /// One reader device; after Connect it delivers each read to ReadDataListener.
    /// </summary>
    public class Device : IDisposable
    {
        public const string InputVariable = "DESKO_HIDAPI_INPUT";
        private const int PollMilliseconds = 200;

        private readonly string _inputPath;
        private Timer _poll;
        private DateTime _lastWrite = DateTime.MinValue;
        private readonly object _pollLock = new object();

        public Action<Module, byte[]> ReadDataListener { get; set; }

        /// <param name="option">passed through by the caller; the stand-in has no use for it</param>
        public Device(bool option)
        {
            _inputPath = Environment.GetEnvironmentVariable(InputVariable);
        }

        /// <summary>
        /// Connected when an input file is named; the file itself may appear later.
        /// </summary>
        public void Connect()
        {
            if (_poll == null && !string.IsNullOrEmpty(_inputPath))
            {
                _poll = new Timer(state => Poll(), null, PollMilliseconds, PollMilliseconds);
            }
        }

        public bool IsConnected()
        {
            return _poll != null;
        }

        private void Poll()
        {
            lock (_pollLock)
            {
                PollFile();
            }
        }

        private void PollFile()
        {
            var listener = ReadDataListener;
            if (listener == null || !File.Exists(_inputPath))
            {
                return;
            }

            var lastWrite = File.GetLastWriteTimeUtc(_inputPath);
            if (lastWrite == _lastWrite)
            {
                return;
            }

            byte[] data = File.ReadAllBytes(_inputPath);
            if (data.Length == 0)
            {
                return;
            }

            _lastWrite = lastWrite;
            listener(Module.eModuleRfid, data);
        }

        public void Dispose()
        {
            if (_poll != null)
            {
                _poll.Dispose();
                _poll = null;
            }
        }
    }
}
