/*
 * Carries a terminal's response fields as settable strings plus an IsManualOperation flag; unlike
 * GPESuccess and SonetSuccess, it does not implement IPaymentResponseSuccess and has no CardType.
 */
namespace cz.GarviZo.Payments.Terminals.DataBag
{
  /// <summary>
  /// CCT == PCI Datacall
  /// </summary>
  public class cctResponseV1
  {
   public bool IsManualOperation { get; set; }
   public string CardNumber4Digits { get; set; }
   public string Transaction { get; set; }
   public string RRN { get; set; }
   public string TerminalId { get; set; }
   public string AuthCode { get; set; }
   public string DisplayableVSColumn { get; set; }
  }
}
