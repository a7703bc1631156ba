/*
 * Holds one accepted client connection and runs its receive loop. BeginReceivingData starts an
 * asynchronous read into a 1024-byte buffer, and DataRead appends the bytes to _buffer, pulls each
 * complete frame out through _frameReader, dispatches it, then starts the next read. Write
 * serializes outgoing frames under the SyncSend lock, so frames from different threads are not
 * interleaved on the stream. A stream failure closes the context and removes it from the server,
 * unless the server is stopping; protocol and other errors go through Server.CloseClient instead.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using cz.ZentaVia.Core;

namespace cz.ZentaVia.Web.WebSockets
{
    internal class WebSocketContext : IDisposable
    {
        private object _syncSend = new object();

        private ByteBuffer _buffer = new ByteBuffer(1024);
        private DataFrameReader _frameReader = new DataFrameReader();
        private byte[] _networkBuffer = new byte[1024];

        /// <summary>
        /// Set by SendCloseHandshake and by Close; once it is true, frames still being drained are
        /// ignored.
        /// </summary>
        private bool stopDataFrameProcessing;

        /// <summary>
        /// A new Guid for each context, exposed to users as
        /// WebSocketClientBag.contextIdentificator.
        /// </summary>
        public Guid Identificator;

        public object SyncSend { get { return _syncSend; } }
        public WebSocketServer Server { get; private set; }
        public TcpClient Client { get; private set; }
        public Stream Stream { get; private set; }
        public HandshakeRequest HandshakeData { get; private set; }
                
        public WebSocketContext(WebSocketServer server, TcpClient client, Stream stream, HandshakeRequest wsRequest)
        {            
            Server = server;
            Client = client;
            Stream = stream;
            HandshakeData = wsRequest;
            Identificator = Guid.NewGuid();
        }

        public void BeginReceivingData()
        {
            if (Stream == null) return;
            // Only one read is outstanding at a time, because DataRead starts the next read only
            // after the current data has been processed.
            Stream.BeginRead(_networkBuffer, 0, _networkBuffer.Length, DataRead, null);
        }


        private void DataRead(IAsyncResult ar)
        {
            try
            {
                int bytesReceived = Stream.EndRead(ar);
                // Zero bytes means the remote side closed the connection, so the context shuts
                // down without sending a close frame.
                if (bytesReceived <= 0)
                {
                    Close();
                    Server.RemoveClient(this);
                    return;
                }

                // Appending and parsing happen under the buffer's SyncRoot, so one thread at a
                // time changes the buffer and the reader state.
                lock (_buffer.SyncRoot)
                {
                    _buffer.Append(_networkBuffer, 0, bytesReceived);

                    DataFrame frame = null;
                    // The reader returns null when the buffered bytes hold no complete frame and
                    // keeps its partial state, so a frame split over several reads finishes on a
                    // later call. Several frames arriving in one read are all handled by this
                    // loop.
                    while ((frame = _frameReader.CheckBufferForDataFrame(_buffer)) != null)
                    {
                        ProcessDataFrame(frame);
                    }
                }

                BeginReceivingData();
            }
            catch (ThreadAbortException)
            {
            }
            catch (DataFrameInvalidException)
            {
                //Client sent invalid data
                Server.CloseClient(this, Enums.eWebSocketCloseReason.ProtocolError);
            }
            catch (ObjectDisposedException)
            {
                //socket was already closed or simillar
                //server is stopping, no special requests
                if (Server.State == Enums.eWebSocketServerState.Stopping) return;

                this.Close();
                Server.RemoveClient(this);
            }
            catch (IOException)
            {
                //socket was already closed or something else
                //server is stopping, no special requests
                if (Server.State == Enums.eWebSocketServerState.Stopping) return;

                this.Close();
                Server.RemoveClient(this);
            }
            catch (Exception)
            {
                Server.CloseClient(this, Enums.eWebSocketCloseReason.InternalServerError);
            }
        }

        private void ProcessDataFrame(DataFrame data)
        {
            if (stopDataFrameProcessing) return;
            switch (data.FrameType)
            {
                case Enums.eDataFrameType.Pong: PongReceived(); break;
                // A Ping is answered at once with a Pong through Write, under the same send lock
                // as user data.
                case Enums.eDataFrameType.Ping: this.Write(DataFrameBuilder.Pong()); break;
                // Continuation frames are dropped, so only frames whose own opcode is Text or
                // Binary reach Server.ProcessClientData.
                case Enums.eDataFrameType.Continuation: break;
                // A close frame from the client is answered through Server.CloseClient with
                // InternalClose.
                case Enums.eDataFrameType.ConnectionClose: Server.CloseClient(this, Enums.eWebSocketCloseReason.InternalClose); break;
                case Enums.eDataFrameType.Text:
                case Enums.eDataFrameType.Binary:
                    Server.ProcessClientData(this, data);
                    break;
                // Any other opcode throws here, and DataRead's general catch then closes the
                // client with InternalServerError.
                default: throw new NotImplementedException("Unknown DataFrame type: " + data.FrameType.ToString());
            }
        }

        private void PongReceived() { }

        internal bool Write(DataFrame frame)
        {
            // Serializing happens outside the lock, so the lock covers only the stream write.
            byte[] buffer = DataFrameSerializer.GetFrameBytes(frame);

            lock (this.SyncSend)
            {
                try
                {
                    // Once Close has nulled the stream, writes return false instead of throwing.
                    if (Stream == null) return false;
                    if (!Stream.CanWrite) return false;
                    Stream.Write(buffer, 0, buffer.Length);
                }
                catch (ThreadAbortException)
                {
                }
                catch (ObjectDisposedException)
                {
                    //socket was already closed or simillar
                    //server is stopping, no special requests
                    if (Server.State == Enums.eWebSocketServerState.Stopping) return false;

                    this.Close();
                    //and stop processing this client. No other operation will be done with him
                    Server.RemoveClient(this);
                    return false;
                }
                catch (IOException)
                {
                    //socket was already closed or something else
                    //server is stopping, no special requests
                    if (Server.State == Enums.eWebSocketServerState.Stopping) return false;

                    this.Close();
                    //and stop processing this client. No other operation will be done with him
                    Server.RemoveClient(this);
                    return false;
                }
                catch (Exception)
                {
                    Server.CloseClient(this, Enums.eWebSocketCloseReason.InternalServerError);
                    return false;
                }
            }
            return true;
        }

        public bool SendCloseHandshake(Enums.eWebSocketCloseReason reason)
        {
            // The flag is set before the close frame goes out, so frames the client sends
            // afterwards are no longer dispatched.
            stopDataFrameProcessing = true;
            return this.Write(DataFrameBuilder.Close(reason));
        }

        public void Close()
        {
            stopDataFrameProcessing = true;
            if (Stream != null)
            {
                try
                {
                    // Exceptions from Dispose and Close are swallowed, and each member is nulled
                    // afterwards, so a second Close skips resources that are already released.
                    Stream.Dispose();
                }
                catch { }
                Stream = null;
            }

            if (Client != null)
            {
                try
                {
                    Client.Close();
                }
                catch { }
                Client = null;
            }

            // Dropping the buffer and the reader discards any partly parsed frame.
            _buffer = null;
            _frameReader = null;
            HandshakeData = null;
        }

        public void Dispose()
        {
            this.Close();
        }
    }
}
