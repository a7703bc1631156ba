/*
 * Kinds of fallback target: email, file system or event log.
 */
namespace cz.GarviZo.Error.Core.Enums {
    public enum eFallbackType : byte {
        Email = 0,
        FileSystem = 1,
        EventLog = 2,
    }
}
