/*
 * Holds a successful payment's details as settable strings, with the same fields as GPESuccess,
 * and fits PaymentResponse.Success through IPaymentResponseSuccess.
 */
namespace cz.GarviZo.Payments.Terminals.DataBag
{
  public class SonetSuccess : IPaymentResponseSuccess
  {
   public string CardNumber4Digits { get; set; }
   public string Transaction { get; set; }
   public string RRN { get; set; }
   public string TerminalId { get; set; }
   public string AuthCode { get; set; }
   public string DisplayableVSColumn { get; set; }
   public string CardType { get; set; }
  }
}
