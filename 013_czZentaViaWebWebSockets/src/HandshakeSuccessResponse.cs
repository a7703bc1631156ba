/*
 * Builds the 101 reply that accepts a handshake. The constructor refuses null or invalid requests,
 * so GetHttpResponseData can rely on Sec-WebSocket-Key being present.
 */
using System;
using cz.ZentaVia.Core;
using cz.ZentaVia.Core.Cryptography;

namespace cz.ZentaVia.Web.WebSockets
{
    internal class HandshakeSuccessResponse : IHttpResponseData
    {
        private HandshakeRequest _request;

        public HandshakeSuccessResponse(HandshakeRequest request)
        {
            if (request == null) throw new ArgumentNullException("request");
            if (!request.IsValid) throw new ArgumentException("Handshake request is invalid");

            _request = request;
        }

        public string[] GetHttpResponseData()
        {
            // The accept value is the client's key joined with the fixed WebSocket protocol GUID,
            // then hashed with SHA1 and Base64-encoded by getHashBase64; the client checks it
            // against its own key.
            string acceptKey = _request.Headers["Sec-WebSocket-Key"] + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
            acceptKey = HashProvider.getHashBase64(acceptKey, eHashFunc.SHA1);
            return new[]
            {
                "HTTP/1.1 101 Switching Protocols",
                "Upgrade: websocket",
                "Connection: Upgrade",
                "Sec-WebSocket-Accept: "+acceptKey
            };
        }
    }
}
