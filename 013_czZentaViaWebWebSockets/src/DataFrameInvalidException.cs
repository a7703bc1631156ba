using System;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Exception indicates invalid DataFrame data were received
    /// </summary>
    public class DataFrameInvalidException:ApplicationException
    {
        /// <summary>
        /// Create new instance of DataFrameInvalidException with specified text
        /// </summary>
        /// <param name="message">Text of exception, often indicating which part of frame was invalid</param>
        public DataFrameInvalidException(string message):base(message)
        {

        }
    }
}
