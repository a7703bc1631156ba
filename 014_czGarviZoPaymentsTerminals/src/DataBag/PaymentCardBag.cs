namespace cz.GarviZo.Payments.Terminals.DataBag
{
  /// <summary>
  /// Card details for requests that carry a card; expiry uses two-digit years.
  /// </summary>
  public class PaymentCardBag
  {
   public string CardNumber { get; set; }
   /// <summary>month e.g. 5 is May</summary>
   public int ExpireMonth { get; set; }
   /// <summary>year e.g. 23 is 2023, 16 is 2016</summary>
   public int ExpireYear { get; set; }
   public string CardHolderName { get; set; }
  }
}
