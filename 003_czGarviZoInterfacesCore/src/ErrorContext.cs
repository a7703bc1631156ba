using System;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Error of a module, shown by the host in the Error window.
    /// </summary>
    public class ErrorContext
    {
        public IModule Module { get; private set; }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }

        public DateTime Time { get; private set; }

        public ErrorContext(IModule module, string message, Exception exception)
        {
            Module = module;
            Message = message;
            Exception = exception;
            Time = DateTime.Now;
        }
    }
}
