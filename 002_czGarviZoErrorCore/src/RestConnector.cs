/*
 * Connector that posts each error report as JSON to a configured URL with a license token header
 * and maps the outcome to a save response; it reports that resending is supported. A blank token
 * or URL gives HardError without any request.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.Interfaces;
using Newtonsoft.Json;
using System;
using System.Net;

namespace cz.GarviZo.Error.Core
{
    public class RestConnector : IConnector
    {
        public bool SupportResend { get { return true; } }

        public string Token { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Timeout bounds getting the request stream and the response at 10 seconds;
        /// ReadWriteTimeout bounds stream reads and writes at 90 seconds.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 10000;
        private const int DEFAULT_READWRITE_TIMEOUT = 90000;

        public RestConnector()
        {
        }

        public Enums.eSaveResponse Save(ErrorBag errorBag)
        {
            if (string.IsNullOrWhiteSpace(Token) ||
                string.IsNullOrWhiteSpace(Url))
                return eSaveResponse.HardError;

            // TypeNameHandling.Auto writes $type only where a value's runtime type differs from
            // its declared type, so derived members such as the report's context keep their type.
            string errorBagText = JsonConvert.SerializeObject(errorBag, new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto
            });

            var webRequest = (HttpWebRequest)WebRequest.Create(Url);
            webRequest.Timeout = DEFAULT_TIMEOUT;
            webRequest.ReadWriteTimeout = DEFAULT_READWRITE_TIMEOUT;
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            webRequest.Headers.Add("LicenseToken", Token);
            webRequest.AllowAutoRedirect = false;

            try
            {
                using (var streamWriter = new System.IO.StreamWriter(webRequest.GetRequestStream()))
                    streamWriter.Write(errorBagText);

                using (var response = (HttpWebResponse)webRequest.GetResponse())
                using (var streamReader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    var apiResponse = JsonConvert.DeserializeObject<ResponseBagAPI>(streamReader.ReadToEnd());

                    return apiResponse.SaveResponse;
                }
            }
            catch (WebException)
            {
                // WebException covers connection failures, timeouts and error statuses and gives
                // SoftError; anything else, such as an unreadable JSON reply, gives HardError.
                return eSaveResponse.SoftError;
            }
            catch (Exception)
            {
                return eSaveResponse.HardError;
            }
        }
    }
}
