namespace cz.GarviZo.Interfaces.Sonet
{
    /// <summary>
    /// Answer of the Sonet module to a TerminalPaymentRequest, sent back to the client as JSON.
    /// </summary>
    public class TerminalPaymentResponse
    {
        public bool Success { get; set; }

        /// <summary>
        /// Variable symbol of a paid request, taken from the terminal's answer
        /// </summary>
        public string VS { get; set; }

        /// <summary>
        /// Localized error text of a failed payment
        /// </summary>
        public string ErrorType { get; set; }
    }
}
