using cz.ZentaVia.Core;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Represents single data frame that was/will be sent over network
    /// </summary>
    public class DataFrame
    {
        /// <summary>
        /// Size of frame header
        /// </summary>
        public const int HEADER_MINBYTES = 2;

        /// <summary>
        /// Four-byte masking key read from the frame header. It stays null when the frame is
        /// unmasked.
        /// </summary>
        internal byte[] _mask = null;
        /// <summary>
        /// Null when the frame carried no payload (length zero or built from null text), so readers
        /// of Payload must handle null.
        /// </summary>
        internal byte[] _payload = null;

        /// <summary>
        /// Indicates if this is last frame of series (if data packet was splitter into more frames)
        /// </summary>
        public bool IsComplete { get; internal set; }
        
        /// <summary>
        /// Specify how data should be interpreted
        /// </summary>
        public Enums.eDataFrameType FrameType { get; internal set; }

        /// <summary>
        /// Indicates if this frame holds textual data
        /// </summary>
        public bool IsBinary { get { return FrameType == Enums.eDataFrameType.Binary; } }

        /// <summary>
        /// Indicates if this frame holds "data" message instead of controll codes
        /// </summary>
        public bool IsMessageFrame { get { return (FrameType == Enums.eDataFrameType.Binary) || (FrameType == Enums.eDataFrameType.Text); } }

        /// <summary>
        /// Indicates if message is masked
        /// </summary>
        public bool IsMasked { get; internal set; }

        /// <summary>
        /// Frame payload
        /// </summary>
        public byte[] Payload
        {
            get
            {
                // Returns the backing array itself, so changes made by a caller alter the frame.
                return _payload;
            }
        }

        /// <summary>
        /// When received, contains size reported in header.
        /// It may be wrong and may be small as 125 bytes (max. size written in 7bits of header).
        /// It's here to ensure frame is parsed correctly
        /// </summary>
        internal byte HeaderPayloadSize { get; set; }
        
        /// <summary>
        /// Creates new instance
        /// </summary>
        public DataFrame()
        {
        }


    }
}
