using System;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Represents event argument that are passed to user when server encounters an error
    /// </summary>
    public class RequestErrorArgs:EventArgs
    {
        /// <summary>
        /// Create new instance
        /// </summary>
        public RequestErrorArgs()
        {

        }
        
        /// <summary>
        /// Server error
        /// </summary>
        public Exception Error { get; set; }
    }
}
