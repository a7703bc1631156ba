/*
 * Contract for saving an error bag and reporting resend support.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;

namespace cz.GarviZo.Error.Core.Interfaces {
   public interface IConnector {
      bool SupportResend { get; }

      eSaveResponse Save(ErrorBag error);
   }
}
