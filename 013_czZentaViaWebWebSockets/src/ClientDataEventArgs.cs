using System;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Represents event argument that are passed to user when server receives data from client
    /// </summary>
    public class ClientDataEventArgs:EventArgs
    {
        /// <summary>
        /// Create new instance of ClientDataEventArgs
        /// </summary>
        public ClientDataEventArgs()
        {
        }

        /// <summary>
        /// Client bag that has received data
        /// </summary>        
        public WebSocketClientBag Client { get; internal set; }
    
        /// <summary>
        /// Data in text format. Valid only when DataBinary is null
        /// </summary>
        public string DataText { get; internal set; }

        /// <summary>
        /// Data in binary format. Valid only when DataText is null
        /// </summary>
        public byte[] DataBinary { get; internal set; }

    }
}
