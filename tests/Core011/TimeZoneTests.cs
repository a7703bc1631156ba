/*
 * Checks the conversion of server-local times into the display time zone set on
 * TimeZoneDateTimeConverter and back, plus age, Unix-time and same-weekday-last-year helpers.
 * TimeZoneProvider is static, so whatever it is set to here stays for later code in the process.
 */
using System;
using cz.ZentaVia.Core;
using cz.ZentaVia.Core.Extensions;
using Xunit;

namespace Backend.Tests.Core011
{
    public class TimeZoneTests
    {
        [Fact]
        public void ShiftsToDisplayZoneAndBack()
        {
            // With no provider set, converting throws InvalidOperationException.
            TimeZoneDateTimeConverter.TimeZoneProvider = null;
            Assert.Throws<InvalidOperationException>(() => new DateTime(2024, 5, 1).ToUITimeZone());

            TimeZoneDateTimeConverter.TimeZoneProvider = new TimeZoneDateTimeProvider("Asia/Tokyo");
            // Expected shift is Tokyo's +9 hours minus the local machine's current UTC offset.
            var shift = TimeSpan.FromHours(9) - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            var serverTime = new DateTime(2024, 5, 1, 10, 0, 0);

            Assert.Equal(serverTime + shift, serverTime.ToUITimeZone());
            Assert.Equal(serverTime, serverTime.ToUITimeZone().FromUITimeZone());
            Assert.Equal((serverTime + shift).ToString("HH:mm"), serverTime.ToUITimeZoneString("HH:mm"));
            Assert.Equal(new TimeRange(serverTime + shift, serverTime.AddHours(1) + shift), new TimeRange(serverTime, serverTime.AddHours(1)).ToUITimeZone());
            // DateTime.MinValue is returned unshifted.
            Assert.Equal(DateTime.MinValue, DateTime.MinValue.ToUITimeZone());
            // A TimeSpan is shifted by the same amount as a time of day.
            Assert.Equal(TimeSpan.FromHours(8) + shift, TimeSpan.FromHours(8).ToUITimeZone());
        }

        [Fact]
        public void AgeUnixTimeAndLastYearWeekday()
        {
            // Born in a leap year after February: the birthday itself counts.
            Assert.Equal(23, new DateTime(2000, 3, 1).ComputeAge(new DateTime(2023, 3, 1)));
            // One day before the 23rd birthday the age is still 22.
            Assert.Equal(22, new DateTime(2000, 3, 2).ComputeAge(new DateTime(2023, 3, 1)));
            // One day after the Unix epoch in UTC is 86400 seconds.
            Assert.Equal(86400, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToUnixTimestamp());
            var monday = new DateTime(2024, 5, 6);
            // 2024-05-06 is a Monday; 2023-05-06 was a Saturday, and the expected result is the
            // Monday two days later.
            Assert.Equal(new DateTime(2023, 5, 8), monday.LastYearSameDOW());
        }
    }
}
