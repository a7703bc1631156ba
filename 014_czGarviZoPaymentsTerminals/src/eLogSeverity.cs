/*
 * Severities that Logger writes by name, ordered from Debug 1 to Error 4.
 */
namespace cz.GarviZo.Payments.Terminals
{
  public enum eLogSeverity : byte
  {
   Debug = 1,
   Info = 2,
   Warning = 3,
   Error = 4
  }
}
