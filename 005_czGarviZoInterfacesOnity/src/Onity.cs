/*
 * Builds card-encoding requests for an Onity encoder server, sends them over TCP and turns the
 * reply into a LockResponse. getRequest maps a LockRequest to fifteen text fields, and
 * BuildMessage frames them with STX, SEP separators, ETX and an XOR checksum. CodeCard then opens
 * the connection, hands the frame to SendMessage and decodes the reply with getMessageResult.
 * SendMessage retries with ENQ after a missing reply or NAK, and after a lone ACK it waits again
 * for the encoder's final answer. The client and stream fields are shared by every send and read,
 * so OpenConnection has to succeed first, and Dispose closes both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Linq;
using cz.GarviZo.Interfaces.Core;


namespace cz.GarviZo.Interfaces.Onity
{
    public class Onity : IDisposable
    {
        /// <summary>
        /// Framing bytes: STX opens a frame, ETX closes it before the checksum, SEP separates
        /// fields, and ENQ is sent alone to poll the server when a reply is missing or was NAK.
        /// </summary>
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte ENQ = 0x05;
        public const byte ACK = 0x06;
        public const byte NAK = 0x15;
        public const byte SEP = 0xB3;
        private readonly string _serverIP;
        private readonly int _serverPort;
        /// <summary>
        /// When set, getRequest puts the untrimmed room code into the track 1 or track 2 field;
        /// otherwise that field is sent empty.
        /// </summary>
        private readonly bool _writeRoomCodeToTrack1;
        private readonly bool _writeRoomCodeToTrack2;
        private LogBase log;
        /// <summary>
        /// Created by OpenConnection; once it is non-null, OpenConnection returns true without
        /// reconnecting.
        /// </summary>
        private TcpClient client;
        private NetworkStream stream;
        /// <summary>
        /// Maps two-letter result codes to a pair of short text and detail, which OnityResult joins
        /// with a space into ErrorMessage. XX, ER, EB and IR are produced by this class for a
        /// failed connection, exceptions, a NAK reply and a malformed reply; the other codes are
        /// looked up from the reply.
        /// </summary>
        public static Dictionary<string, string[]> resultCodes = new Dictionary<string, string[]>(21) {
            {"ES", new [] { "Invalid syntax.", "Onity received wrong format." } },
            {"NC", new [] { "Communication error.", "Onity didn't response, please check if the coder is turned on."} },
            {"NF", new [] { "Empty database.","Cannot find Onity database." } },
            {"OV", new [] { "Overflow.", "The encoder has not already accomplished the previous task."} },
            {"EP", new [] { "Error in magnetic track.", "Card inserted wrongly or without magnetic stripe" } },
            {"EF", new [] { "Magnetic format error.", "The card has been encoded by another system or the magnetic strip may be damaged."} },
            {"EN", new [] { "Level error.", "The card has been encoded with a too low magnetic level due to dust in the reader magnetic head or low quality card." } },
            {"ET", new [] { "Stuck card.", "The card does not have the required physical size." } },
            {"TD", new [] { "Unknown card.", "When trying to encode a card for a room which does not exist." } },
            {"ED", new [] { "Timeout error.", "The reader/writer has been waiting too long for a card." } },
            {"EA", new [] { "Room is already checked out.", "" } },
            {"OS", new [] { "Room out of service.", "" } },
            {"EO", new [] { "Requested room.", "The requested card is being recorded by other station." } },
            {"EE", new [] { "Task canceled.", "" } },
            {"EV", new [] { "Invalid card.", "" } },
            {"ER", new [] { "General error.", "" } },
            {"XX", new [] { "Cannot connect to coder.", "Failed to connect or server didn't response." } },
            {"EB", new [] { "Overflow.", "Wait 2 seconds and repeat action."} },
            {"OK", new [] { "Card coded.", "Remove card." } },
            {"IR", new [] {"Invalid response format.", "Response has incorrect format."} },
            {"EX", new [] { "Coder cancelled the process.", "Process was canceled by encoder, it might be caused by very soon removal the card" } }
        };

        public Onity(string server, int port, bool writeRoomCodeToTrack1, bool writeRoomCodeToTrack2, LogBase log)
        {
            this._serverIP = server;
            this._serverPort = port;
            this._writeRoomCodeToTrack1 = writeRoomCodeToTrack1;
            this._writeRoomCodeToTrack2 = writeRoomCodeToTrack2;
            this.log = log;
        }

        /// <summary>
        /// Returns true at once if a client already exists. Otherwise it connects synchronously and
        /// then sets ReceiveBufferSize to 256, which getResponse uses as the size of its read
        /// buffer. Any exception is logged and reported as false, which CodeCard turns into XX.
        /// </summary>
        private bool OpenConnection()
        {
            if (client != null)
            {
                return true;
            }

            try
            {
                client = new TcpClient();
                client.Connect(_serverIP, _serverPort);
                client.ReceiveTimeout = 60 * 1000;

                if (!client.Connected)
                {
                    log.Write(LogPriority.ERROR, "Nelze se připojit k serveru, klient je odpojen.");
                    return false;
                }

                stream = client.GetStream();

                if (!stream.CanRead || !stream.CanWrite)
                {
                    log.Write(LogPriority.ERROR, "Nelze číst nebo zapisovat do vytvořeného síťového streamu.");
                    return false;
                }

                client.ReceiveBufferSize = 256;

                return true;
            }
            catch (Exception ex)
            {
                log.Write(LogPriority.ERROR, "Nelze otevřít připojení k serveru");
                log.Write(LogPriority.ERROR_DETAILS, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sends the frame and waits up to 60 seconds for the first reply. While tries remain and
        /// the reply is missing or starts with NAK, it sends a lone ENQ and waits 2 seconds. With
        /// tries = 5 the loop runs at most five times, because --tries checks 4, 3, 2, 1 and 0. A
        /// reply of exactly one ACK byte means the request was taken, so one more read of up to 60
        /// seconds fetches the encoder's result. Returns null if nothing came back, or else the
        /// last reply, which may still start with NAK.
        /// </summary>
        private byte[] SendMessage(byte[] message, int tries)
        {
            byte[] response = SendData(message, 60 * 1000);

            while ((--tries >= 0) && ((response == null) || (response[0] == NAK)))
            {
                log.Write(LogPriority.MESSAGE, "Žádná odpověď během dvou sekund nebo obdrženo NAK.");
                response = SendData(new byte[] { ENQ }, 2 * 1000);
            }

            log.Write(LogPriority.MESSAGE, "Odpověď serveru: {0}", BytesToHex(response));

            if ((response != null) && (response[0] == ACK) && (response.Length == 1))
            {
                log.Write(LogPriority.MESSAGE, "Obdrženo ACK. Čeká se na odpověď kódovače.");
                response = getResponse(60 * 1000);
                log.Write(LogPriority.MESSAGE, "Odpověď serveru: {0}", BytesToHex(response));
            }

            if (response == null)
            {
                log.Write(LogPriority.WARNING, "Server neodpovídá.");
                return null;
            }
            if (response[0] == NAK)
            {
                log.Write(LogPriority.WARNING, "Server je zanezprázdněn (obdrženo NAK).");
            }
            return response;
        }

        /// <summary>
        /// Writes the whole request and returns one read from getResponse. Write failures, and the
        /// ApplicationException that getResponse throws for non-IO errors, are logged and returned
        /// as null, which SendMessage handles like a timeout.
        /// </summary>
        private byte[] SendData(byte[] request, int timeout)
        {
            try
            {
                stream.Write(request, 0, request.Length);

                log.Write(LogPriority.MESSAGE, "Odeslaný požadavek: " + BytesToHex(request));
                log.Write(LogPriority.MESSAGE, "Požadavek odeslán, čeká se na odpověď.");

                return getResponse(timeout);


            }
            catch (Exception ex)
            {
                log.Write(LogPriority.ERROR, "Nastala chyba komunikace se serverem.");
                log.Write(LogPriority.ERROR_DETAILS, ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Handles one card: a failed connection gives XX, and otherwise the frame is sent with up
        /// to five ENQ retries and the reply is decoded. Any exception on the way, including one
        /// raised while decoding, becomes ER.
        /// </summary>
        public LockResponse CodeCard(byte[] message)
        {
            try
            {
                if (!OpenConnection())
                {
                    return OnityResult("XX");
                }

                byte[] response = SendMessage(message, 5);

                return getMessageResult(response);
            }
            catch (Exception ex)
            {
                log.Write(LogPriority.ERROR, "V průběhu kódování karty nastala chyba.");
                log.Write(LogPriority.ERROR_DETAILS, ex.ToString());
                return OnityResult("ER");
            }
        }

        /// <summary>
        /// Decodes a reply by skipping an optional leading ACK, then an optional STX, then an
        /// optional SEP, and reading the two ASCII letters that follow; the final five bytes are
        /// left out of the decoded text. For ACK STX SEP 'C' 'N' followed by five more bytes, pos
        /// ends at 3 and the code is CN, which counts as success. A null, empty or too short reply
        /// gives IR, and a leading NAK gives EB.
        /// </summary>
        private LockResponse getMessageResult(byte[] data)
        {
            if ((data == null) || (data.Length == 0))
            {
                return OnityResult("IR");
            }

            int pos = 0;

            if (data[pos] == NAK)
            {
                return OnityResult("EB");
            }

            if (data[pos] == ACK)
                pos++;

            if (pos < data.Length && data[pos] == STX)
                pos++;

            if (pos >= data.Length)
            {
                return OnityResult("IR");
            }

            if (data[pos] == SEP)
                pos++;

            // With exactly five or six bytes left, the decoded text has fewer than two characters,
            // so Substring throws and CodeCard reports ER.
            if ((data.Length - pos) < 5)
            {
                return OnityResult("IR");
            }

            string code = Encoding.ASCII.GetString(data, pos, data.Length - pos - 5);
            code = code.Substring(0, 2);

            // CC and CN are the operations that IsKnownResource accepts and are taken as success;
            // any other pair is looked up as an error code.
            if ((code == "CC") || (code == "CN"))
            {
                var r = new LockResponse();
                r.ResultSuccess();
                return r;
            }


            return OnityResult(code);
        }

        /// <summary>
        /// XORs every character together, starting from zero; an empty string gives the zero
        /// character.
        /// </summary>
        private char getLRC(string data)
        {
            char lrc = (char)0x00;

            for (int i = 0; i < data.Length; i++)
            {
                lrc ^= data[i];
            }

            return lrc;
        }

        /// <summary>
        /// Turns a zone bit mask into the digits of its set zones, with bit 0 as zone 1: mask 5
        /// (binary 101) gives "13" and 129 gives "18". Only the low eight bits are read. Text that
        /// is not an integer, or parses to 0, gives an empty string.
        /// </summary>
        private string ParseZones(string zones)
        {
            // Check if zones is null or empty
            if (string.IsNullOrEmpty(zones))
            {
                return string.Empty;
            }

            // Try parsing the zones as an integer
            if (!int.TryParse(zones, out int mask) || mask == 0)
            {
                return string.Empty;
            }

            // Iterate through bits and collect active zones
            string zone = string.Empty;
            for (int i = 0; i < 8; i++)
            {
                if ((mask & (1 << i)) != 0)
                {
                    zone = zone + (i + 1);
                }
            }

            return zone;
        }

        /// <summary>
        /// Maps a request to the fifteen fields in the encoder's order and frames them with
        /// BuildMessage. The room field drops leading characters found in roomCodeTrimLeft, so trim
        /// "0" turns 0012 into 12, while the track fields carry the full code. A count of 1 or less
        /// is sent as 1, and Zones of zero or less sends an empty zones field.
        /// </summary>
        public byte[] getRequest(LockRequest req, char[] roomCodeTrimLeft)
        {
            log.Write(LogPriority.MESSAGE, "Přijat požadavek na vytvoření karty. Operation: {0}, RoomCode: {1}, Count: {2} From: {3} To: {4}", req.Operation, req.RoomCode, req.Count.ToString(), req.From.ToString(), req.To.ToString());

            string pCoderID = req.CoderID;
            string pMode = req.Operation;
            string pRoomCode = req.RoomCode;
            string pRoomName = pRoomCode;

            if (roomCodeTrimLeft != null && roomCodeTrimLeft.Length > 0)
                pRoomName = pRoomName.TrimStart(roomCodeTrimLeft);
            

            int pCount = 1;
            if (req.Count > 1)
                pCount = req.Count;

            DateTime Date_From = req.From;
            DateTime Date_To = req.To;

            string pEmail = req.Email;
            string pDescription = req.Description;
            string Zones = (req.Zones > 0) ? ParseZones(req.Zones.ToString()) : String.Empty;



            // The first field joins operation and count, such as CN1. The dates use HHddMMyy,
            // which is eight digits of hour, day, month and two-digit year, so minutes are not
            // sent.
            var args = new string[]
        {
            // Požadavek
            pMode + pCount.ToString(),

            // Kód kódovače
            pCoderID,

            // Jednotka
            "E",

            // Pokoj
            pRoomName,

            // Doplňkový kód pokoje
            String.Empty,

            // Mastercard levelu
            String.Empty,

            // Mastercard únikovky
            String.Empty,

            // Zóny
            Zones,

            // Parametry
            String.Empty,

            // Datum prvního zpoždění
            Date_From.ToString("HHddMMyy"),

            // Datum druhého zpoždění
            Date_To.ToString("HHddMMyy"),

            // Popis
            pDescription,

            // Kód pokoje pro 1. Track
            this._writeRoomCodeToTrack1 ? pRoomCode : String.Empty,

            // Kód pokoje pro 2. Track
            this._writeRoomCodeToTrack2 ? pRoomCode : String.Empty,

            // Email
            pEmail
        };

            return this.BuildMessage(args);
        }
        /// <summary>
        /// Frame layout is STX SEP (chunk SEP)* ETX LRC. Non-ASCII characters in any chunk become
        /// '?' under ASCII encoding; a missing (null) chunk is an empty field.
        /// </summary>
        private byte[] BuildMessage(string[] dataChunks)
        {
            // getRequest always passes fifteen fields, so this check only guards against null or
            // empty input.
            if ((dataChunks == null) || (dataChunks.Length == 0))
            {
                throw new ArgumentException("Data pro sestavení zprávy pro kódovač jsou prázdná.");
            }

            List<byte> message = new List<byte>();
            message.Add(STX);
            message.Add(SEP);

            foreach (var chunk in dataChunks)
            {
                message.AddRange(Encoding.ASCII.GetBytes(chunk ?? String.Empty));
                message.Add(SEP);
            }

            message.Add(ETX);

            // The checksum goes after ETX and covers every byte after STX up to and including ETX.
            message.Add(ComputeLRC(message));

            byte[] result = message.ToArray();

            log.Write(LogPriority.MESSAGE, "Sestavená zpráva pro kódovač: " + BytesToHex(result));

            return result;
        }
        /// <summary>
        /// XORs bytes from index 1, so STX is left out and ETX is included. For a frame STX SEP ETX
        /// the result is 0xB3 ^ 0x03 = 0xB0.
        /// </summary>
        private byte ComputeLRC(List<byte> message)
        {
            byte result = 0x00;

            for (int i = 1; i < message.Count; i++)
            {
                result ^= message[i];
            }

            return result;
        }
        /// <summary>
        /// Does one Read with the given timeout into a buffer of ReceiveBufferSize bytes (256 after
        /// OpenConnection), so it returns only what that single read got. Returns null if the
        /// client is no longer connected, on an IOException such as a read timeout, or when 0 bytes
        /// arrive; other exceptions are wrapped in ApplicationException. A shorter read is copied
        /// into an array of exactly bytesRead length, so callers can rely on Length and index 0.
        /// </summary>
        private byte[] getResponse(int timeout)
        {
            if (!client.Connected)
            {
                return null;
            }

            client.ReceiveTimeout = timeout;
            stream.ReadTimeout = timeout;


            byte[] message = new byte[client.ReceiveBufferSize];

            int bytesRead = 0;
            try
            {
                bytesRead = stream.Read(message, 0, message.Length);

            }
            catch (System.IO.IOException)
            {
                log.Write(LogPriority.INFO, "Komunikace se serverem vypršela.");

                return null;
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Nelze získát odpověď ze serveru.", ex);
            }

            if (bytesRead == 0)
            {
                return null;
            }
            if (bytesRead < message.Length)
            {
                byte[] tmp = new byte[bytesRead];
                Array.Copy(message, tmp, bytesRead);
                message = tmp;
            }

            return message;
        }

        /// <summary>
        /// Logging helper: prints the bytes as ASCII text, then each byte as a decimal number
        /// padded to two digits, so ACK shows as 06; null prints "(null)".
        /// </summary>
        private static string BytesToHex(byte[] data)
        {
            if (data == null)
            {
                return "(null)";
            }

            StringBuilder hex = new StringBuilder(data.Length * 2);

            hex.Append(Encoding.ASCII.GetString(data));
            hex.Append(" [");

            for (int i = 0; i < data.Length; i++)
            {
                hex.AppendFormat("{0:D2} ", data[i]);
            }

            hex.Append("]");

            return hex.ToString();
        }

        /// <summary>
        /// OK, or any code starting with CN or CC, is a success with no error. Otherwise ErrorCode
        /// is the full code and ErrorMessage joins the two texts from resultCodes; an unknown code
        /// such as ZZ gives "General error. Code: ZZ". A code shorter than two characters that is
        /// not OK makes Substring throw.
        /// </summary>
        public LockResponse OnityResult(string code)
        {
            var r = new LockResponse();
            r.Success = code == "OK";

            if (r.Success) { return r; }

            var operation = code.Substring(0, 2);
            r.Success = (operation == "CN" || operation == "CC");

            if (r.Success) { return r; }

            r.ErrorCode = code;
            if (!resultCodes.TryGetValue(code, out var ErrorResponse))
            {
                ErrorResponse = new[]
                {
                    "General error.",
                    "Code: " + code
                };
            }
            r.ErrorMessage = ErrorResponse[0] + " " + ErrorResponse[1];

            return r;
        }

        /// <summary>
        /// Set by the first Dispose; a second call throws ObjectDisposedException.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Closes the stream before the client and drops the log reference; the using block in
        /// OnityModule.ProcessRequest calls this once for each request.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                throw new System.ObjectDisposedException("Onity");

            _disposed = true;

            this.log = null;

            if (this.stream != null)
            {
                this.stream.Close();
                this.stream.Dispose();
                this.stream = null;
            }

            if (this.client != null)
            {
                this.client.Close();
                this.client = null;
            }
        }
    }
}
