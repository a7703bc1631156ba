/*
 * Language choices numbered from one; Def, which is zero, is marked as meaning English.
 */
namespace cz.GarviZo.Payments.Terminals
{
  namespace Enums
  {
   public enum eLanguageCode
   {
    Def = 0, // == English

    Czech = 1,
    English = 2,
    German = 3,
    Slovak = 4,
    Spanish = 5,
    French = 6,
    Hungarian = 7,
    Italian = 8,
    Romanian = 9
   }
  }
}
