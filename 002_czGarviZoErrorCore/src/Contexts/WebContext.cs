/*
 * Captures an ASP.NET request's state into serializable key/value arrays: session values, request
 * and response cookies, selected request properties and posted form fields. It then regroups them
 * into labelled fragments for display. Both construction paths run ProcessData, which calls each
 * collector through InTryCatch. A failure in one collector therefore becomes a one-entry error
 * array instead of stopping the capture. GetDataContextUI later reads only the stored arrays. It
 * derives the query string from the captured "Raw Url" entry and splits form fields into system
 * and user groups.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.FallbackHandlers;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.Interfaces;
using cz.GarviZo.Error.Core.Tools;
using cz.ZentaVia.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using System.Linq;

namespace cz.GarviZo.Error.Core.Contexts {
   [Serializable]
   [DataContract]
   public class WebContext : IDataContext {
      [DataMember]
      public StringKeyValueBag[] FormData { get; set; }
      [DataMember]
      public StringKeyValueBag[] RequestHeaders { get; set; }
      [DataMember]
      public StringKeyValueBag[] SessionData { get; set; }
      [DataMember]
      public StringKeyValueBag[] Cookies { get; set; }
      [DataMember]
      public StringKeyValueBag[] CookiesResponse { get; set; }

      [DataMember]
      public eContextType ContextType { get; set; }

      public WebContext() { }

      /// <summary>
      /// Builds fragments in a fixed order: request properties, query string, system form fields,
      /// user form fields, request cookies, response cookies, then session. A null or empty array
      /// yields no fragment, so the result can be an empty array.
      /// </summary>
      public ErrorContextBagUI[] GetDataContextUI() {
         var _result = new List<ErrorContextBagUI>();

         // The query string is parsed from the stored request properties, so it only appears when
         // those were captured.
         if(!RequestHeaders.IsNullOrEmpty()) {
            _result.Add(new ErrorContextBagUI(eErrorContextFragment.Request, RequestHeaders));
            ParseQueryString(_result);
         }

         AddFormData(_result);

         if (!Cookies.IsNullOrEmpty()) {
            _result.Add(new ErrorContextBagUI(eErrorContextFragment.CookiesRequest, Cookies));
         }
         if (!CookiesResponse.IsNullOrEmpty()) {
            _result.Add(new ErrorContextBagUI(eErrorContextFragment.CookiesResponse, CookiesResponse));
         }
         if (!SessionData.IsNullOrEmpty()) {
            _result.Add(new ErrorContextBagUI(eErrorContextFragment.SessionData, SessionData));
         }

         return _result.ToArray();
      }

      /// <summary>
      /// Reads the "Raw Url" entry. For example, "/list.aspx?id=5&amp;x" yields id mapped to "5"
      /// and x mapped to null. Keys are kept as written, while values are URL-decoded.
      /// </summary>
      private void ParseQueryString(List<ErrorContextBagUI> contextBag) {
         var _rawUrl = RequestHeaders.FirstOrDefault(x => x.Key == "Raw Url")?.Value;
         if(string.IsNullOrWhiteSpace(_rawUrl)) {
            return;
         }

         var _idxQS = _rawUrl.IndexOf('?');
         // Returns early in three cases: there is no '?' (IndexOf gives -1), the URL starts with
         // '?', or nothing follows the '?'.
         if(_idxQS <= 0 || _idxQS == (_rawUrl.Length - 1)) {
            return;
         }

         var _list = new List<StringKeyValueBag>();

         // RemoveEmptyEntries drops empty segments, such as the one between the ampersands in
         // "a=1&&b=2".
         var _queryString = _rawUrl.Substring(_idxQS + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
         for(_idxQS = 0; _idxQS < _queryString.Length; _idxQS++) {
            var _section = _queryString[_idxQS].Split(new[] { '=' });
            if(_section.Length == 1) {
               _list.Add(new StringKeyValueBag(_section[0], null));
            }
            else {
               _list.Add(new StringKeyValueBag(_section[0], HttpUtility.UrlDecode(_section[1])));
            }
         }
         contextBag.Add(new ErrorContextBagUI(eErrorContextFragment.QueryString, _list.ToArray()));
      }

      /// <summary>
      /// Keys starting with two underscores go to the system group, where the keys listed in
      /// FilterFormData get the value "Skipped". All other keys go unchanged to the user group.
      /// Each group is added only when it has entries.
      /// </summary>
      private void AddFormData(List<ErrorContextBagUI> target) {
         if(FormData.IsNullOrEmpty()) {
            return;
         }

         var _systemFormData = new List<StringKeyValueBag>();
         var _userFormData = new List<StringKeyValueBag>();
         for(int i = 0; i < FormData.Length; i++) {
            var _item = FormData[i];
            if(_item.Key.StartsWith("__")) {
               _systemFormData.Add(FilterFormData(_item));
            }
            else {
               _userFormData.Add(_item);
            }
         }

         if(_systemFormData.Count > 0) {
            target.Add(new ErrorContextBagUI(eErrorContextFragment.FormDataSystem, _systemFormData.ToArray()));
         }

         if(_userFormData.Count > 0) {
            target.Add(new ErrorContextBagUI(eErrorContextFragment.FormDataUser, _userFormData.ToArray()));
         }
      }

      /// <summary>
      /// Changes the value in place on the given bag, so the matching entry stored in FormData is
      /// overwritten as well. Keys not listed pass through untouched.
      /// </summary>
      private StringKeyValueBag FilterFormData(StringKeyValueBag item) {
         switch(item.Key) {
            case "__VIEWSTATE":
            case "__VIEWSTATEGENERATOR":
            case "__VIEWSTATEENCRYPTED":
            case "__VIEWSTATE_KEY":
            case "__EVENTVALIDATION":
            case "__SessionHotelToken":
               item.Value = "Skipped";
               break;
            default:
               break;
         }
         return item;
      }

      /// <summary>
      /// Factory counterpart of the HttpContext constructor; both fill the instance through
      /// ProcessData.
      /// </summary>
      internal static WebContext FromHttpContext(HttpContext ctx) {
          var _result = new WebContext();
          _result.ProcessData(ctx);

          return _result;
      }

      public WebContext(HttpContext ctx) {
          ProcessData(ctx);
      }

      /// <summary>
      /// A null context throws ArgumentNullException. Any exception inside a collector is caught
      /// per field by InTryCatch.
      /// </summary>
      private void ProcessData(HttpContext ctx) {
          if (ctx == null) {
              throw new ArgumentNullException("Cannot process null ctx");
          }

          ContextType = eContextType.Web;
          SessionData = InTryCatch(GetSessionData, ctx);
          Cookies = InTryCatch(GetCookies, ctx.Request.Cookies);
          CookiesResponse = InTryCatch(GetCookies, ctx.Response.Cookies);
          RequestHeaders = InTryCatch(GetHeaders, ctx.Request);
          FormData = InTryCatch(GetFormData, ctx.Request);
          ContextType = eContextType.Web;
      }

      /// <summary>
      /// Uploaded files come first, each stored as its file name with its length in bytes. Each
      /// form key follows, with its value converted by ConversionHelper.
      /// </summary>
      private StringKeyValueBag[] GetFormData(HttpRequest req) {
          var _result = new List<StringKeyValueBag>(req.Form.AllKeys.Length);
          foreach (var _file in req.Files) {
              if (_file is HttpPostedFile _it) {
                  _result.Add(new StringKeyValueBag(_it.FileName, _it.ContentLength.ToString()));
              }
          }

          var _keys = req.Form.AllKeys;
          if (_keys.Length == 0) {
              return _result.ToArray();
          }
          
          foreach (var _key in _keys) {
              _result.Add(new StringKeyValueBag(_key, ConversionHelper.DataToString(req.Form[_key])));
          }

          return _result.ToArray();
      }

      /// <summary>
      /// Returns seven fixed request properties. Referer is null when the request carries no
      /// referrer.
      /// </summary>
      private StringKeyValueBag[] GetHeaders(HttpRequest req) {
          if (req == null) {
              return null;
          }

          var _result = new StringKeyValueBag[]{
             new StringKeyValueBag("HTTP method", req.HttpMethod),
             new StringKeyValueBag("Path", req.CurrentExecutionFilePath),
             new StringKeyValueBag("Raw Url", req.RawUrl),
             new StringKeyValueBag("Referer", req.UrlReferrer?.ToString()),
             new StringKeyValueBag("IP", req.UserHostAddress),
             new StringKeyValueBag("Host", req.UserHostName),
             new StringKeyValueBag("User Agent", req.UserAgent),
          };

          return _result;
      }

      /// <summary>
      /// Returns null when there is no session or it has no keys; otherwise it returns one entry
      /// per key, in key order.
      /// </summary>
      private StringKeyValueBag[] GetSessionData(HttpContext ctx) {
          if (ctx.Session == null || ctx.Session.Keys.Count <= 0) {
              return null;
          }

          var _result = new StringKeyValueBag[ctx.Session.Keys.Count];

          var _idx = 0;
          foreach (string _key in ctx.Session.Keys) {
              object _it = ctx.Session[_key];

               // Values marked with IErrorModuleSkip are recorded as "Skipped". Values
               // implementing IErrorModuleValueDescriptor supply their own text, and any other
               // value goes through ConversionHelper.
               if (_it is IErrorModuleSkip) {
                   _result[_idx] = new StringKeyValueBag(_key, "Skipped");
                   _idx++;
                   continue;
               }

             if(_it is IErrorModuleValueDescriptor _es) {
                _result[_idx] = new StringKeyValueBag(_key, _es.getValueDescriptor());
             }
             else {
                _result[_idx] = new StringKeyValueBag(_key, ConversionHelper.DataToString(_it));
             }
             _idx++;

          }
          return _result;
      }

      /// <summary>
      /// Used for both request and response cookies. Returns null for a null or empty collection;
      /// otherwise it pairs each cookie name with its value.
      /// </summary>
      private StringKeyValueBag[] GetCookies(HttpCookieCollection cookies) {
          if (cookies == null || cookies.Count <= 0) {
              return null;
          }
          
          var _result = new StringKeyValueBag[cookies.Count];
          for (var i = 0; i < cookies.AllKeys.Length; i++) {
              string _key = cookies.AllKeys[i];
              _result[i] = new StringKeyValueBag(_key, cookies[_key].Value);
          }

          return _result;
      }

      /// <summary>
      /// Runs one collector. On any exception it returns a single "Error occured" entry holding the
      /// exception message, so the field records the failure instead of staying empty.
      /// </summary>
      private StringKeyValueBag[] InTryCatch<T>(Func<T, StringKeyValueBag[]> func, T input) {
          try {
              return func(input);
          }
          catch (Exception ex) {
              return new StringKeyValueBag[] { new StringKeyValueBag("Error occured", ex.Message) };
          }
      }
   }
}
