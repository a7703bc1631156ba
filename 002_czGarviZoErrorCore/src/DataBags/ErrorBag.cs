/*
 * Holds one reported error: when and where it happened, the product and module it belongs to, its
 * request detail and the exception chain. FromExceptionDataBag fills the detail, timestamp,
 * function and exception data. The remaining descriptive fields are assigned separately by
 * callers.
 */
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace cz.GarviZo.Error.Core.DataBags {
   [Serializable]
   [DataContract]
   public class ErrorBag {
      [DataMember]
      public byte[] ErrorHash { get; set; }
      [DataMember]
      public DateTimeOffset Created { get; set; }
      [DataMember]
      public int IDClusterNode { get; set; }
      [DataMember]
      public short AppType { get; set; }
      [DataMember]
      public eProductType ProductType { get; set; }
      [DataMember]
      public string Module { get; set; }
      [DataMember]
      public string Function { get; set; }
      [DataMember]
      public bool LaterSent { get; set; }
      [DataMember]
      public string AppName { get; set; }
      /// <summary>
      /// Ordered from the outermost exception at index 0 to the innermost at the end. HashProvider
      /// treats the last entry as the raised exception.
      /// </summary>
      [DataMember]
      public ExceptionDataBag[] ErrorData { get; private set; }
      [DataMember]
      public Detail Detail { get; set; }

      /// <summary>
      /// A null exception throws ArgumentNullException. A null detail is accepted and stored as
      /// given.
      /// </summary>
      internal static ErrorBag FromExceptionDataBag(Detail detail, Exception ex, int offset, string callerMemberName) {
         if(ex == null) {
            throw new ArgumentNullException("Cannot create ErrorBag from null exception");
         }

         var _error = new ErrorBag();
         _error.BuildCompleteError(detail, ex, offset, callerMemberName);

         return _error;
      }

      private void ProcessInnerExceptions(Exception ex) {
         var _errorData = new List<ExceptionDataBag>();

         _errorData.Add(ExceptionDataBag.FromException(ex));
         while(ex.InnerException != null) {
            var _ctx = ExceptionDataBag.FromException(ex.InnerException);
            ex = ex.InnerException;
            _errorData.Add(_ctx);
         }

         ErrorData = _errorData.ToArray();
      }

      private void BuildCompleteError(Detail detail, Exception ex, int offset, string callerMemberName) {
         Detail = detail;

         // The offset is in minutes; for example, 60 moves the current local time one hour
         // forward.
         Created = DateTimeOffset.Now.AddMinutes(offset);

         Function = getTargetSite(ex, callerMemberName);

         ProcessInnerExceptions(ex);
      }

      /// <summary>
      /// Uses the outermost exception's target site if it has one. Otherwise it walks the inner
      /// chain and takes the first target site found. If none has one, it falls back to the caller
      /// member name.
      /// </summary>
      private string getTargetSite(Exception ex, string callerMemberName) {
         if (ex.TargetSite != null) {
            return ex.TargetSite.ToString();
         }

         while (ex.InnerException != null) {
            ex = ex.InnerException;
            if (ex.TargetSite != null) {
               return ex.TargetSite.ToString();
            }
         }

         return callerMemberName;
      }
   }
}
