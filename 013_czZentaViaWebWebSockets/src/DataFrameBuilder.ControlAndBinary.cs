/*
 * Builds outgoing frames that are marked complete and unmasked: a close frame, an empty ping or
 * pong, and a binary frame that carries the caller's bytes.
 */
using System;
using System.Text;
using cz.ZentaVia.Core;
using cz.ZentaVia.Web.WebSockets.Enums;

namespace cz.ZentaVia.Web.WebSockets {
	internal static partial class DataFrameBuilder {
		public static DataFrame Close(eWebSocketCloseReason reason) {
			DataFrame frame = new DataFrame() {
				FrameType = eDataFrameType.ConnectionClose,
				IsComplete = true,
				IsMasked = false
			};
			// Only reasons above InternalClose get a two-byte payload, with the code written at
			// offset 0 through BitConverterBigEndian; InternalClose (0) gives a close frame with
			// no payload.
			if (reason > eWebSocketCloseReason.InternalClose) {
				frame._payload = new byte[2];
				BitConverterBigEndian.Int16ToByte((ushort)reason, frame.Payload, 0);
			}

			return frame;
		}

		public static DataFrame Ping() {
			DataFrame frame = new DataFrame() {
				FrameType = eDataFrameType.Ping,
				IsComplete = true,
				IsMasked = false
			};
			return frame;
		}

		public static DataFrame Pong() {
			DataFrame frame = new DataFrame() {
				FrameType = eDataFrameType.Pong,
				IsComplete = true,
				IsMasked = false
			};
			return frame;
		}


		/// <summary>
		/// The caller's array is set as the payload directly, without a copy.
		/// </summary>
		public static DataFrame BinaryData(Byte[] data) {
			DataFrame frame = new DataFrame() {
				FrameType = eDataFrameType.Binary,
				IsComplete = true,
				IsMasked = false,
				_payload = data
			};
			return frame;
		}
	}
}
