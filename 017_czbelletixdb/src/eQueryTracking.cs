/*
 * Tracking levels for queries: off, statistics only, or full, stored as a byte.
 */
namespace cz.belletix.db
{
    public enum eQueryTracking : byte
    {
        Off = 0,
        StatsOnly = 1,
        Full = 2,
    }
}
