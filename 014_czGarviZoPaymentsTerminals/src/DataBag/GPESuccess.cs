/*
 * Holds the details of a successful payment as plain settable strings, and implements
 * IPaymentResponseSuccess so PaymentResponse.Success can hold it.
 */
namespace cz.GarviZo.Payments.Terminals.DataBag
{
  public class GPESuccess : IPaymentResponseSuccess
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
