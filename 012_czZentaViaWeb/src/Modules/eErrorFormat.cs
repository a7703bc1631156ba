/*
 * Byte-sized output format: PlainText is 0, Html is 1 and Json is 2.
 */
namespace cz.ZentaVia.Web.Modules
{
  public enum eErrorFormat : byte
  {
    PlainText = 0,
    Html,
    Json,
  }
}
