/*
 * Each tooltip position is a distinct single bit in a byte.
 */
namespace cz.ZentaVia.Web.Controls
{
  public enum eToolTipPosition : byte
  {
    Top = 1,
    Bottom = 2,
    Left = 4,
    Right = 8,
  }
}
