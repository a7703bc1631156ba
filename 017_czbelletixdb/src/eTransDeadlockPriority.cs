/*
 * Deadlock priority levels: Normal is zero, with High and Low five above and below it.
 */
namespace cz.belletix.db
{
    public enum eTransDeadlockPriority
    {
        Normal = 0,
        High = 5,
        Low = -5,
    }
}
