/*
 * Log sink of a module: prioritised entries, formatted entries and divider lines; disposing closes
 * it.
 */
using System;

namespace cz.GarviZo.Interfaces.Core
{
    public interface ILogger : IDisposable
    {
        void Write(LogPriority priority, string message);

        void Write(LogPriority priority, string format, params object[] args);

        void WriteDivider();
    }
}
