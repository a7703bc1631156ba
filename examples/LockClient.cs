using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace Examples
{
    /// <summary>
    /// Interface Manager client (as a hotel system would be): sends each JSON LockRequest to a lock server's
    /// WebSocket and prints the LockResponse. Usage: LockClient ws://127.0.0.1:8081/ '{"Operation":"CN","RoomCode":"101",...}' ...
    /// </summary>
    public static class LockClient
    {
        public static void Run(string[] args)
        {
            using (var client = new ClientWebSocket())
            {
                client.ConnectAsync(new Uri(args[0]), CancellationToken.None).Wait();
                var buffer = new byte[4096];
                for (int i = 1; i < args.Length; i++)
                {
                    client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(args[i])), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                    var received = client.ReceiveAsync(new ArraySegment<byte>(buffer), new CancellationTokenSource(90000).Token).Result;
                    Console.WriteLine(Encoding.UTF8.GetString(buffer, 0, received.Count));
                }
                client.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait();
            }
        }
    }
}
