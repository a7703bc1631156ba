/*
 * A terminal that needs no physical device and reports RRN support. Its Payment ignores the
 * request and always returns a ManualResponseRequired error, so the result's IsSuccess is false.
 */
using cz.GarviZo.Payments.Terminals.DataBag;
using cz.GarviZo.Payments.Terminals.Enums;

namespace cz.GarviZo.Payments
{
  public class VirtualRRNTerminal : cz.GarviZo.Payments.Terminals.ICardTerminal
  {
   public bool RequirePhysicalDevice
   {
    get { return false; }
   }
   public bool SupportsRRN
   {
    get { return true; }
   }
   public cz.GarviZo.Payments.Terminals.DataBag.PaymentResponse Payment(cz.GarviZo.Payments.Terminals.DataBag.PaymentRequest req)
   {
    return new cz.GarviZo.Payments.Terminals.DataBag.PaymentResponse
    {
     OriginTerminalType = eCardTerminalType.Virtual,
     Error = new PaymentResponseError
     {
      Error = cz.GarviZo.Payments.Terminals.Enums.eTerminalError.ManualResponseRequired
     }
    };
   }
  }
}
