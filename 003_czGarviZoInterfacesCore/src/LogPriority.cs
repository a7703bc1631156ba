namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Priority of a log entry. An entry is written when its value is not greater than the log's
    /// logging level, so level 0 writes nothing and level 5 writes everything.
    /// The modules use their own sets of names; names of one meaning share a value.
    /// </summary>
    public enum LogPriority : int
    {
        // application
        Critical = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Debug = 5,

        // Onity
        ERROR = 2,
        ERROR_DETAILS = 2,
        WARNING = 3,
        INFO = 4,
        MESSAGE = 5,

        // Salto
        BASE = 1,
        EXCEPTIONS = 2,
        DEBUG = 4,
        VERBOSE = 5,

        // Sonet
        STACKTRACE = 2,
        INFORMATION = 4
    }
}
