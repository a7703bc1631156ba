/*
 * States of a stored error, with 0 meaning undefined.
 */
namespace cz.GarviZo.Error.Core.Enums {
   public enum eErrorState : byte {
      Undefined = 0,
      WhiteListed = 1,
      TaskCreated = 2
   }
}
