/*
 * Computes an MD5 fingerprint for an error from its app type, its module and one exception's type,
 * message and stack trace. When the bag holds an exception chain, the innermost exception's
 * details are added too. Inputs feed a single MD5 instance in argument order, so reordering the
 * arguments changes every hash.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Tools;
using System;
using System.Security.Cryptography;

namespace cz.GarviZo.Error.Core.Providers {
   public static class HashProvider {
      /// <summary>
      /// Throws ArgumentNullException when either argument is null. With no ErrorData, only the
      /// first five inputs are hashed.
      /// </summary>
      public static byte[] GetErrorHashMD5(ErrorBag error, ExceptionDataBag errorContent) {
         if(error == null) {
            throw new ArgumentNullException("error cannot be null");
         }
         if(errorContent == null) {
            throw new ArgumentNullException("errorContent cannot be null");
         }

         if(error.ErrorData == null || error.ErrorData.Length == 0) {
            return GetAggregatedMD5Hash(
               error.AppType,
               error.Module,
               errorContent.ExceptionType,
               errorContent.ExceptionMessage,
               errorContent.StackTrace
            );
         }

         // The last chain entry is the innermost exception. Messages from the whole chain are
         // combined through ExceptionMessageFilter.
         var _raised = error.ErrorData[error.ErrorData.Length - 1];

         return GetAggregatedMD5Hash(
            error.AppType,
            error.Module,
            errorContent.ExceptionType,
            errorContent.ExceptionMessage,
            errorContent.StackTrace,
            _raised.ExceptionType,
            ExceptionMessageFilter.FilterUniqueExceptionMessage(error.ErrorData),
            _raised.StackTrace
         );
      }

      /// <summary>
      /// Null inputs are skipped and add nothing to the digest. A byte value is hashed as itself,
      /// and other values go through ConversionHelper. A null conversion result is replaced by a
      /// single zero byte.
      /// </summary>
      private static byte[] GetAggregatedMD5Hash(params object[] inputs) {
            if(inputs == null || inputs.Length == 0) {
                  throw new ArgumentNullException("inputs cannot be null");
            }

            using(var _md5 = MD5.Create()) {
                  for(int i = 0; i < inputs.Length; i++) {
                        var _obj = inputs[i];
                        if(_obj == null) {
                              continue;
                        }

                        if(_obj is byte _it) {
                              var _ao = new byte[] { _it };
                              _md5.TransformBlock(_ao, 0, _ao.Length, _ao, 0);
                              continue;
                        }

                        var _bytesF = ConversionHelper.ConvertToByteArray(_obj);
                        _bytesF = _bytesF ?? new byte[1];
                        _md5.TransformBlock(_bytesF, 0, _bytesF.Length, _bytesF, 0);
                  }
                  // Completes the digest with an empty final block; Hash can only be read after
                  // this call.
                  _md5.TransformFinalBlock(new byte[0], 0, 0);
                  return _md5.Hash;
            }
      }
   }
}
