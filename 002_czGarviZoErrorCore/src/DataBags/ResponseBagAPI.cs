/*
 * Outcome of saving an error through an API call, built by two factory methods.
 */
using cz.GarviZo.Error.Core.Enums;
using System;

namespace cz.GarviZo.Error.Core.DataBags {
    public class ResponseBagAPI {
        public Exception Exception { get; set; }
        public eSaveResponse SaveResponse { get; set; }
        public eAPIErrorCode ResponseErrorCode { get; set; }
        public string Message { get; set; }

        public static ResponseBagAPI Error(Exception ex, eSaveResponse errorResponse, eAPIErrorCode errorCode, string msg) {
            return new ResponseBagAPI() {
                Exception = ex,
                SaveResponse = errorResponse,
                ResponseErrorCode = errorCode,
                Message = msg
            };
        }

        /// <summary>
        /// Only SaveResponse is set. Exception and Message stay null, and ResponseErrorCode stays
        /// 0, which no named code uses.
        /// </summary>
        public static ResponseBagAPI Success() {
            return new ResponseBagAPI {
                SaveResponse = eSaveResponse.Success
            };
        }
    }
}
