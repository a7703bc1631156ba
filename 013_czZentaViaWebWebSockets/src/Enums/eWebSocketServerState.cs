/*
 * Server lifecycle states, numbered from 0 in declaration order.
 */
namespace cz.ZentaVia.Web.WebSockets.Enums {
	public enum eWebSocketServerState : byte {
		Stopped = 0,
		Stopping,
		Starting,
		Started
	}
}
