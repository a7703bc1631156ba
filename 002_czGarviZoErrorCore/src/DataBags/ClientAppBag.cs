/*
 * Plain carrier for node, client app and time zone offset numbers.
 */
namespace cz.GarviZo.Error.Core.DataBags {
   public class ClientAppBag {
      public int IDNode { get; set; }
      public int IDClientApp { get; set; }
      public int TimeZoneOffset { get; set; }
   }
}
