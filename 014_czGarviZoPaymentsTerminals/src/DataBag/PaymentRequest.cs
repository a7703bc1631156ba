namespace cz.GarviZo.Payments.Terminals.DataBag
{
  using cz.GarviZo.Payments.Terminals.Enums;

  public class PaymentRequest
  {
   /// <summary>
   /// Amount is in the units of Currency, with no rounding or range check here.
   /// </summary>
   public decimal Amount { get; set; }
   /// <summary>no spaces, up to 40 chars, most likely: numeric only.</summary>
   public string VS { get; set; }
   /// <summary>default - CZK</summary>
   public eCurrency Currency { get; set; }

   /// <summary>mandatory for EFG, optional for CSOB</summary>
   public PaymentCardBag PaymentCard { get; set; }

   public TransactionID RequestUID { get; set; }
  }
}
