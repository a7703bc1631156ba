/*
 * Tests LockServer end to end: a WebSocket client sends LockRequest JSON, LockServer passes it to
 * an Onity or Salto module, and the module codes cards through an encoder listening on the port
 * from its config. EncoderStandIns is a class fixture, so one OnityEncoder and one SaltoEncoder,
 * with their text outputs, serve every test in the class. Assertions read that output after the
 * server stops. One test drives Onity against a raw TcpListener, and another serves wss with a
 * generated PFX certificate.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using cz.GarviZo.Interfaces;
using cz.GarviZo.Interfaces.Core;
using cz.GarviZo.Interfaces.Onity;
using cz.GarviZo.Interfaces.Salto;
using EncoderStandIn;
using Newtonsoft.Json;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The encoder stand-ins on the ports of Onity.config and Salto.config, for the whole class.
    /// </summary>
    public class EncoderStandIns : IDisposable
    {
        /// <summary>
        /// The encoders write a line for each card they code here; all tests share these writers,
        /// so checks use Contains, not equality.
        /// </summary>
        public readonly StringWriter OnityOutput = new StringWriter();
        public readonly StringWriter SaltoOutput = new StringWriter();
        private readonly OnityEncoder _onity;
        private readonly SaltoEncoder _salto;

        public EncoderStandIns()
        {
            // The modules read their settings from the working folder, as the Interface Manager is started from its folder
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            _onity = new OnityEncoder(OnityOutput);
            _onity.Start(EncoderServer.ConfiguredPort("Onity.config"));
            _salto = new SaltoEncoder(SaltoOutput);
            _salto.Start(EncoderServer.ConfiguredPort("Salto.config"));
        }

        /// <summary>
        /// Both encoders stop once, after the last test of the class.
        /// </summary>
        public void Dispose()
        {
            _onity.Stop();
            _salto.Stop();
        }
    }

    /// <summary>
    /// Lock requests from a WebSocket client through LockServer and the lock module to the encoder stand-in.
    /// </summary>
    public class LockServerTests : IClassFixture<EncoderStandIns>
    {
        private readonly EncoderStandIns _encoders;

        public LockServerTests(EncoderStandIns encoders)
        {
            _encoders = encoders;
        }

        /// <summary>
        /// The resources come from the assembly of LockServer. The log folder is created first
        /// because the LogBase file lives in it. Start has to report true or the test fails here.
        /// </summary>
        static LockServer Serve(ILockModule module, int port)
        {
            var res = new ResourceManager("cz.GarviZo.Interfaces.Res", typeof(LockServer).Assembly);
            Directory.CreateDirectory("log");
            var server = new LockServer(module, new IPAddressPort("127.0.0.1:" + port), new LogBase("log/lockserver-tests.log.html", 5), res, new CultureInfo("en"));
            Assert.True(server.Start());
            return server;
        }

        /// <summary>
        /// From and To are fixed, so the encoder output lines can be matched as exact text.
        /// </summary>
        static string Json(string operation, string room, int count = 1, string telephoneNumber = null, string email = null)
        {
            return JsonConvert.SerializeObject(new LockRequest
            {
                Operation = operation, RoomCode = room, Count = count, TelephoneNumber = telephoneNumber, Email = email,
                From = new DateTime(2026, 12, 14, 14, 0, 0), To = new DateTime(2026, 12, 16, 10, 0, 0)
            });
        }

        /// <summary>
        /// One request is sent as a single text message and exactly one reply is read, up to 4096
        /// bytes, waiting at most 20 seconds; a longer reply would be cut.
        /// </summary>
        static LockResponse Send(ClientWebSocket client, string operation, string room, int count = 1, string telephoneNumber = null, string email = null)
        {
            string json = Json(operation, room, count, telephoneNumber, email);
            client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            var buffer = new byte[4096];
            var received = client.ReceiveAsync(new ArraySegment<byte>(buffer), new CancellationTokenSource(20000).Token).Result;
            return JsonConvert.DeserializeObject<LockResponse>(Encoding.UTF8.GetString(buffer, 0, received.Count));
        }

        /// <summary>
        /// ConnectAsync gets no timeout, so a server that is not listening makes this wait.
        /// </summary>
        static ClientWebSocket Connect(string url)
        {
            var client = new ClientWebSocket();
            client.ConnectAsync(new Uri(url), CancellationToken.None).Wait();
            return client;
        }

        [Fact]
        public void OnityNewAndCopyCardsAreCodedAndARefusalComesBack()
        {
            // The port is fixed, not taken from Ports.Free, so it must be free on the test
            // machine.
            LockServer server = Serve(new OnityModule(), 8381);
            try
            {
                using (var client = Connect("ws://127.0.0.1:8381/"))
                {
                    var created = Send(client, "CN", "0101", email: "guest@example.test");
                    // a copy without e-mail and description
                    var copied = Send(client, "CC", "0101", 2);
                    // The test expects the encoder to refuse room 0102 with error code EA.
                    var refused = Send(client, "CC", "0102");

                    Assert.True(created.Success);
                    Assert.True(copied.Success);
                    Assert.False(refused.Success);
                    Assert.Equal("EA", refused.ErrorCode);
                    Assert.StartsWith("Room is already checked out.", refused.ErrorMessage);
                    // Three requests were sent and two succeeded; the view's counter is expected
                    // to show 2.
                    Assert.Equal("2", server.View.CountValue);
                }
            }
            finally
            {
                // Stop runs in the finally so the fixed port is released even when an assertion
                // fails.
                server.Stop();
            }
            // coder 2 is Coders' entry for 127.0.0.1; RoomCodeTrimLeft 0 trims the room, track 2 keeps it
            string coded = _encoders.OnityOutput.ToString();
            Assert.Contains("Onity CN: 1 card(s), room 101, coder 2, from 14.12.2026 14h to 16.12.2026 10h, zones '', description '', track 1 '', track 2 '0101', e-mail 'guest@example.test'", coded);
            Assert.Contains("Onity CC: 2 card(s), room 101, coder 2", coded);
        }

        [Fact]
        public void SaltoCardAndMobileKeyAreCoded()
        {
            LockServer server = Serve(new SaltoModule(), 8382);
            try
            {
                using (var client = Connect("ws://127.0.0.1:8382/"))
                {
                    var card = Send(client, "CN", "201-A");
                    var mobileKey = Send(client, "CNM", "202", telephoneNumber: "777123456");
                    // The copy of a mobile key is expected to be refused with EA like the Onity
                    // refusal.
                    var refused = Send(client, "CCM", "203", telephoneNumber: "777123456");

                    Assert.True(card.Success);
                    Assert.True(mobileKey.Success);
                    Assert.Equal("EA", refused.ErrorCode);
                    Assert.Equal("2", server.View.CountValue);
                }
            }
            finally
            {
                server.Stop();
            }
            // the room is cut at RoomCodeDelimiter, the phone number gets Prefix
            string coded = _encoders.SaltoOutput.ToString();
            Assert.Contains("Salto CN: 1 card(s), room 201, coder 2, from 14.12.2026 14:00 to 16.12.2026 10:00", coded);
            Assert.Contains("Salto CNM: mobile key, room 202, phone +420777123456, from 14.12.2026 14:00 to 16.12.2026 10:00", coded);
        }

        [Fact]
        public void OnityTakesTheReplyThatCameWithTheAck()
        {
            // an encoder whose ACK and reply arrive in one read
            var encoder = new TcpListener(IPAddress.Loopback, 0);
            encoder.Start();
            // ACK and the whole reply frame are written in one Write, so the client can receive
            // both in a single read and must take the reply from it.
            byte[] reply = { Onity.ACK, Onity.STX, Onity.SEP, (byte)'C', (byte)'N', (byte)'1', Onity.SEP, (byte)'2', Onity.SEP, Onity.ETX, 0 };
            ThreadPool.QueueUserWorkItem(_ =>
            {
                using (TcpClient client = encoder.AcceptTcpClient())
                {
                    // One read of the request comes before the answer, so the reply follows what
                    // the client sent.
                    client.GetStream().Read(new byte[256], 0, 256);
                    client.GetStream().Write(reply, 0, reply.Length);
                }
            });
            try
            {
                Directory.CreateDirectory("log");
                using (var onity = new Onity("127.0.0.1", ((IPEndPoint)encoder.LocalEndpoint).Port, false, false, new LogBase("log/lockserver-tests.log.html", 5)))
                {
                    // A minimal frame is enough; only the handling of the combined answer is under
                    // test.
                    Assert.True(onity.CodeCard(new byte[] { Onity.STX, Onity.SEP, Onity.ETX, 0 }).Success);
                }
            }
            finally
            {
                encoder.Stop();
            }
        }

        /// <summary>
        /// Standard error is read to the end before WaitForExit so that a full error pipe cannot
        /// block openssl. A nonzero exit code fails the test.
        /// </summary>
        static void OpenSsl(string arguments, string folder)
        {
            using (Process process = Process.Start(new ProcessStartInfo("openssl", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void OnityServesWssWithAPfxCertificate()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wss-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 1 -subj /CN=127.0.0.1", folder);
            // The PFX is exported with the legacy option and a password, and the same password is
            // written into the config below.
            OpenSsl("pkcs12 -export -legacy -in cert.pem -inkey key.pem -out cert.pfx -passout pass:secret", folder);
            // The copied Onity.config must contain these empty or false elements exactly, or
            // Replace changes nothing and the module starts without TLS.
            string settings = File.ReadAllText("Onity.config")
                .Replace("<UseSecure>false</UseSecure>", "<UseSecure>true</UseSecure>")
                .Replace("<CertificatePath></CertificatePath>", "<CertificatePath>" + Path.Combine(folder, "cert.pfx") + "</CertificatePath>")
                .Replace("<CertificatePassword></CertificatePassword>", "<CertificatePassword>secret</CertificatePassword>");
            File.WriteAllText(Path.Combine(folder, "Onity.config"), settings);

            OnityModule module;
            // OnityModule reads Onity.config from the working directory, so the folder is entered
            // for the constructor only and left in a finally.
            Directory.SetCurrentDirectory(folder);
            try
            {
                module = new OnityModule();
            }
            finally
            {
                Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            }

            LockServer server = Serve(module, 8383);
            string thumbprint = new X509Certificate2(Path.Combine(folder, "cert.pfx"), "secret").Thumbprint;
            try
            {
                // Mono's ClientWebSocket checks the server certificate against the machine's trust only, so this client speaks
                // RFC 6455 itself over TLS and trusts the test's own certificate
                using (var tcp = new TcpClient("127.0.0.1", 8383))
                using (var tls = new SslStream(tcp.GetStream(), false, (sender, certificate, chain, errors) => new X509Certificate2(certificate).Thumbprint == thumbprint))
                {
                    tls.AuthenticateAsClient("127.0.0.1");
                    byte[] request = Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: 127.0.0.1:8383\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
                    tls.Write(request, 0, request.Length);
                    // The helpers from WebSocketServerTests work on any Stream, so they run the
                    // handshake and frames over the TLS stream.
                    Assert.StartsWith("HTTP/1.1 101", WebSocketServerTests.ReadHeaders(tls));

                    WebSocketServerTests.SendFrame(tls, 0x81, Encoding.UTF8.GetBytes(Json("CN", "0301")));
                    var answer = WebSocketServerTests.ReadFrame(tls);
                    Assert.Equal(1, answer.Item1);
                    Assert.True(JsonConvert.DeserializeObject<LockResponse>(Encoding.UTF8.GetString(answer.Item2)).Success);
                }
            }
            finally
            {
                server.Stop();
                Directory.Delete(folder, true);
            }
            // The shared Onity output also holds lines from other tests; room 301 appears only in
            // this test's request.
            Assert.Contains("Onity CN: 1 card(s), room 301", _encoders.OnityOutput.ToString());
        }
    }
}
