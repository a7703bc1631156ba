namespace cz.GarviZo.Payments.Terminals
{
  namespace Enums
  {
   public enum eTerminalError
   {
    /// <summary>
    /// Zero is also the default, so an unset Error reads as ConnectionTimeout.
    /// </summary>
    ConnectionTimeout = 0, // mainly for EFG (e-commerce gateway)

    ConnectionError = 1,
    InvalidCard = 2,
    RequestRefused = 3,
    CommunicationError = 4, // mainly for CCT (PCI Datacall)
    UnknownError = 5,
    ConfigurationFileError = 6,
    IncompatibleVersion = 7,
    /// <summary>Not actually an error, but a request from the terminal to process the transaction manually</summary>
    ManualResponseRequired = 8,
    TransactionError = 9,
    TransactionFailed = 10,
    GenericFailure = 11,
    TCP_Error = 12,
    TransactionProcessingError = 13
   }
  }
}
