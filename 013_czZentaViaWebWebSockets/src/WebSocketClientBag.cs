using System;
using System.Net;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Wrapper class that allow only certain operations on client
    /// </summary>
    public class WebSocketClientBag
    {
        private WebSocketContext _cntx;

        /// <summary>
        /// EndPoint of client's remote address and IP port
        /// </summary>
        public IPEndPoint RemoteEndpoint { get { return (_cntx.Client.Client.RemoteEndPoint as IPEndPoint); } }
        
        /// <summary>
        /// Unique identificator of client inside the context
        /// </summary>
        public System.Guid contextIdentificator { get { return _cntx.Identificator; } }        
        
        
        /// <summary>
        /// Created only inside the library. It gives event handlers a limited view of one
        /// WebSocketContext.
        /// </summary>
        internal WebSocketClientBag(WebSocketContext cntx)
        {
            _cntx = cntx;
        }
              
        
        /// <summary>
        /// Send TEXT data to client. Text is encoded to UTF8
        /// </summary>
        /// <param name="message">Message in text format</param>
        /// <returns>TRUE when sent. FALSE when error occured</returns>
        public bool SendText(string message)
        {
            // Null text sends an empty text frame. Returns false when the stream is already closed
            // or the write failed.
            return _cntx.Write(DataFrameBuilder.TextData(message));
        }

        /// <summary>
        /// Send message in binary m
        /// </summary>
        /// <param name="data">Data to be sent</param>
        /// <returns>TRUE when sent. FALSE when error occured</returns>
        public bool SendBytes(byte[] data)
        {
            // Follows the same return rule as SendText.
            return _cntx.Write(DataFrameBuilder.BinaryData(data));
        }

        /// <summary>
        /// Disconnect client from server
        /// </summary>
        /// <param name="reason">Reason for disconnection (will be sent to client)</param>
        public void Disconnect(Enums.eWebSocketCloseReason reason)
        {
            _cntx.Server.CloseClient(_cntx, reason);
        }
    }
}
