/*
 * Close reasons: values from 1000 up are WebSocket close status codes, and InternalClose (0) makes
 * Close send an empty payload.
 */
namespace cz.ZentaVia.Web.WebSockets.Enums {
	public enum eWebSocketCloseReason: int {
		InternalClose			= 0,
		NormalClose				= 1000,
		GoingAway				= 1001,
		ProtocolError			= 1002,
		UnsupportedData			= 1003,
		InvalidFramePayloadData	= 1007,
		PolicyViolation			= 1008,
		MessageTooBig			= 1009,
		MandatoryExt			= 1010,
		InternalServerError		= 1011
	}
}
