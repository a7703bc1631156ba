/*
 * Pairs a fragment label with its key/value entries for display. Web fragments are numbered from
 * 1001 and the console fragment is 2001.
 */
using System;

namespace cz.GarviZo.Error.Core.DataBags {
   public enum eErrorContextFragment {
      Request = 1001,
      FormDataSystem = 1002,
      FormDataUser = 1003,
      CookiesRequest = 1004,
      CookiesResponse = 1005,
      SessionData = 1006,
      QueryString = 1007,

      WinConsole = 2001,
   }

   public class ErrorContextBagUI {
      public eErrorContextFragment FragmentType { get; private set; }
      public StringKeyValueBag[] Data { get; private set; }

      /// <summary>
      /// Rejects the enum's default value 0, which names no fragment. The data argument may be
      /// null.
      /// </summary>
      public ErrorContextBagUI(eErrorContextFragment fragmentType, StringKeyValueBag[] data) {
         if(fragmentType == default(eErrorContextFragment)) {
            throw new ArgumentException("Invalid fragmentType", nameof(fragmentType));
         }
         FragmentType = fragmentType;
         Data = data;
      }
   }
}
