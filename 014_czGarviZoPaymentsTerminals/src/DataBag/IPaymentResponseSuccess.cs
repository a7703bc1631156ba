/*
 * The common shape of success payloads that PaymentResponse.Success can hold.
 */
namespace cz.GarviZo.Payments.Terminals.DataBag
{
  public interface IPaymentResponseSuccess
  {
   string DisplayableVSColumn { get; set; }
   string CardType { get; set; }
  }
}
