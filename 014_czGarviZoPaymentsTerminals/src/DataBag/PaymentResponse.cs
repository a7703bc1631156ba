/*
 * Wraps a terminal's payment outcome and tags it with the terminal type it came from.
 */
namespace cz.GarviZo.Payments.Terminals.DataBag
{
  using cz.GarviZo.Payments.Terminals.Enums;

  public class PaymentResponse
  {
   /// <summary>
   /// True only when Success is non-null; the Error property plays no part in this check.
   /// </summary>
   public bool IsSuccess { get { return Success != null; } }

   public eCardTerminalType OriginTerminalType { get; set; }

   public IPaymentResponseSuccess Success { get; set; }
   public PaymentResponseError Error { get; set; }
  }
}
