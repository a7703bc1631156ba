/*
 * Snapshot of one exception: its Data entries, full type name, message and stack trace, created
 * through FromException.
 */
using cz.GarviZo.Error.Core.Interfaces;
using cz.GarviZo.Error.Core.Tools;
using System;
using System.Runtime.Serialization;

namespace cz.GarviZo.Error.Core.DataBags {
    [Serializable]
    [DataContract]
    public class ExceptionDataBag {
        [DataMember]
        public StringKeyValueBag[] Data { get; set; }
        [DataMember]
        public string StackTrace { get; set; }
        [DataMember]
        public string ExceptionType { get; set; }
        [DataMember]
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// A null exception throws ArgumentNullException. Data is converted from the exception's
        /// Data dictionary by ConversionHelper.
        /// </summary>
        private void FillByException(Exception ex) {
            if (ex == null) {
                throw new ArgumentNullException("ex cannot be null");
            }

            Data = ConversionHelper.DictToKeyValueBagArray(ex.Data);

            ExceptionType = ex.GetType().FullName;
            ExceptionMessage = ex.Message;
            StackTrace = ex.StackTrace;
        }

        internal static ExceptionDataBag FromException(Exception ex) {
            var _result = new ExceptionDataBag();
            _result.FillByException(ex);

            return _result;
        }
    }
}
