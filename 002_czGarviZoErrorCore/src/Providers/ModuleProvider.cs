/*
 * Chooses a module name for an error. It prefers the MVC controller, then the app-relative path,
 * then the exception source, and finally the text "No module information".
 */
using System;
using System.Web;

namespace cz.GarviZo.Error.Core.Providers {
   internal static class ModuleProvider {
      internal static string getModule(Exception ex, HttpContext ctx) {
         if(ctx != null) {
            var _handler = getHandler(ctx);
            if(!string.IsNullOrEmpty(_handler)) {
               return _handler;
            }
         }

         if (string.IsNullOrEmpty(ex.Source)) {
             return "No module information";
         }

         return ex.Source;
      }


      private static string getHandler(HttpContext context) {
         var _mvc = getMVCController(context);
         if(_mvc != null) {
            return _mvc;
         }

         // Drops the first two characters; for example, "~/orders/list.aspx" becomes
         // "orders/list.aspx".
         return context.Request.AppRelativeCurrentExecutionFilePath.Remove(0, 2);
      }

      private static string getMVCController(HttpContext context) {
          if (context.Request.RequestContext?.RouteData?.Values == null) {
              return null;
          }

          var _controller = context.Request.RequestContext.RouteData.Values["controller"]?.ToString();
          if (string.IsNullOrEmpty(_controller)) {
              return null;
          }

          // Appends "Controller"; for example, the route value "Home" gives "HomeController".
          return _controller + "Controller";
      }
   }
}
