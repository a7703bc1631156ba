namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// State of a module. Lock servers and the Sonet module use their own names; names of one
    /// meaning share a value.
    /// </summary>
    public enum eModuleState
    {
        Created = 0,
        NotInicialized = 0,
        Initialized = 1,
        /// <summary>
        /// Server listens (lock server)
        /// </summary>
        Running = 2,
        /// <summary>
        /// Lock server processes a request; the Sonet module uses it for a listening server
        /// </summary>
        Working = 3,
        /// <summary>
        /// Sonet module processes a request
        /// </summary>
        Busy = 4,
        Stopping = 5,
        BeingStopped = 5,
        Stopped = 6,
        Error = 7,
        CriticalError = 7
    }
}
