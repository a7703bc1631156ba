using System;
using System.Linq;
using cz.ZentaVia.Core;

namespace Examples
{
    /// <summary>
    /// 011: time ranges of one day, given as HH:mm-HH:mm: which overlap, how many slots they need
    /// and how they pack into slots.
    /// Usage: Core &lt;from-to&gt;..., e.g. Core 08:00-10:00 09:00-11:00 10:00-12:00
    /// </summary>
    public static class Core
    {
        public static void Run(string[] args)
        {
            var ranges = args.Select(a => a.Split('-'))
                .Select(p => new TimeRange(DateTime.Today.Add(TimeSpan.Parse(p[0])), DateTime.Today.Add(TimeSpan.Parse(p[1]))))
                .ToArray();

            for (int i = 0; i < ranges.Length; i++)
                for (int j = i + 1; j < ranges.Length; j++)
                    if (ranges[i].Overlapping(ranges[j]))
                        Console.WriteLine("overlap: {0} and {1}", args[i], args[j]);

            Console.WriteLine("slots needed: {0}", TimeRangeCalculator.GetMaxRequiredSlots(ranges.Cast<ITimeRange>()));
            var slots = TimeRangeCalculator.AlignToSlots(ranges);
            for (int i = 0; slots != null && i < slots.Count; i++)
                Console.WriteLine("slot {0}: {1}", i + 1, string.Join(", ", slots[i].Select(r => r.From.ToString("HH:mm") + "-" + r.To.ToString("HH:mm"))));
        }
    }
}
