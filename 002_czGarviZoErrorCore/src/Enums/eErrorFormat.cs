/*
 * Output formats for error reports, set through FileSystemFallback's PrintFormat.
 */
namespace cz.GarviZo.Error.Core.Enums {
    public enum eErrorFormat : byte {
        Binary = 0,
        PlainText = 1,
        Html = 2
    }
}
