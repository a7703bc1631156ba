/*
 * Handles the plain HTTP part of a connection on its stream. ReadWebSocketsHandshakeRequestData
 * reads raw bytes until the blank line that ends the headers and splits them into trimmed lines,
 * and SendWebSocketsResponse writes an IHttpResponseData reply as CRLF-separated ASCII. Reading is
 * bounded in size by a 9216-byte buffer, and in time by a read timeout plus a timer that closes
 * the stream. A null result means no usable request arrived.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

namespace cz.ZentaVia.Web.WebSockets
{
    internal class HttpStreamProcessor
    {
        private Stream _stream;

        //maximum length of all request headers
        private int _httpHeadersMaxSize = 9216;

        public HttpStreamProcessor(Stream tcpStream)
        {
            if (tcpStream == null) throw new ArgumentNullException("tcpStream");
            _stream = tcpStream;
        }

        public string[] ReadWebSocketsHandshakeRequestData()
        {
            // 90 seconds, given in milliseconds because both ReadTimeout and the Timer take
            // milliseconds.
            byte[] reqData = ReadHttpRequestHeaderBytes(90 /*seconds*/ * 1000);
            if (reqData == null || reqData.Length == 0) return null;

            //convert data to string array
            string[] reqLines = Encoding.ASCII.GetString(reqData).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // Splitting on CR and LF separately and removing empty entries drops the blank line
            // that ends the headers, so only the request line and the header lines remain.
            for (int i = 0; i < reqLines.Length; ++i)
            {
                if (string.IsNullOrEmpty(reqLines[i])) continue;
                reqLines[i] = reqLines[i].Trim(' ', '\t');
            }

            return reqLines;
        }

        public void SendWebSocketsResponse(IHttpResponseData response)
        {
            string[] responseLines = response.GetHttpResponseData();

            if (responseLines == null || responseLines.Length == 0) return;

            // The lines are joined with CRLF and the block ends with a blank line. For the 400
            // reply, the body line gets this same terminator.
            byte[] respData = Encoding.ASCII.GetBytes(string.Join("\r\n", responseLines) + "\r\n\r\n");
            _stream.Write(respData, 0, respData.Length);
        }

        private byte[] ReadHttpRequestHeaderBytes(int timeout)
        {
            if (!_stream.CanRead) return null;

            // The whole header block must fit here; if the buffer fills without a terminator, the
            // request is rejected with null.
            byte[] requestBytes = new Byte[_httpHeadersMaxSize];
            int bytesRead = 0;

            //If receiver is not ready in specified time, stop.
            _stream.ReadTimeout = timeout;
            // Backstop for the read timeout: when the timer fires it closes the stream, so a
            // blocked Read ends with ObjectDisposedException or IOException, and the catches turn
            // that into null.
            Timer stoppingTimer = new Timer(state =>
                {
                    if (_stream != null) _stream.Close();
                }, null, timeout, -1);

            try
            {
                int chunkSize = 0;
                do
                {
                    chunkSize = _stream.Read(requestBytes, bytesRead, (requestBytes.Length - bytesRead));
                    if (chunkSize > 0)
                    {
                        bytesRead += chunkSize;
                        // Only the last four bytes read so far are compared, so the loop stops as
                        // soon as a chunk ends in CRLF CRLF.
                        if (CheckForTerminationSequence(requestBytes, bytesRead, _terminatingSequence))
                        {
                            break;
                        }
                        if (bytesRead >= requestBytes.Length) return null;//buffer overrun
                    }
                } while (chunkSize != 0);

                //finish
                Array.Resize<byte>(ref requestBytes, bytesRead);
                // If the stream ends (Read returns 0) before a terminator is seen, the bytes read
                // so far are still returned.
                return requestBytes;
            }
            catch (ObjectDisposedException) { return null; }
            catch (IOException) { return null; }
            finally
            {
                // The timer is stopped first so it cannot close the stream after a successful
                // read. The timeout is reset so later frame reads on the same stream do not
                // inherit it.
                stoppingTimer.Change(Timeout.Infinite, Timeout.Infinite);
                stoppingTimer.Dispose();
                stoppingTimer = null;

                _stream.ReadTimeout = Timeout.Infinite;
            }
        }

        private static byte[] _terminatingSequence = Encoding.ASCII.GetBytes("\r\n\r\n");
        private bool CheckForTerminationSequence(byte[] buffer, int bufferPosition, byte[] sequence)
        {
            //buffer is empty or incomed data is shorter than expected sequence
            if (bufferPosition <= 0) return false;
            if (bufferPosition < sequence.Length) return false;
            //no data was received
            if (buffer == null || buffer.Length == 0) return false;

            //expect at least  requestBytes.Length bytes so minor check is done
            int seqIndex = sequence.Length - 1;
            int bufIndex = bufferPosition - 1;

            // Compares backward from the last byte read: for data ending in 13,10,13,10, four
            // matches push seqIndex below zero and return true. The earlier check that
            // bufferPosition is at least the sequence length keeps bufIndex in range.
            while (buffer[bufIndex--] == sequence[seqIndex--])
            {
                if (seqIndex < 0) return true;
            }

            return false;
        }
    }
}
