using System;

namespace cz.ZentaVia.Core
{
    public interface ITimeZoneDateTimeProvider
    {
        /// <summary>
        /// Shift added to server time to get the display (UI) time zone.
        /// </summary>
        TimeSpan GetTimeShift { get; }
    }
}
