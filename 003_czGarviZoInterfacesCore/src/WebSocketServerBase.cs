/*
 * Runs a WebSocket server that turns each text frame into a request of type TReq, passes it with
 * the client's endpoint to the derived class's ProcessRequest, and sends the JSON-serialized
 * answer back on the same connection. Start reads the derived Configuration once to build the
 * server, and Stop or Dispose tears it down. Every failure while starting, accepting a client or
 * handling a frame is passed to ProcessError.
 */
using System;
using System.Net;
using System.Threading;
using cz.ZentaVia.Web.WebSockets;
using cz.ZentaVia.Web.WebSockets.Enums;
using Newtonsoft.Json;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Module served over a WebSocket: each JSON text frame is read as a request and the answer goes
    /// back to the client as a JSON text frame.
    /// </summary>
    public abstract class WebSocketServerBase<TReq, TResp> : IDisposable
    {
        /// <summary>
        /// Address and port the server listens on; wssConfig is set for a secure server.
        /// </summary>
        public class ConfigurationBag
        {
            public IPAddress HttpIP { get; set; }

            public int HttpPort { get; set; }

            public WssConfig wssConfig { get; set; }
        }

        protected bool _running = false;
        private WebSocketServer _server;

        protected abstract LogBase AppLog { get; }

        protected abstract ConfigurationBag Configuration { get; }

        protected abstract LogBase NewLog();

        protected abstract void ProcessError(string message, Exception ex);

        protected abstract TResp ProcessRequest(TReq request, IPEndPoint client);

        /// <summary>
        /// Starts a new server, a stopped one can't be started again.
        /// </summary>
        public virtual bool Start()
        {
            // A second Start while running does nothing and returns false.
            if (_running) return false;

            try
            {
                ConfigurationBag config = Configuration;
                // A non-null wssConfig turns the server into a secure one, and the same object is
                // also set as its SslConfiguration.
                _server = new WebSocketServer(config.HttpIP, (ushort)config.HttpPort, config.wssConfig != null);
                _server.SslConfiguration = config.wssConfig;
                _server.DataReceived += ServerDataReceived;
                _server.RequestError += ServerRequestError;
                _server.Start();
                // Waits at most 5000 ms for the Started state before the server is marked as
                // running.
                SpinWait.SpinUntil(() => _server.State == eWebSocketServerState.Started, 5000);
                _running = true;
                AppLog?.Write(LogPriority.Info, "Server listening at {0}:{1}", config.HttpIP, config.HttpPort);
                return true;
            }
            catch (Exception ex)
            {
                // Dropping the half-built server lets a later Start try again from scratch.
                _server = null;
                ProcessError("Unable to start server", ex);
                return false;
            }
        }

        public virtual void Stop()
        {
            // The flag makes Stop, and so a repeated Dispose, return at once after the first call.
            if (!_running) return;

            _running = false;
            _server.Dispose();
            _server = null;
        }

        private void ServerDataReceived(object sender, ClientDataEventArgs e)
        {
            // Frames that carry no text get no answer.
            if (e.DataText == null) return;

            try
            {
                TReq request = JsonConvert.DeserializeObject<TReq>(e.DataText);
                TResp response = ProcessRequest(request, e.Client.RemoteEndpoint);
                e.Client.SendText(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                // When deserializing, processing or sending throws, the client gets no reply.
                ProcessError("Unable to process request", ex);
            }
        }

        private void ServerRequestError(object sender, RequestErrorArgs e)
        {
            ProcessError("Unable to accept client", e.Error);
        }

        public virtual void Dispose()
        {
            Stop();
        }
    }
}
