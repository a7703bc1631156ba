/*
 * Tests WebSocketServer by speaking RFC 6455 directly over a TcpClient, so every handshake and
 * frame byte is under the test's control. Each test gets a new server on a free port whose
 * DataReceived handler echoes text upper-cased and binary reversed. Connect sends the upgrade
 * request and keeps the raw response in LastResponse. SendFrame and ReadFrame build and parse
 * frames, and ReadHeaders reads the response headers. LockServerTests reuses ReadHeaders,
 * SendFrame and ReadFrame over TLS.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using cz.ZentaVia.Web.WebSockets;
using cz.ZentaVia.Web.WebSockets.Enums;
using Backend.Tests.Support;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The 013 WebSocketServer against a raw RFC 6455 client over TCP.
    /// </summary>
    public class WebSocketServerTests : IDisposable
    {
        private readonly WebSocketServer _server;
        private readonly ushort _port;

        /// <summary>
        /// Start is followed by a wait of up to 5 seconds for the Started state; SpinUntil's result
        /// is ignored, so a server that never starts shows up as a failed connection later.
        /// </summary>
        public WebSocketServerTests()
        {
            _port = (ushort)Ports.Free();
            _server = new WebSocketServer(IPAddress.Loopback, _port, false);
            // echoes text upper-cased and binary reversed
            _server.DataReceived += (sender, e) =>
            {
                // Text frames arrive with DataText set; otherwise the payload is taken from
                // DataBinary.
                if (e.DataText != null) e.Client.SendText(e.DataText.ToUpperInvariant());
                else e.Client.SendBytes(Enumerable.Reverse(e.DataBinary).ToArray());
            };
            _server.Start();
            SpinWait.SpinUntil(() => _server.State == eWebSocketServerState.Started, 5000);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>
        /// With no request given, Connect builds a valid handshake using a fresh key: 16 GUID bytes
        /// in Base64, the nonce size RFC 6455 asks for. The connection parameter lets a test put a
        /// list into the Connection header.
        /// </summary>
        private NetworkStream Connect(string request = null, string connection = "Upgrade")
        {
            var client = new TcpClient("127.0.0.1", _port);
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = 5000;
            string key = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            // A test-supplied request is sent as it is, so the accept check below only runs when a
            // 101 comes back.
            request = request ?? "GET /lock HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: " + connection + "\r\nSec-WebSocket-Key: " + key + "\r\nSec-WebSocket-Version: 13\r\n\r\n";
            byte[] data = Encoding.ASCII.GetBytes(request);
            stream.Write(data, 0, data.Length);
            string response = ReadHeaders(stream);
            if (response.StartsWith("HTTP/1.1 101"))
            {
                // RFC 6455 accept value: Base64 of the SHA-1 of the key followed by the protocol's
                // fixed GUID.
                string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                Assert.Contains("Sec-WebSocket-Accept: " + accept + "\r\n", response);
            }
            // The response is stored whether or not it is 101, so refusal tests can check the
            // status line.
            LastResponse = response;
            return stream;
        }

        private string LastResponse;

        /// <summary>
        /// Reads one byte at a time so that no frame bytes after the blank line are consumed. Each
        /// byte becomes one char, which is correct only for ASCII headers. End of stream returns
        /// whatever was read.
        /// </summary>
        internal static string ReadHeaders(Stream stream)
        {
            var text = new StringBuilder();
            while (!text.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0) break;
                text.Append((char)b);
            }
            return text.ToString();
        }

        /// <summary>
        /// Writes a client frame: masked unless told otherwise, first byte as given (FIN, RSV, opcode).
        /// </summary>
        internal static void SendFrame(Stream stream, byte first, byte[] payload, bool masked = true)
        {
            // The server must unmask with these four bytes; which values they are does not matter
            // to it.
            byte[] mask = { 0x37, 0xFA, 0x21, 0x3D };
            var frame = new MemoryStream();
            frame.WriteByte(first);
            byte maskBit = (byte)(masked ? 0x80 : 0);
            // Lengths up to 125 fit in the second byte. Longer payloads use marker 126 and a
            // 16-bit big-endian length, and the 127 form is never written, so payloads must stay
            // under 65536 bytes. Example: 300 masked bytes give 0xFE, 0x01, 0x2C.
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)(maskBit | payload.Length));
            }
            else
            {
                frame.WriteByte((byte)(maskBit | 126));
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            if (masked) frame.Write(mask, 0, 4);
            // Byte i is XORed with mask[i % 4], as RFC 6455 requires for client frames.
            frame.Write(payload.Select((b, i) => masked ? (byte)(b ^ mask[i % 4]) : b).ToArray(), 0, payload.Length);
            // in two pieces, as TCP may deliver it
            byte[] bytes = frame.ToArray();
            // Splitting after three bytes, with a flush and a 50 ms pause, makes the server cope
            // with a frame header that arrives in parts.
            stream.Write(bytes, 0, 3);
            stream.Flush();
            Thread.Sleep(50);
            stream.Write(bytes, 3, bytes.Length - 3);
        }

        /// <summary>
        /// Reads a server frame (never masked): opcode and payload.
        /// </summary>
        internal static Tuple<int, byte[]> ReadFrame(Stream stream)
        {
            int first = stream.ReadByte();
            int second = stream.ReadByte();
            // The high nibble must be exactly 0x80: FIN set and all RSV bits clear. The mask bit
            // of the second byte must be clear, because servers never mask.
            Assert.Equal(0x80, first & 0xF0);
            Assert.Equal(0, second & 0x80);
            int length = second & 0x7F;
            if (length == 126) length = (stream.ReadByte() << 8) | stream.ReadByte();
            var payload = new byte[length];
            int read = 0;
            while (read < length) read += stream.Read(payload, read, length - read);
            return Tuple.Create(first & 0x0F, payload);
        }

        [Fact]
        public void HandshakeTextBinaryPingAndClose()
        {
            NetworkStream stream = Connect();
            Assert.StartsWith("HTTP/1.1 101 Switching Protocols\r\n", LastResponse);

            // The text has non-ASCII characters, so upper-casing and UTF-8 lengths are checked on
            // multi-byte input.
            SendFrame(stream, 0x81, Encoding.UTF8.GetBytes("pokoj 101 – čeká"));
            var text = ReadFrame(stream);
            Assert.Equal(1, text.Item1);
            Assert.Equal("POKOJ 101 – ČEKÁ", Encoding.UTF8.GetString(text.Item2));

            SendFrame(stream, 0x82, new byte[] { 1, 2, 3 });
            var binary = ReadFrame(stream);
            Assert.Equal(2, binary.Item1);
            Assert.Equal(new byte[] { 3, 2, 1 }, binary.Item2);

            // An empty ping (0x89) must be answered with a pong, opcode 0xA.
            SendFrame(stream, 0x89, new byte[0]);
            Assert.Equal(0xA, ReadFrame(stream).Item1);

            // Close with code 1000 (0x03E8); the server is expected to answer with an empty close
            // frame and then end the stream, which a read of 0 bytes shows.
            SendFrame(stream, 0x88, new byte[] { 0x03, 0xE8 });
            var close = ReadFrame(stream);
            Assert.Equal(8, close.Item1);
            Assert.Empty(close.Item2);
            Assert.Equal(0, stream.Read(new byte[1], 0, 1));
        }

        [Fact]
        public void LongTextUsesExtendedLength()
        {
            NetworkStream stream = Connect();
            // 300 bytes go over 125, so both SendFrame and the server's reply use the 126 extended
            // length.
            string message = new string('x', 300);
            SendFrame(stream, 0x81, Encoding.UTF8.GetBytes(message));
            var text = ReadFrame(stream);
            Assert.Equal(message.ToUpperInvariant(), Encoding.UTF8.GetString(text.Item2));
        }

        [Theory]
        [InlineData(0x81, false)]   // a client frame without mask
        [InlineData(0xC1, true)]    // RSV1 set
        public void InvalidFrameClosesWithProtocolError(byte first, bool masked)
        {
            NetworkStream stream = Connect();
            SendFrame(stream, first, Encoding.UTF8.GetBytes("hello"), masked);
            var close = ReadFrame(stream);
            Assert.Equal(8, close.Item1);
            // 1002 in network order
            Assert.Equal(new byte[] { 0x03, 0xEA }, close.Item2);
        }

        /// <summary>
        /// The first request has no Sec-WebSocket-Key and the second asks for version 8 instead of
        /// 13; both must get 400.
        /// </summary>
        [Theory]
        [InlineData("GET / HTTP/1.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Version: 13\r\n\r\n")]
        [InlineData("GET / HTTP/1.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 8\r\n\r\n")]
        public void InvalidHandshakeIsRefused(string request)
        {
            Connect(request);
            Assert.StartsWith("HTTP/1.1 400 Bad Request\r\n", LastResponse);
        }

        [Fact]
        public void HandshakeWithConnectionListIsAccepted()
        {
            // Connection may be a comma-separated list; the server must find Upgrade inside it.
            Connect(connection: "keep-alive, Upgrade");
            Assert.StartsWith("HTTP/1.1 101 Switching Protocols\r\n", LastResponse);
        }

        [Fact]
        public void ClientThatHangsUpIsReportedDisconnected()
        {
            var gone = new ManualResetEventSlim();
            _server.ClientDisconnect += (sender, id) => gone.Set();
            // The stream is closed right after the handshake without a close frame, so the server
            // has to notice the TCP close.
            Connect().Close();
            Assert.True(gone.Wait(5000));
        }

        [Fact]
        public void ServerStartsAgainAfterStop()
        {
            // Stop and Start on the same instance must bind the port again and serve new clients.
            _server.Stop();
            _server.Start();
            SpinWait.SpinUntil(() => _server.State == eWebSocketServerState.Started, 5000);
            NetworkStream stream = Connect();
            SendFrame(stream, 0x81, Encoding.UTF8.GetBytes("again"));
            Assert.Equal("AGAIN", Encoding.UTF8.GetString(ReadFrame(stream).Item2));
        }

        [Fact]
        public void DisconnectSendsCloseCode()
        {
            // This handler is added after the echo handler and runs after it. The client therefore
            // first gets the upper-cased echo and then a close frame with 1001 (0x03E9).
            _server.DataReceived += (sender, e) => e.Client.Disconnect(eWebSocketCloseReason.GoingAway);
            NetworkStream stream = Connect();
            SendFrame(stream, 0x81, Encoding.UTF8.GetBytes("bye"));
            Assert.Equal(1, ReadFrame(stream).Item1);
            var close = ReadFrame(stream);
            Assert.Equal(8, close.Item1);
            Assert.Equal(new byte[] { 0x03, 0xE9 }, close.Item2);
        }
    }
}
