/*
 * Identifies which kind of terminal produced a PaymentResponse; the values start at one.
 */
namespace cz.GarviZo.Payments.Terminals
{
  namespace Enums
  {
   public enum eCardTerminalType
   {
    Sonet = 1,
    Virtual = 2,
    CeskaSporitelna = 3
   }
  }
}
