using System;
using System.IO;
using System.Linq;
using System.Text;
using Backend.Tests.Support;
using Xunit;

namespace Backend.Tests.Web
{
    /// <summary>
    /// An unhandled exception of examples/web/Fail.aspx, reported by the error modules of
    /// its web.config (001 ErrorMailer and 012 ErrorModule mail to 127.0.0.1:25, 002 ErrorHttpModule
    /// saves a report under App_Data/errors and redirects).
    /// </summary>
    [Collection("WebHost")]
    public class ErrorReportTests
    {
        [Fact]
        public void UnhandledPageExceptionIsMailedByErrorMailerAndErrorModule()
        {
            using (var smtp = new SmtpServer(25))
            {
                WebHost.Get("Fail.aspx");

                var bodies = smtp.WaitForMessages(2).Select(Body).Where(x => x.Contains("Example failure of Fail.aspx")).ToList();
                Assert.Contains(bodies, x => x.Contains("From: <errormailer@example.test>") && x.Contains("System.InvalidOperationException"));
                // 012 ErrorModule's HTML report, with the request section
                Assert.Contains(bodies, x => x.Contains("From: errormodule@example.test") && x.Contains("<h2>Exception</h2>") && x.Contains("<td>/Fail.aspx</td>"));
            }
        }

        [Fact]
        public void ErrorHttpModuleReportsThroughConnectorAndRedirects()
        {
            string reports = Path.Combine(WebHost.Folder, "App_Data", "errors");
            var before = Directory.Exists(reports) ? Directory.GetFiles(reports) : new string[0];
            using (new SmtpServer(25))
            {
                var failed = WebHost.Get("Fail.aspx");
                Assert.Equal(302, failed.Status);
                Assert.Equal("/Sorry.aspx", failed.Location);
                Assert.Contains(Directory.GetFiles(reports).Except(before), x => File.ReadAllText(x).Contains("Message: Example failure of Fail.aspx"));

                // the 404 handler redirects without a report
                var missing = WebHost.Get("Room.aspx?id=none");
                Assert.Equal(302, missing.Status);
                Assert.Equal("/NotFound.aspx", missing.Location);
            }
        }

        /// <summary>
        /// Headers and body of a received message, a base64 body decoded
        /// </summary>
        static string Body(string message)
        {
            int split = message.IndexOf("\n\n", StringComparison.Ordinal);
            string headers = message.Substring(0, split), body = message.Substring(split + 2);
            if (headers.IndexOf("Content-Transfer-Encoding: base64", StringComparison.OrdinalIgnoreCase) >= 0)
                body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r", "").Replace("\n", "")));
            return headers + "\n\n" + body;
        }
    }
}
