/*
 * Frame kinds, each valued as its WebSocket opcode.
 */
namespace cz.ZentaVia.Web.WebSockets.Enums {
	public enum eDataFrameType : byte {
		Continuation  = 0x0,
		Text		  = 0x1,
		Binary		  = 0x2,
		ConnectionClose = 0x8,
		Ping			= 0x9,
		Pong			= 0xA
	}
}
