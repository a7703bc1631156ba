using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Xunit;

namespace Backend.Tests.Web
{
    /// <summary>
    /// The example web app (examples/web) on http://127.0.0.1:8080/ (nginx + fastcgi-mono-server4):
    /// used when it already answers, else started with serve.sh start and stopped again at the end.
    /// </summary>
    public sealed class WebHost : IDisposable
    {
        public const string BaseUrl = "http://127.0.0.1:8080/";

        readonly bool started;

        public WebHost()
        {
            if (Answers()) return;
            Serve("start");
            started = true;
        }

        /// <summary>
        /// examples/web of the checkout the tests run from
        /// </summary>
        public static string Folder
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (dir != null && !File.Exists(Path.Combine(dir.FullName, "examples", "web", "serve.sh")))
                    dir = dir.Parent;
                if (dir == null) throw new InvalidOperationException("examples/web/serve.sh not found above " + AppDomain.CurrentDomain.BaseDirectory);
                return Path.Combine(dir.FullName, "examples", "web");
            }
        }

        /// <summary>
        /// GETs a path of the app without following redirects; returns the status, the Location header and the body.
        /// </summary>
        public static (int Status, string Location, string Body) Get(string path)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
            request.AllowAutoRedirect = false;
            // the browser definition of App_Browsers (and its control adapters) needs one
            request.UserAgent = "Mozilla/5.0 (Backend.Tests)";
            request.Timeout = 120000;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return ((int)response.StatusCode, response.Headers["Location"], reader.ReadToEnd());
        }

        static bool Answers()
        {
            try
            {
                return Get("Default.aspx").Status == 200;
            }
            catch (WebException)
            {
                return false;
            }
        }

        static void Serve(string command)
        {
            using (var process = Process.Start(new ProcessStartInfo("bash", "serve.sh " + command)
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
            }))
            {
                if (!process.WaitForExit(600000) || process.ExitCode != 0)
                    throw new InvalidOperationException("examples/web/serve.sh " + command + " failed");
            }
        }

        public void Dispose()
        {
            if (started) Serve("stop");
        }
    }

    [CollectionDefinition("WebHost")]
    public class WebHostCollection : ICollectionFixture<WebHost>
    {
    }
}
