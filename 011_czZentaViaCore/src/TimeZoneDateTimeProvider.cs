using System;

namespace cz.ZentaVia.Core
{
    /// <summary>
    /// Display time zone for TimeZoneDateTimeConverter: the shift is the zone's current UTC offset
    /// minus the server's local one.
    /// </summary>
    public class TimeZoneDateTimeProvider : ITimeZoneDateTimeProvider
    {
        private readonly TimeZoneInfo _timeZone;

        public TimeZoneDateTimeProvider(string timeZoneId)
        {
            _timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
        }

        public TimeSpan GetTimeShift
        {
            get
            {
                DateTime utcNow = DateTime.UtcNow;
                return _timeZone.GetUtcOffset(utcNow) - TimeZoneInfo.Local.GetUtcOffset(utcNow);
            }
        }
    }
}
