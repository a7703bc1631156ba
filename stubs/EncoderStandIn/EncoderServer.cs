// Stand-in for a lock system's encoder server (the card coder's TCP server), shared by the Onity and
// Salto stand-ins. It is not the lock system's software: it is written from what the lock modules
// (005 Onity.cs, 006 Salto.cs) send and parse. A frame is STX, fields each opened and closed by the
// 0xB3 separator, ETX and an LRC byte (XOR of the bytes after STX through ETX). A frame it can't read
// (LRC, separators) gets NAK; a readable one gets ACK, then a reply frame echoing the request's
// fields, whose first field is the request's own operation code, or an error code when the request
// can't be coded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace EncoderStandIn
{
    public abstract class EncoderServer
    {
        public const byte STX = 0x02, ETX = 0x03, ENQ = 0x05, ACK = 0x06, NAK = 0x15, SEP = 0xB3;
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly TextWriter _output;
        private readonly HashSet<string> _checkedInRooms = new HashSet<string>();
        private TcpListener _listener;
        private Thread _thread;

        protected EncoderServer(TextWriter output)
        {
            _output = output ?? Console.Out;
        }

        /// <summary>
        /// The port the server listens on (useful after Start(0)).
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = GetType().Name };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            _thread.Join();
        }

        /// <summary>
        /// Reads the Port element of a lock module's settings file (Onity.config, Salto.config).
        /// </summary>
        public static int ConfiguredPort(string settingsFile)
        {
            return int.Parse(XDocument.Load(settingsFile).Descendants("Port").First().Value);
        }

        /// <summary>
        /// Codes the request given by its fields (between the separators). Returns the request's
        /// operation code when the card is coded, else an error code.
        /// </summary>
        protected abstract string Code(string[] fields);

        /// <summary>
        /// Checks the LRC byte of a whole frame (STX .. ETX LRC).
        /// </summary>
        protected virtual bool CheckLrc(byte[] frame)
        {
            return Lrc(frame, frame.Length - 1) == frame[frame.Length - 1];
        }

        /// <summary>
        /// Checks a stay and keeps the rooms with a guest: a new card (copy false) checks the room
        /// in, a copy needs a room checked in before. Returns null when it can be coded, else the
        /// error code: ES for dates that don't parse or don't make a period, TD for no room, EA for
        /// a copy of a room without a guest.
        /// </summary>
        protected string CheckStay(bool copy, string room, string from, string to, string dateFormat, out DateTime dateFrom, out DateTime dateTo)
        {
            dateTo = DateTime.MinValue;
            if (!DateTime.TryParseExact(from, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateFrom)
                || !DateTime.TryParseExact(to, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTo)
                || dateTo <= dateFrom)
                return "ES";
            if (room.Length == 0)
                return "TD";
            lock (_checkedInRooms)
            {
                if (!copy)
                    _checkedInRooms.Add(room);
                else if (!_checkedInRooms.Contains(room))
                    return "EA";
            }
            return null;
        }

        protected string Refuse(string code, string[] fields)
        {
            Print("{0} refused {1}: {2}", GetType().Name, code, string.Join("|", fields));
            return code;
        }

        protected void Print(string format, params object[] args)
        {
            lock (_output)
            {
                _output.WriteLine(format, args);
            }
        }

        private static byte Lrc(IList<byte> frame, int end)
        {
            byte lrc = 0;
            for (int i = 1; i < end; i++)
                lrc ^= frame[i];
            return lrc;
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    var frame = new List<byte>();
                    var buffer = new byte[1024];
                    byte[] lastReply = null;
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < read; i++)
                        {
                            if (frame.Count == 0 && buffer[i] == ENQ)
                            {
                                // ENQ asks again for the answer to the last frame.
                                Write(stream, lastReply ?? new[] { NAK });
                                continue;
                            }
                            if (frame.Count == 0 && buffer[i] != STX)
                                continue;
                            frame.Add(buffer[i]);
                            if (frame.Count >= 2 && frame[frame.Count - 2] == ETX)
                            {
                                lastReply = Answer(stream, frame.ToArray());
                                frame.Clear();
                            }
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private byte[] Answer(NetworkStream stream, byte[] frame)
        {
            int bodyLength = frame.Length - 3;
            if (!CheckLrc(frame) || bodyLength < 2 || frame[1] != SEP || frame[bodyLength] != SEP)
            {
                Print("Frame refused (LRC or separators): {0}", Latin1.GetString(frame));
                Write(stream, new[] { NAK });
                return null;
            }

            Write(stream, new[] { ACK });

            string[] reply = Latin1.GetString(frame, 2, bodyLength - 2).Split((char)SEP);
            reply[0] = Code(reply);

            // The coder takes a moment with the card, so the reply comes apart from the ACK.
            Thread.Sleep(200);
            byte[] answer = BuildFrame(reply);
            Write(stream, answer);
            return answer;
        }

        private static byte[] BuildFrame(string[] fields)
        {
            var frame = new List<byte> { STX, SEP };
            foreach (string field in fields)
            {
                frame.AddRange(Latin1.GetBytes(field));
                frame.Add(SEP);
            }
            frame.Add(ETX);
            frame.Add(Lrc(frame, frame.Count));
            return frame.ToArray();
        }

        private static void Write(NetworkStream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }
    }
}
