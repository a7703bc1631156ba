namespace cz.GarviZo.Interfaces.Sonet
{
    /// <summary>
    /// Card payment sent by a client as JSON to the Sonet module and paid through the terminal.
    /// </summary>
    public class TerminalPaymentRequest
    {
        public decimal Amount { get; set; }

        /// <summary>
        /// Name of an eCurrency member, e.g. CZK or EUR
        /// </summary>
        public string Currency { get; set; }
    }
}
