/*
 * Checks the TimeRange overlap rules and three TimeRangeCalculator operations: peak capacity, the
 * most ranges running at once, and packing ranges into slots that do not overlap. Every time used
 * is an hour on one fixed day.
 */
using System;
using cz.ZentaVia.Core;
using Xunit;

namespace Backend.Tests.Core011
{
    public class TimeRangeTests
    {
        static DateTime At(int hour) { return new DateTime(2024, 5, 1, hour, 0, 0); }

        static TimeRangeCapacityBucket Booking(int from, int to, int capacity)
        {
            return new TimeRangeCapacityBucket { From = At(from), To = At(to), Capacity = capacity };
        }

        [Fact]
        public void OverlapPeakCapacityAndSlotPacking()
        {
            Assert.True(new TimeRange(At(8), At(10)).Overlapping(new TimeRange(At(9), At(12))));
            // 8–10 and 10–12 only touch at 10, which does not count as overlap.
            Assert.False(TimeRange.Overlapping(new TimeRange(At(8), At(10)), new TimeRange(At(10), At(12))));

            // The bookings overlap from 9 to 10, so the peak is 2 + 3 = 5 over that hour.
            var peak = TimeRangeCalculator.ComputeMaxCapacity(new[] { Booking(8, 10, 2), Booking(9, 12, 3) });
            Assert.Equal(5, peak.Capacity);
            Assert.Equal(At(9), peak.From);
            Assert.Equal(At(10), peak.To);

            var ranges = new ITimeRange[] { new TimeRange(At(10), At(12)), new TimeRange(At(8), At(10)), new TimeRange(At(9), At(11)) };
            // 9–11 overlaps each of the other two, but 8–10 and 10–12 do not overlap each other,
            // so at most 2 run at once.
            Assert.Equal(2, TimeRangeCalculator.GetMaxRequiredSlots(ranges));
            var slots = TimeRangeCalculator.AlignToSlots(ranges);
            Assert.Equal(2, slots.Count);
            // The first slot holds 8–10 and 10–12 ordered by start; 9–11 goes to the second slot.
            Assert.Equal(new[] { At(8), At(10) }, slots[0].ConvertAll(r => r.From));
        }

        [Fact]
        public void EmptyInputAndTiesFollowTheirRules()
        {
            // Empty input gives null, 0 and null rather than empty results.
            Assert.Null(TimeRangeCalculator.ComputeMaxCapacity(new TimeRangeCapacityBucket[0]));
            Assert.Equal(0, TimeRangeCalculator.GetMaxRequiredSlots(new ITimeRange[0]));
            Assert.Null(TimeRangeCalculator.AlignToSlots(new TimeRange[0]));

            // Equal peaks: the latest bucket wins.
            var peak = TimeRangeCalculator.ComputeMaxCapacity(new[] { Booking(8, 9, 4), Booking(10, 11, 4) });
            // Both buckets peak at 4, and the one starting at 10 is returned.
            Assert.Equal(At(10), peak.From);
        }
    }
}
