/*
 * Result of handling an HTTP exception: whether it was handled, whether the error is still sent,
 * and an optional redirect target.
 */
namespace cz.GarviZo.Error.Core.DataBags {
    public struct HttpExceptionHandlerResult {
        public bool IsHandled { get; set; }
        public bool SendError { get; set; }
        public string RedirectUrl { get; set; }

        public static HttpExceptionHandlerResult Success(string redirectUrl, bool sendError) {
            return new HttpExceptionHandlerResult() {
                IsHandled = true,
                SendError = sendError,
                RedirectUrl = redirectUrl,
            };
        }

        /// <summary>
        /// Unlike default(HttpExceptionHandlerResult), which leaves SendError false, Empty marks
        /// the error as unhandled but still to be sent.
        /// </summary>
        public static HttpExceptionHandlerResult Empty() {
            return new HttpExceptionHandlerResult() {
                IsHandled = false,
                SendError = true,
                RedirectUrl = null,
            };
        }
    }
}
