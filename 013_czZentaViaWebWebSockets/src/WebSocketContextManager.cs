/*
 * Keeps the server's list of live contexts and guards additions and removals with a lock on the
 * list. Close sends the close frame, disposes the context, then removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cz.ZentaVia.Web.WebSockets
{
    internal class WebSocketContextManager
    {
        private WebSocketServer _server;
        private List<WebSocketContext> _sessions = new List<WebSocketContext>();

        public WebSocketContextManager(WebSocketServer server)
        {
            if (server == null) throw new ArgumentNullException("server");
            _server = server;
        }

        public void Add(WebSocketContext cntx)
        {
            lock (_sessions)
            {
                // Adding the same context twice leaves a single entry.
                if (_sessions.Contains(cntx)) return;
                _sessions.Add(cntx);
            }
        }

        public void Remove(WebSocketContext cntx)
        {
            lock (_sessions)
            {
                _sessions.Remove(cntx);
            }
        }

        public void Close(WebSocketContext cntx, Enums.eWebSocketCloseReason reason)
        {
            cntx.SendCloseHandshake(reason);
            cntx.Dispose();
            this.Remove(cntx);
        }

        public void CloseAll(Enums.eWebSocketCloseReason reason)
        {
            int i = 0;
            // i stays 0: each Close removes the first context from _sessions, so the list shrinks
            // until it is empty.
            while (i < _sessions.Count)
            {
                this.Close(_sessions[i], reason);
            }
        }
    }
}
