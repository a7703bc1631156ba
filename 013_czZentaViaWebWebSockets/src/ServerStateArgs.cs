using System;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Represents event argument that are passed to user when server changes state
    /// </summary>
    public class ServerStateArgs:EventArgs
    {
        /// <summary>
        /// Create new instance
        /// </summary>
        public ServerStateArgs()
        {

        }

        /// <summary>
        /// Server new state that took place
        /// </summary>
        public Enums.eWebSocketServerState State { get; set; }
    }
}
