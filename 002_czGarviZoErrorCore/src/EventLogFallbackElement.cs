/*
 * Configuration element for an event log fallback handler. It adds an optional log name, source
 * and entry type to the shared settings, each read straight from its attribute.
 */
using cz.GarviZo.Error.Core.Enums;
using System.Configuration;
using System.Diagnostics;

namespace cz.GarviZo.Error.Core
{
    class EventLogFallbackElement : FallbackHandlerElement 
    {
        [ConfigurationProperty("eventLog", IsRequired = false)]
        public string EventLog
        {
            get { return (string)base["eventLog"]; }
        }

        [ConfigurationProperty("source", IsRequired = false)]
        public string Source
        {
            get { return (string)base["source"]; }
        }

        [ConfigurationProperty("entryType", IsRequired = false)]
        public EventLogEntryType EntryType
        {
            get { return (EventLogEntryType)base["entryType"]; }
        }
    }
}
