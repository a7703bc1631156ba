namespace cz.GarviZo.Payments.Terminals.DataBag
{
  using cz.GarviZo.Payments.Terminals.Enums;

  /// <summary>
  /// Error code plus optional free-text detail about the failure.
  /// </summary>
  public class PaymentResponseError
  {
   public eTerminalError Error { get; set; }
   public string MetaData { get; set; }
   // in case of list error like IncompatibleVersion
  }
}
