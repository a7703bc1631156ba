/*
 * Drives ErrorModule2.ProcessException end to end. The tests configure a connector plus fallback
 * handlers, each with a priority and ProcessingResponse flags, and check where the report finally
 * lands: files, a collector server, mail, or a file-backed event log. ErrorCoreTestBase resets the
 * static configuration singleton by reflection before each test and gives each test its own report
 * folder, which it deletes afterwards. Configure sets a manual configuration with fixed client
 * data, and UseMailServer points the static MailSenderTool at a local SMTP server. Both are
 * static, so these tests share a collection that does not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Backend.Tests.Support;
using cz.GarviZo.Error.Core;
using cz.GarviZo.Error.Core.Configuration;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.FallbackHandlers;
using cz.GarviZo.Error.Core.Tools;
using ErrorCollector;
using Xunit;

namespace Backend.Tests.ErrorCore
{
    /// <summary>
    /// ErrorModuleConfiguration and MailSenderTool are static: the error module tests run one at a time.
    /// </summary>
    [CollectionDefinition("ErrorCore", DisableParallelization = true)]
    public class ErrorCoreCollection { }

    /// <summary>
    /// Base for the error module tests: resets static state and owns a temporary report folder for
    /// each test.
    /// </summary>
    public abstract class ErrorCoreTestBase : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder name; the
        /// folder is only created once something writes into it.
        /// </summary>
        protected readonly string ReportRoot = Path.Combine(Path.GetTempPath(), "error-reports-" + Guid.NewGuid().ToString("N"));

        protected ErrorCoreTestBase()
        {
            // The configuration may be set once per process; each test starts from none.
            typeof(ErrorModuleConfiguration).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// App id 7 and name "BackendTests" go into every report; the client data factory supplies
        /// IDNode 2 and IDClientApp 3, which show up in paths and mail subjects. With no handlers
        /// passed, the list is empty.
        /// </summary>
        protected static void Configure(cz.GarviZo.Error.Core.Interfaces.IConnector connector, params IFallbackHandler[] fallbackHandlers)
        {
            ErrorModuleConfiguration.ManualConfig(7, "BackendTests", eProductType.GarviZo, connector, fallbackHandlers.ToList(),
                () => new ClientAppBag { IDNode = 2, IDClientApp = 3 });
        }

        /// <summary>
        /// These static mail settings remain set for any test that runs later in the process; the
        /// mail test below expects {2} in the subject to become "BackendTests IDNode: 2
        /// IDClientApp: 3".
        /// </summary>
        protected static void UseMailServer(SmtpServer smtp)
        {
            MailSenderTool.UseLegacyMailer = false;
            MailSenderTool.SmtpServer = smtp.Host;
            MailSenderTool.SmtpPort = smtp.Port;
            MailSenderTool.SmtpTimeout = 10000;
            MailSenderTool.MailSender = "errors@example.test";
            MailSenderTool.MailRecipient = "admin@example.test";
            MailSenderTool.MailSubject = "Error in {2}";
        }

        protected string[] Reports(string pattern)
        {
            // Searches all subfolders, and gives an empty array if nothing ever created the
            // folder.
            return Directory.Exists(ReportRoot) ? Directory.GetFiles(ReportRoot, pattern, SearchOption.AllDirectories) : new string[0];
        }

        public void Dispose()
        {
            // Directory.Exists is false when a plain file sits at this path, so such a file must
            // be removed by the test itself.
            if (Directory.Exists(ReportRoot))
                Directory.Delete(ReportRoot, true);
        }
    }

    [Collection("ErrorCore")]
    public class ErrorModuleTests : ErrorCoreTestBase
    {
        [Fact]
        public void ProcessException_FileSystemConnector_WritesTheReportInItsFormat()
        {
            // The last assertion shows that {0} becomes the product name GarviZo and {1} the node
            // id 2.
            Configure(new FileSystemConnector { PrintFormat = eErrorFormat.PlainText, PathFormat = "{0}/{1}/{5}.txt", PathRoot = ReportRoot });

            var hash = ErrorModule2.ProcessException(new InvalidOperationException("disk is full"));

            // Single also proves that exactly one report file was written.
            var report = File.ReadAllText(Reports("*.txt").Single());
            Assert.Contains("Error hash: " + hash, report);
            Assert.Contains("Message: disk is full", report);
            Assert.Contains("App domain", report);
            Assert.StartsWith(Path.Combine(ReportRoot, "GarviZo", "2"), Reports("*.txt").Single());
        }

        [Fact]
        public void ProcessException_AppRelativePathRoot_WritesUnderTheProgramFolder()
        {
            // The expected location is under the program's base folder, reusing this test's unique
            // folder name.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(ReportRoot));
            string workingFolder = Directory.GetCurrentDirectory();
            // a service's working folder is not its program's folder
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try
            {
                // A "~/" root must resolve against the program folder; because the current folder
                // was moved to temp, resolving it against the current folder would put the report
                // elsewhere.
                Configure(new FileSystemConnector { PrintFormat = eErrorFormat.PlainText, PathFormat = "{0}/{5}.txt", PathRoot = "~/" + Path.GetFileName(ReportRoot) });

                var hash = ErrorModule2.ProcessException(new InvalidOperationException("disk is full"));

                Assert.Contains("Error hash: " + hash, File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "GarviZo")).Single()));
            }
            finally
            {
                // Restores the working folder and removes the report folder even when the test
                // fails.
                Directory.SetCurrentDirectory(workingFolder);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ProcessException_RestConnectorRefused_FallsBackByPriorityFromAppConfig()
        {
            using (var collector = new ErrorCollectorServer(Ports.Free()))
            {
                collector.Start();
                // Reads the configuration from the test's app config, which must give a
                // RestConnector and a FileSystemFallback as the first handler, as the casts below
                // require.
                ErrorModuleConfiguration.FromAppConfig();
                var conf = ErrorModuleConfiguration.Instance;
                ((RestConnector)conf.Connector).Url = collector.Url;
                var fileSystem = (FileSystemFallback)conf.FallbackHandlers[0];
                fileSystem.PathRoot = ReportRoot;

                var hash = ErrorModule2.ProcessException(new TimeoutException("no answer"));

                Assert.NotNull(hash);
                // The collector got one request, and the refusal made the file fallback store one
                // binary report.
                Assert.Equal(1, collector.ReceivedCount);
                Assert.Single(Reports("*.errorbinary"));
                // Handlers from the app config are ordered file system, email, event log.
                Assert.Equal(new[] { typeof(FileSystemFallback), typeof(EmailFallback), typeof(EventLogFallback) }, conf.FallbackHandlers.Select(x => x.GetType()));
            }
        }

        [Fact]
        public void FailingFallback_HandsTheReportToTheNextInternalErrorHandler()
        {
            using (var smtp = new SmtpServer())
            using (var collector = new ErrorCollectorServer(Ports.Free()))
            {
                collector.Start();
                UseMailServer(smtp);
                Directory.CreateDirectory(Path.GetDirectoryName(ReportRoot));
                // A plain file at the report path stops the file fallback from creating its
                // folder, so that fallback fails.
                File.WriteAllText(ReportRoot, "a file where the report folder should be");
                try
                {
                    // The resend test shows the collector answers this token with HardError, which
                    // only the file fallback accepts; the mail fallback accepts only InternalError
                    // and so receives the report only after the file fallback fails.
                    Configure(new RestConnector { Url = collector.Url, Token = "no-valid-license" },
                        new FileSystemFallback { Priority = 1, ProcessingResponse = eSaveResponse.HardError | eSaveResponse.InternalError, PrintFormat = eErrorFormat.Binary, PathFormat = "{5}", PathRoot = ReportRoot },
                        new EmailFallback { Priority = 2, ProcessingResponse = eSaveResponse.InternalError, MailFormat = eErrorFormat.PlainText });

                    ErrorModule2.ProcessException(new TimeoutException("no answer"));

                    var mail = smtp.WaitForMessages(1).Single();
                    Assert.Contains("Subject: Error in BackendTests IDNode: 2 IDClientApp: 3", mail);
                    Assert.Contains("Message: no answer", mail);
                }
                finally
                {
                    // Needed because Dispose only deletes directories.
                    File.Delete(ReportRoot);
                }
            }
        }

        [Fact]
        public void MailFallbackFailing_EndsInTheEventLog()
        {
            var eventLogFolder = Path.Combine(ReportRoot, "eventlog");
            var previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            // With Mono, MONO_EVENTLOG_TYPE set to "local:<folder>" makes EventLog write files
            // into that folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLogFolder);
            try
            {
                using (var collector = new ErrorCollectorServer(Ports.Free()))
                {
                    collector.Start();
                    MailSenderTool.SmtpServer = "127.0.0.1";
                    // No SMTP server is started on this port, so the mail fallback fails.
                    MailSenderTool.SmtpPort = Ports.Free();
                    Configure(new RestConnector { Url = collector.Url, Token = "no-valid-license" },
                        new EmailFallback { Priority = 1, ProcessingResponse = eSaveResponse.HardError, MailSender = "errors@example.test", MailRecipient = "admin@example.test", MailSubject = "Error" },
                        new EventLogFallback { Priority = 2, ProcessingResponse = eSaveResponse.InternalError });

                    ErrorModule2.ProcessException(new TimeoutException("no answer"));

                    // The message reaching the log file proves the event log fallback received the
                    // report after the mail fallback failed.
                    Assert.Contains("Message: no answer", File.ReadAllText(Directory.GetFiles(eventLogFolder, "*.log", SearchOption.AllDirectories).Single()));
                }
            }
            finally
            {
                // Restores the variable so later tests see the previous event log setting.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
            }
        }

        [Fact]
        public void ProcessException_WithoutClientData_MailsTheFailureWithAttachment()
        {
            using (var smtp = new SmtpServer())
            {
                UseMailServer(smtp);
                // The client data factory returns null and no fallback handlers are given.
                ErrorModuleConfiguration.ManualConfig(7, "BackendTests", eProductType.GarviZo, new FileSystemConnector(), null, () => null);

                // Without client data no hash is returned; instead the failure is mailed with
                // error.html attached, as the next lines check.
                Assert.Null(ErrorModule2.ProcessException(new InvalidOperationException("first fault")));

                var mail = smtp.WaitForMessages(1).Single();
                Assert.Contains("Missing clientData", mail);
                Assert.Contains("error.html", mail);
            }
        }
    }
}
