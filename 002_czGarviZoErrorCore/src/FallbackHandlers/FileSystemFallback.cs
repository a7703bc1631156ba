/*
 * Fallback that passes the error to ErrorFileSaver with the configured output format, root folder
 * and path format. It adds no logic of its own.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.Tools;

namespace cz.GarviZo.Error.Core.FallbackHandlers {
    public class FileSystemFallback : IFallbackHandler {
        public uint Priority { get; set; }
        public eSaveResponse ProcessingResponse { get; set; }

        public eErrorFormat PrintFormat { get; set; }
        public string PathFormat { get; set; }
        public string PathRoot { get; set; }

        public void ProcessError(ErrorBag errorBag) {
            ErrorFileSaver.SaveError(errorBag, PrintFormat, PathRoot, PathFormat);
        }
    }
}
