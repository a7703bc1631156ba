/*
 * Builds outgoing frames that are marked final. Text is encoded as UTF-8, so the payload length
 * counts bytes, not characters: "é" gives 2 bytes.
 */
using System;
using System.Linq;
using System.Text;
using cz.ZentaVia.Core;

namespace cz.ZentaVia.Web.WebSockets
{
    internal static partial class DataFrameBuilder
    {
        public static DataFrame TextData(string text)
        {
            // Null text gives a frame with no payload, which the serializer writes as two header
            // bytes only.
            if(text==null)
            return new DataFrame()
            {
                FrameType = Enums.eDataFrameType.Text,
                IsComplete = true
            };
            return new DataFrame()
            {
                FrameType = Enums.eDataFrameType.Text,
                IsComplete = true,
                _payload = Encoding.UTF8.GetBytes(text)
            };
        }
    }
}
