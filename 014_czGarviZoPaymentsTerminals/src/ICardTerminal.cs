namespace cz.GarviZo.Payments.Terminals
{
  using cz.GarviZo.Payments.Terminals.DataBag;

  /// <summary>
  /// Defines interface that can be used to implement payment terminal connectors.
  /// </summary>
  public interface ICardTerminal
  {
   /// <summary>
   /// False means the connector can run without hardware attached, as the virtual terminal does.
   /// </summary>
   bool RequirePhysicalDevice { get; }
   bool SupportsRRN { get; }

   /// <summary>
   /// Process payment request with this terminal
   /// </summary>
   /// <param name="req"></param>
   /// <returns></returns>
   PaymentResponse Payment(PaymentRequest req);
  }
}
