// Stand-in for the central error collector that RestConnector posts reports to (the real server
// can't be had). It listens on 127.0.0.1, takes the ErrorBag posted as JSON with its LicenseToken
// header and answers with a ResponseBagAPI. Like any licence check it refuses every report:
// LicenseIsMissing without a token, InvalidLicense otherwise. No token is ever accepted.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ErrorCollector
{
    public class ErrorCollectorServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        int receivedCount;

        public string Url { get; private set; }

        /// <summary>Reports posted so far.</summary>
        public int ReceivedCount { get { return receivedCount; } }

        public ErrorCollectorServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            ResponseBagAPI response;
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            if (context.Request.HttpMethod != "POST")
            {
                response = ResponseBagAPI.Error(null, eSaveResponse.HardError, eAPIErrorCode.InternalServerError, "Only POST of an error report is served");
            }
            else
            {
                JObject report;
                try
                {
                    report = JObject.Parse(body);
                }
                catch (JsonException ex)
                {
                    report = null;
                    Console.WriteLine("Not a report: " + ex.Message);
                }
                Interlocked.Increment(ref receivedCount);

                string token = context.Request.Headers["LicenseToken"];
                if (report == null)
                    response = ResponseBagAPI.Error(null, eSaveResponse.HardError, eAPIErrorCode.InternalServerError, "The report is not valid JSON");
                else if (string.IsNullOrWhiteSpace(token))
                    response = ResponseBagAPI.Error(null, eSaveResponse.HardError, eAPIErrorCode.LicenseIsMissing, "The license token is missing");
                else
                    response = ResponseBagAPI.Error(null, eSaveResponse.HardError, eAPIErrorCode.InvalidLicense, "The license is not valid");

                Console.WriteLine("{0:HH:mm:ss} report of {1} ({2}): refused, {3}", DateTime.Now, report?["AppName"], report?["Function"], response.ResponseErrorCode);
            }

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
