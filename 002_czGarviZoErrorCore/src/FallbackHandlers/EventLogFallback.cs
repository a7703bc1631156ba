/*
 * Fallback that writes an error report as one Windows event log entry. The entry holds the
 * exception text followed by the context fragments in text form.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using System.Diagnostics;
using System.Text;

namespace cz.GarviZo.Error.Core.FallbackHandlers {
    public class EventLogFallback : IFallbackHandler {
        public uint Priority { get; set; }
        public eSaveResponse ProcessingResponse { get; set; }

        public string EventLog { get; set; } = "Application";
        public string Source { get; set; } = "Application";
        public EventLogEntryType EntryType { get; set; } = EventLogEntryType.Error;

        public void ProcessError(ErrorBag errorBag) {
            var _message = new StringBuilder();
            // Writes nothing unless the bag, its Detail and its Context are all present.
            if (errorBag == null || errorBag.Detail == null || errorBag.Detail.Context == null) {
                return;
            }
            var _ctx = errorBag.Detail.Context;

            ExceptionFormatter.FormatExceptionText(_message, errorBag);
            ExceptionFormatter.FormatContext(_message, _ctx.GetDataContextUI(), ExceptionFormatter.FormatSectionText);

            // The log name, source and entry type default to "Application", "Application" and
            // Error, and can be changed through the properties.
            using (var _log = new EventLog(EventLog)) {
                _log.Source = Source;
                _log.WriteEntry(_message.ToString(), EntryType);
            }
        }
    }
}
