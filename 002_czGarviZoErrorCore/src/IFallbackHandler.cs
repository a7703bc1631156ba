/*
 * Contract for a fallback target with a priority, a save response and error processing.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;

namespace cz.GarviZo.Error.Core {
    public interface IFallbackHandler {
       uint Priority {
          get; set;
       }

        eSaveResponse ProcessingResponse { get; set; }

        void ProcessError(ErrorBag errorBag);
    }
}
