namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Result of a card request, sent back to the client as JSON.
    /// </summary>
    public class LockResponse
    {
        public bool Success { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// The request reached its end: the card was coded or the encoder could not be reached at all
        /// </summary>
        public bool Finished { get; set; }

        public LockResponse()
        {
        }

        public LockResponse(bool success, string errorCode, string errorMessage)
            : this(success, errorCode, errorMessage, false)
        {
        }

        public LockResponse(bool success, string errorCode, string errorMessage, bool finished)
        {
            Success = success;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            Finished = finished;
        }

        public void ResultSuccess()
        {
            Success = true;
            ErrorCode = string.Empty;
            ErrorMessage = string.Empty;
        }
    }
}
