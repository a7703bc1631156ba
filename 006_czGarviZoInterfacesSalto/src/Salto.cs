/*
 * Builds request frames for a lock encoder, sends them over TCP and turns the reply into a
 * LockResponse. getRequestString produces a '|' separated body wrapped in STX/ETX. The public
 * getResponse opens one connection per request. Before sending, it swaps '|' for the SEPARATOR
 * byte, then hands the stream to the private getResponse. That method handles the ACK/NAK
 * handshake, swaps the bytes back and looks the reply code up in resultCodes. Every failure,
 * including thrown exceptions, ends up as a LockResponse rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using cz.GarviZo.Interfaces.Core;
using System.Net.Sockets;

namespace cz.GarviZo.Interfaces.Salto
{
    internal class Salto
    {         
		// The response is to be enclosed in control chars and lines are enclosed by carriage returns, aka EOLN.
		public const char STX = (char)0x02, ETX = (char)0x03, ENQ = (char)0x05, ACK = (char)0x06, NAK = (char)0x15, LRC_SKIP  = (char)0x0D, SEPARATOR = (char)0xB3;
		        
		/// <summary>
		/// Each code maps to a title and a detail; TryGetErrorMsg joins them as "title: detail".
		/// The "ER" detail is a format placeholder that getResponse fills from the reply. "IR",
		/// "EB" and "NE" are also produced locally when the reply is malformed, rejected or
		/// unknown, not only read from the reply.
		/// </summary>
		public static Dictionary<string, string[]> resultCodes =  new Dictionary<string, string[]>(18) 
		{
			// Once operation error	
			{ "ES", new string[]{ "Chyba příkazu", "Přijatá zpráva je chybná" } },
			{ "NC", new string[]{ "Žádná komunikace", "Kódovač neodpovídá, zkontrolujte, zda je připojen a zapnut" } },
			{ "NF", new string[]{ "Chyba softwaru zámkového systému", "Databázový soubor v softwaru zámkového systému je poškozen nebo neexistuje" } },
			{ "OV", new string[]{ "Kódovač je zaneprázdněn", "Kódovač stále zpracovává předchozí požadavek, vyčkejte a akci opakujte později" } },
			{ "EP", new string[]{ "Chyba karty", "Karta nebyla nalezena, zkontrolujte, zda je karta správně vložena a nepoškozená" } },
			{ "EF", new string[]{ "Chyba formátu karty", "Karta byla zakódována jiným systémem nebo může být poškozená"} },			
			{ "TD", new string[]{ "Neznámý pokoj", "Pokoj, který se snažíte nakódovat na kartu, neexistuje" } },
			{ "ED", new string[]{ "Operace byla zrušena", "Kódovač zrušil kódování, prosím, opakujte akci"} },
			{ "EA", new string[]{ "Chyba", "Nelze vytvořit kopii karty, protože pokoj je checkoutován"} },
			{ "OS", new string[]{ "Chyba", "Požadovaný pokoj není k dispozici"} },
			{ "EO", new string[]{ "Chyba", "Kódování stejné karty právě probíhá na jiném kódovači"} },
			{ "EV", new string[]{ "Chyba karty", "Tuto kartu nelze zakódovat jako kartu hosta"} },			
			{ "ER", new string[]{ "Chyba zamkového systému", "{0}" } },
			// Socket status
			{ "XX", new string[]{ "Nelze se připojit", "Nepodařilo se navázat spojení se serverem nebo server neodpověděl" } },
			// Try Again
			{ "EB", new string[]{ "Kódovač je zaneprázdněn", "Vyčkejte a opakujte akci" } },
			// Success
			{ "OK", new string[]{ "Karta nakódována", "Vyjměte kartu z kódovače" } },
			// Wrong response format
			{ "IR", new string[]{ "Neplatný formát odpovědi", "Odpověď od kódovače má neplatný formát" } },
			// Transaction was interupted
			{ "EX", new string[]{ "Kódovač zrušil operaci", "Operace byla ukončena kódovačem karty, toto může být způsobeno předčasným odebráním karty" } },
			// Unknown error
			{ "NE", new string[]{ "Neco se nepodařilo", "Zamkový sýstem vratil nečekanou odpoveď" } }
		};


        /// <summary>
        /// XORs every character together, e.g. "AB" gives 0x41 ^ 0x42 = 0x03; an empty string gives
        /// '\0'.
        /// </summary>
        private static char getLRC(string data)
        {
			char sum = '\0';
			
            for (int i = 0; i < data.Length; i++)
            {
				sum ^= data[i];
            }
            return sum;
        }


		/// <summary>
		/// Drops '|', SEPARATOR and control characters, so a value cannot start a new field or
		/// inject STX/ETX into the frame; "12|3" becomes "123". Null and empty input come back
		/// unchanged.
		/// </summary>
		private static string StripFieldDelimiters(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;

			var sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c != '|' && c != SEPARATOR && !char.IsControl(c))
					sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Swaps the two bytes in place, so one call serves both outgoing and incoming data. This
		/// is needed because Encoding.ASCII turns chars above 0x7F into '?'. SEPARATOR therefore
		/// cannot come out of GetBytes or survive GetString, so the code builds and parses with '|'
		/// and swaps at byte level.
		/// </summary>
		private static void ReplacePipes(byte[] raw)
		{
			for (int i = 0; i < raw.Length; i++)
			{
				if (raw[i] == (byte)'|')
					raw[i] =  (byte)SEPARATOR; // '³' - special char byte

				else if (raw[i] == (byte)SEPARATOR)
					raw[i] = (byte)'|';
			}
		}

        public static string getRequestString(LockRequest request, SaltoSettings settings)
		{
			string roomCode = request.RoomCode;
			
			// pro mobilni checkin se pouziva
			if(!string.IsNullOrEmpty(settings.RoomCodeDelimiter))
			{
				// Keeps only the text before the first delimiter, e.g. "101#x" with "#" gives
				// "101". If the delimiter is absent or at index 0, the whole code is kept.
				int index = request.RoomCode.IndexOf(settings.RoomCodeDelimiter);

				if(index > 0)
					roomCode = roomCode.Substring(0, index);
			}

			roomCode = StripFieldDelimiters(roomCode);
			string telephoneNumber = StripFieldDelimiters(request.TelephoneNumber);
			string customData = StripFieldDelimiters(request.CustomData);

			// A zero or negative zone count leaves the zones field empty.
			string zones = request.Zones > 0 ? request.Zones.ToString() : string.Empty;
			string requestString = string.Empty;

			// The mobile frame carries the phone number and room but no coder ID or count.
			if (request.Operation == "CNM" || request.Operation == "CCM")
			{
				// pro mobilni checkin
				requestString = string.Format("|{0}|{1}|{2}||||||{3}|{4}|", request.Operation,telephoneNumber,roomCode, request.From.ToString("HHmmddMMyy"), request.To.ToString("HHmmddMMyy"));
			}
			else
			{
				// The first field joins operation and count, so "CN" with count 1 gives "CN1";
				// ProcessRequest later uses that field as the command echoed back on success.
				// Dates use HHmmddMMyy: hour, minute, day, month, two-digit year. Custom data
				// fills two fields, and the last field carries the room code only when
				// WriteRoomCodeOnTrack3 is set.
				requestString = string.Format("|{0}{1}|{2}|E|{3}||||{4}||{5}|{6}||{7}|{7}|{8}|", 
					request.Operation, request.Count.ToString(),request.CoderID, roomCode, zones,
					request.From.ToString("HHmmddMMyy"), request.To.ToString("HHmmddMMyy"), customData,
					settings.WriteRoomCodeOnTrack3 ? roomCode : string.Empty);
			}  

			// No checksum from getLRC is added; the carriage return follows ETX directly.
			return STX + requestString + ETX + LRC_SKIP;
		}
		
	
		/// <summary>
		/// The buffer size comes from client.ReceiveBufferSize, which the public overload sets to
		/// 256 before calling. The ACK or NAK may arrive alone in the first read or in front of the
		/// reply.
		/// </summary>
		private static LockResponse getResponse(TcpClient client, NetworkStream stream, LogBase log, string command )
		{
			Byte[] buffer = new Byte[client.ReceiveBufferSize];           
            Int32 bytesRead;
            Boolean gotAck = false;

            log.Write(LogPriority.DEBUG, "Reading reply");
            bytesRead = stream.Read(buffer, 0, buffer.Length);
            // A lone NAK means the encoder refused the request, reported as "EB" (busy, retry). A
            // lone byte other than ACK or NAK is "IR".
            if (bytesRead == 1 && buffer[0] == NAK)
            {
                log.Write(LogPriority.DEBUG, "Dostali jsme jenom prvni byt: NAK");
                return new LockResponse(false, "EB", TryGetErrorMsg("EB"));
            }
            else if (bytesRead == 1 && buffer[0] == ACK)
            {
                gotAck = true;
                // After a lone ACK the reply is expected in the next read; gotAck then skips the
                // first-byte check below.
                bytesRead = stream.Read(buffer, 0, buffer.Length);
            }
            else if (bytesRead == 1 )
            {
                log.Write(LogPriority.DEBUG, "Dostali jsme jenom prvni byt. Neni ACK ani NAK");
                return new LockResponse(false, "IR", TryGetErrorMsg("IR"));
            }

            ReplacePipes(buffer);
			// Only the bytes actually read are decoded; the rest of the buffer is ignored.
			string message = System.Text.Encoding.ASCII.GetString(buffer, 0, bytesRead);
			
            log.Write(LogPriority.DEBUG, message);

            // Here ACK and reply came together, so message[0] should be ACK. An empty read leaves
            // message empty, and message[0] then throws, which the public overload's catch turns
            // into "XX".
            if (!gotAck)
            {
                if (message[0] == NAK)
                {
                    log.Write(LogPriority.DEBUG, "Message was rejected: NAK");
                    return new LockResponse(false, "EB", TryGetErrorMsg("EB"));
                }
                else if (message[0] != ACK)
                {
                    log.Write(LogPriority.DEBUG, "Chyba formatu, nedostali jsme ACK ani NAK");
                    return new LockResponse(false, "IR", TryGetErrorMsg("IR"));
                }
            }

			// For example, "\x06\x02|CN1|\x03\r" splits into ["\x06\x02", "CN1", "\x03\r"]: the
			// first part must end in STX and the last must start with ETX.
			string[] receivedData = message.Split(new[]{'|'});
			var len = receivedData.Length;
			// A minimal reply "STX|OK|ETX" splits into three parts: the STX prefix, the code and
			// the ETX tail, so fewer than three parts cannot carry a result code.
			if (len < 3) 
			{
				log.Write(LogPriority.DEBUG, string.Format("Chyba formatu: Ocekavame alespon 3 pole, mame {0}",len));
				return new LockResponse(false, "IR", TryGetErrorMsg("IR"));
			}
			if (receivedData[len-1][0] != ETX  || receivedData[0][receivedData[0].Length-1] != STX)
			{
				log.Write(LogPriority.DEBUG, string.Format("Chyba formatu: Nemame ETX na konci nebo STX na zacatku"));
				return new LockResponse(false, "IR", TryGetErrorMsg("IR"));
			}

			string resultCode = receivedData[1];
			if (resultCode == null)
				return new LockResponse(false, "IR", TryGetErrorMsg("IR"));

			// Success is the encoder echoing the command field, e.g. "CN1".
			if (resultCode == command)
				return new LockResponse(true, string.Empty, string.Empty, true);

			if (resultCodes.ContainsKey(resultCode))
			{
				var errorMsg = TryGetErrorMsg(resultCode);

				// For "\x02|ER|text|\x03", len is 4 and receivedData[2] is "text", which replaces
				// "{0}".
				if(resultCode == "ER")
					errorMsg = string.Format(errorMsg, receivedData[len-2]); // vloz info ze zaloguji do errorMsgu

				log.Write(LogPriority.DEBUG, errorMsg);
				return new LockResponse(false, resultCode, errorMsg);
			}

			// Err or other unknown reason, is not defined by protocol
			log.Write(LogPriority.DEBUG, "Neznamy error");
            return new LockResponse(false, "NE", TryGetErrorMsg("NE"));
        }



		/// <summary>
		/// Unknown codes yield an empty string rather than throwing.
		/// </summary>
		private static string TryGetErrorMsg(string code)
		{
			if (!resultCodes.ContainsKey(code))
				return string.Empty;
			
			return resultCodes[code][0]+": "+ resultCodes[code][1];		
		}
		

		// Only host address and tcp port
        public static LockResponse getResponse(string request, string command, string hostAddress, int port, LogBase log)
		{
			// Every exception, including a failed Connect, becomes an "XX" response; finally
			// closes the stream before the client.
			TcpClient client = null;
			NetworkStream stream = null;
			try
			{
				client = new TcpClient();
				client.Connect(hostAddress, port);
				if (!client.Connected)
				{
					log.Write(LogPriority.DEBUG, "Unable to connect to Salto server, client disconnected");
					return new LockResponse(false, "XX", "Unable to connect to Salto server, client disconnected", true);
				}
				stream = client.GetStream();
				if (!stream.CanRead || !stream.CanWrite)
				{
					log.Write(LogPriority.DEBUG, "Unable to read or write to created network stream");
					return new LockResponse(false, "XX", "Unable to read or write to created network stream", true);

				}
				
				// This must run before the private getResponse allocates its buffer from this
				// value.
				client.ReceiveBufferSize = 256;

				var raw = Encoding.ASCII.GetBytes(request);
				// The swap runs after encoding, because ASCII encoding would turn SEPARATOR into
				// '?'.
				ReplacePipes(raw);

				stream.Write(raw, 0, raw.Length);
				log.Write(LogPriority.VERBOSE, "Request: " + request);
				log.Write(LogPriority.VERBOSE, "Request sent, waiting for reply...");
				// command is passed on so the reply's result field can be compared with it.
				var response = getResponse(client, stream, log, command);
				log.Write(LogPriority.VERBOSE, "Response: " + response.ErrorCode);
				return response;
			}
			catch (Exception ex)
			{
				log.Write(LogPriority.DEBUG, "Unable to get response from Salto");
				log.Write(LogPriority.EXCEPTIONS, ex.Message);
				return new LockResponse(false, "XX", "Unable to get response from Salto", true);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
					stream.Dispose();
					stream = null;
				}
				if (client != null)
				{
					client.Close();
					client = null;
				}
			}
		}
    }
}
