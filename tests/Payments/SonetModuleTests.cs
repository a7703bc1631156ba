using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using cz.GarviZo.Interfaces.Core;
using cz.GarviZo.Interfaces.Sonet;
using Newtonsoft.Json;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Payments sent over a WebSocket to SonetModule, paid by TerminalProxy through the hcterm stand-in.
    /// </summary>
    [Collection("First")]
    public class SonetModuleTests
    {
        /// <summary>
        /// Sends one request and deserializes the next received frame, so replies are matched to
        /// requests only by their order on the one socket.
        /// </summary>
        static TerminalPaymentResponse Pay(ClientWebSocket client, decimal amount)
        {
            string json = JsonConvert.SerializeObject(new TerminalPaymentRequest { Amount = amount, Currency = "CZK" });
            client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            var buffer = new byte[4096];
            // The 20000 ms token bounds only the receive; the send before it waits with no
            // timeout.
            var received = client.ReceiveAsync(new ArraySegment<byte>(buffer), new CancellationTokenSource(20000).Token).Result;
            // Only received.Count bytes are decoded, so the unused rest of the buffer never
            // reaches the JSON parser.
            return JsonConvert.DeserializeObject<TerminalPaymentResponse>(Encoding.UTF8.GetString(buffer, 0, received.Count));
        }

        [Fact]
        public void PaymentsOverWebSocketGetVSOrError()
        {
            // Sonet.config is read from the working folder, as the Interface Manager is started from its folder
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            string terminalLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "PaymentTerminal.log");
            // A byte offset; it is 0 when the log doesn't exist yet, so the whole file is read
            // later.
            long logLength = File.Exists(terminalLog) ? new FileInfo(terminalLog).Length : 0;

            // The second argument true lets Activator use a non-public constructor.
            IModule module = (IModule)Activator.CreateInstance(Type.GetType("cz.GarviZo.Interfaces.Sonet.SonetModule, cz.GarviZo.Interfaces.Sonet"), true);
            module.ModuleLanguage = "en";
            // Stop in the finally block runs even when an assertion fails, so the module's port is
            // freed for later tests.
            Assert.True(module.Start());
            try
            {
                using (var client = new ClientWebSocket())
                {
                    client.ConnectAsync(new Uri("ws://127.0.0.1:8283/"), CancellationToken.None).Wait();

                    var first = Pay(client, 12.34m);
                    var second = Pay(client, 250m);
                    // 0.001 is sent as zero minor units, which the terminal declines
                    var declined = Pay(client, 0.001m);

                    // TerminalSonet:VSSource is VariableSymbol in the tests' App.config: the terminal's 10-digit symbol
                    Assert.True(first.Success);
                    Assert.True(second.Success);
                    Assert.Matches("^[0-9]{10}$", first.VS);
                    // Symbols are compared as numbers: 0000000123 then 0000000124 passes, whatever
                    // the leading zeros.
                    Assert.Equal(long.Parse(first.VS) + 1, long.Parse(second.VS));
                    Assert.False(declined.Success);
                    Assert.Equal("Payment failed", declined.ErrorType);
                    // Three requests with one declined leave the counter at "2", so the declined
                    // payment is not counted.
                    Assert.Equal("2", module.View.CountValue);
                }
            }
            finally
            {
                module.Stop();
            }

            string written;
            // FileShare.ReadWrite lets the log open while the logger may still hold it for
            // writing.
            using (var stream = new FileStream(terminalLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Skips everything logged before this test started.
                stream.Position = logLength;
                written = new StreamReader(stream).ReadToEnd();
            }
            Assert.Contains("<SonetSuccess", written);
            Assert.Contains("error: TransactionFailed", written);
        }
    }
}
