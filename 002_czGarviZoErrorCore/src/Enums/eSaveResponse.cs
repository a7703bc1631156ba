/*
 * Save results as bit flags, so several can combine in one value.
 */
using System;

namespace cz.GarviZo.Error.Core.Enums {
   [Flags]
   public enum eSaveResponse : uint {
      Success = 1,
      SoftError = 2,
      HardError = 4,
      InternalError = 8
   }
}
