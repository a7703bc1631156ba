using cz.ZentaVia.Web.WebSockets.Enums;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace cz.ZentaVia.Web.WebSockets {
	/// <summary>
	/// Simple single-threaded WebSocket server.
	/// Using simple blocking socket methods,
	/// which are not scalable, but sufficient for basic web-based applications.
	/// For highly scalable solution, use asynchronous service or WCF
	/// http://msdn.microsoft.com/cs-cz/library/system.servicemodel.websockets(v=vs.110).aspx
	/// </summary>
	public class WebSocketServer: IDisposable {
		/// <summary>
		/// Volatile because the server thread writes the state while Start, Stop and Dispose read
		/// it from other threads.
		/// </summary>
		private volatile eWebSocketServerState _serverState = eWebSocketServerState.Stopped;
		private IPAddress _address = null;
		private UInt16 _port = 0;
		private Boolean _secure = false;

		public WssConfig SslConfiguration { get; set; }

		public eWebSocketServerState State {
			get {
				return _serverState;
			}
			private set {
				_serverState = value;
				OnStateChanged();
			}
		}

		#region Events
		private EventHandler<ServerStateArgs> _stateChanged = null;
		public event EventHandler<ServerStateArgs> StateChanged {
			add { _stateChanged += value; }
			remove { _stateChanged -= value; }
		}

		private EventHandler<ClientDataEventArgs> _dataReceived = null;
		public event EventHandler<ClientDataEventArgs> DataReceived {
			add { _dataReceived += value; }
			remove { _dataReceived -= value; }
		}

		/// <summary>
		/// Raised directly from IncommingRequest, which runs on a thread-pool callback, so handlers
		/// may run on any thread.
		/// </summary>
		public EventHandler<RequestErrorArgs> _requestError = null;
		public event EventHandler<RequestErrorArgs> RequestError {
			add { _requestError += value; }
			remove { _requestError -= value; }
		}

		private EventHandler<Guid> _clientDisconnect = null;
		public event EventHandler<Guid> ClientDisconnect {
			add { _clientDisconnect += value; }
			remove { _clientDisconnect -= value; }
		}
		#endregion Events

		object _syncRoot = new object();
		private ManualResetEvent _stopSignal = new ManualResetEvent(false);
		/// <summary>
		/// Set by the accept callback so the listening loop can post the next BeginAcceptTcpClient;
		/// without it the loop would wait only for the stop signal.
		/// </summary>
		private ManualResetEvent _clientAccepted = new ManualResetEvent(false);
		private TcpListener _listener = null;
		private Thread _serverThread = null;
		private WebSocketContextManager _cntxManager = null;

		/// <summary>
		/// Default server constructor
		/// </summary>
		private WebSocketServer() {
			_cntxManager = new WebSocketContextManager(this);
		}

		/// <summary>
		/// Create web socket server (use NON secure mode only for TEST purposes - recomended to user secure mode - e/WebSocketServer(address, port, false))
		/// </summary>
		/// <param name="ipAddress">Listening interface address</param>
		/// <param name="port">Server port (secure mode is used for port 443)</param>
		public WebSocketServer(String ipAddress, UInt16 port)
			: this(IPAddress.Parse(ipAddress), port, port == 443) {	}

		/// <summary>
		/// Create web socket
		/// </summary>
		/// <param name="ipAddress">Listening interface address</param>
		/// <param name="port"></param>
		/// <param name="secure">Using SSL/TSL or not</param>
		public WebSocketServer(String ipAddress, UInt16 port, Boolean secure)
			: this(IPAddress.Parse(ipAddress), port, secure) { }

		/// <summary>
		/// Create web socket
		/// </summary>
		/// <param name="address">Listening interface address</param>
		/// <param name="port"></param>
		/// <param name="secure">Using SSL/TSL or not</param>
		public WebSocketServer(IPAddress address, UInt16 port, Boolean secure)
			: this() {

			if (address == null) {
				throw new ArgumentNullException("address");
			}
			if (port == 0) {
				throw new ArgumentException("Invalid port");
			}

			_address = address;
			_port = port;
			_secure = secure;

			_listener = new TcpListener(address, port);
			// A Thread cannot be restarted, so Start creates a fresh one when this one has already
			// run.
			_serverThread = new Thread(ServerThread);
			_serverThread.IsBackground = true;
			_serverThread.Name = "Server thread";
		}

		/// <summary>
		/// Start the web-socket server
		/// </summary>
		public void Start() {
			// Dispose sets the thread to null, which is what marks the server as disposed here.
			if (_serverThread == null) {
				throw new ObjectDisposedException("WebSocketServer");
			}

			if (_serverState != eWebSocketServerState.Stopped) {
				throw new InvalidOperationException("Server is not in stopped state");
			}

			if (_secure && this.SslConfiguration == null) {
				throw new InvalidOperationException("Missing SSL certification configuration for secure mode");
			}

			// Bound here, so a busy port fails in the caller and not on the server thread.
			_listener.Start();
			if ((_serverThread.ThreadState & ThreadState.Unstarted) == 0) {
				_serverThread = new Thread(ServerThread);
				_serverThread.IsBackground = true;
				_serverThread.Name = "Server thread";
			}

			_serverThread.Start();
		}

		/// <summary>
		/// Stop the web-socket server
		/// </summary>
		public void Stop() {

			if (_serverThread == null) {
				throw new ObjectDisposedException("WebSocketServer");
			}

			if (_serverState != eWebSocketServerState.Started) {
				throw new InvalidOperationException("Server is not in running state");
			}

			// Stopping is set first so handlers see the transition before the listener is torn
			// down.
			State = eWebSocketServerState.Stopping;

			// Stopping the listener completes any pending accept with an exception, which
			// IncommingRequest swallows.
			_listener.Stop();
			_stopSignal.Set();		// signal to leave listening loop
			// Join must come before CloseAll so no new client can be added while existing ones are
			// closed.
			_serverThread.Join();
			_cntxManager.CloseAll(eWebSocketCloseReason.GoingAway);

			State = eWebSocketServerState.Stopped;
		}

		/// <summary>
		/// Main server processing function
		/// </summary>
		private void ServerThread() {

			// In this method, we will listen for incoming
			// requests indefinitely

			State = eWebSocketServerState.Starting;

			// Reset clears a stop signal left set by an earlier Stop.
			_stopSignal.Reset();

			// if we reached this place, server is probably in running state
			State = eWebSocketServerState.Started;

			while (true) {
				try {
					// create new event, which wil be released, when client connects
					// and call listener method to wait for a new client
					_clientAccepted.Reset();
					// The callback receives the listener as AsyncState and casts it back to
					// TcpListener.
					_listener.BeginAcceptTcpClient(IncommingRequest, _listener);

					// wait for new client or server shutdown..
					if (WaitHandle.WaitAny(new WaitHandle[] { _stopSignal, _clientAccepted }) == 0) {
						break;
					}
				}
				catch (ThreadAbortException) {
					break;
				}
				catch (System.Net.Sockets.SocketException) { }
				catch (ObjectDisposedException) {
					break;
				}
				catch {
					if (_stopSignal.WaitOne(0)) {
						break;
					}
				}

			} //while(true)
		}


		private void IncommingRequest(IAsyncResult result) {
			WebSocketContext context = null;

			try {
			// get the transport layer TcpClient
			TcpClient cli;
			try {
				cli = ((TcpListener)result.AsyncState).EndAcceptTcpClient(result);
			}
			finally {
				// Signalled right after the accept, even a failed one, and before the TLS and
				// handshake work, so slow clients do not block new connections.
				_clientAccepted.Set();
			}

			// get stream
			Stream stream = cli.GetStream();

			if (_secure) {

				SslStream sslStream = new SslStream(stream, false, SslConfiguration.CertificateValidation);
					// No client certificate is requested and revocation is not checked.
					sslStream.AuthenticateAsServer(SslConfiguration.Certificate, false, SslConfiguration.Protocols, false);

				// replace read/write stream with SSL stream
				stream = sslStream;
			}

			// get a new stream processor
			var processor = new HttpStreamProcessor(stream);
			// The handshake is read synchronously on the callback thread, so a silent client holds
			// that thread until the stream fails.
			HandshakeRequest handshake = HandshakeRequest.Parse(processor.ReadWebSocketsHandshakeRequestData());

			// check validity of handshake request

				if (!handshake.IsValid) {
					// The rejection response is sent before the stream is closed so the client
					// learns why.
					processor.SendWebSocketsResponse(new HandshakeInvalidResponse());
					stream.Dispose();
					cli.Close();
					return;
				}

			// send confirmation response
			processor.SendWebSocketsResponse(new HandshakeSuccessResponse(handshake));

			// and create new client connection...
			context = new WebSocketContext(this, cli, stream, handshake);
			// The context is registered before receiving starts so incoming data and disconnects
			// can find it in the manager.
			_cntxManager.Add(context);			// add client to the list
			context.BeginReceivingData();
			}
			catch (System.Net.Sockets.SocketException) {
				// Context is null when the failure happened before the handshake completed, so
				// there is nothing to remove.
				if(context != null){
					_cntxManager.Remove(context);
				}
			}
			catch (ObjectDisposedException) {
				if (context != null) {
					_cntxManager.Remove(context);
				}
				// indicator of closing active tcp client after ending reading data from data stream
				// we can ignore this exception
			}
			catch (ThreadAbortException) {
				// should get called only on process termination
				// we can ignore this exception
			}
			catch (Exception ex) {
				if (this._requestError != null) {
					this._requestError(this, new RequestErrorArgs() { Error = ex });
				}

			}
		}

		internal void ProcessClientData(WebSocketContext cntx, DataFrame frame) {
			OnDataReceived(cntx, frame);
		}

		/// <summary>
		/// The disconnect event is raised before removal so handlers can still look the client up.
		/// </summary>
		internal void RemoveClient(WebSocketContext cntx) {
			OnClientDisconnect(cntx);
			_cntxManager.Remove(cntx);
		}

		internal void CloseClient(WebSocketContext cntx, eWebSocketCloseReason reason) {
			OnClientDisconnect(cntx);
			_cntxManager.Close(cntx, reason);
		}

		#region Event triggering
		private void OnStateChanged() {
			if (_stateChanged == null) {
				return;
			}

			_stateChanged(this, new ServerStateArgs() { State = _serverState });
		}

		private void OnDataReceived(WebSocketContext cntx, DataFrame data) {
			if (_dataReceived == null) {
				return;
			}

			ClientDataEventArgs e = new ClientDataEventArgs() {
				Client = new WebSocketClientBag(cntx)
			};

			// Non-binary payloads are decoded as UTF-8 text.
			if (data.IsBinary) {
				e.DataBinary = data.Payload;
			}
			else {
				e.DataText = Encoding.UTF8.GetString(data.Payload);
			}
			_dataReceived(this, e);
		}


		private void OnClientDisconnect(WebSocketContext cntx) {
			if (_clientDisconnect != null) {
				_clientDisconnect(this, cntx.Identificator);
			}
		}
		#endregion Event triggering

		/// <summary>
		/// Handle closing server, release all resorces
		/// </summary>
		public void Dispose() {

			try {
				if (State == eWebSocketServerState.Started) {
					Stop();
				}
			}
			catch (Exception ex) {
				// The wrapped exception is assigned to a local only, so Dispose never throws.
				ex = new ApplicationException("Unable to dispose server", ex);
			}

			_serverThread = null;
		}
	}
}
