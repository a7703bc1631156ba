using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Backend.Tests.Support
{
    /// <summary>
    /// An SMTP server on 127.0.0.1 for tests: Debian's python3-aiosmtpd on a free port, keeping each
    /// received message as a file of a maildir. Dispose stops it and removes the maildir.
    /// </summary>
    public sealed class SmtpServer : IDisposable
    {
        readonly Process process;
        readonly string maildir;

        public string Host { get { return "127.0.0.1"; } }
        public int Port { get; private set; }

        /// <param name="port">0 for a free port; 25 for senders that know no other (System.Web.Mail)</param>
        public SmtpServer(int port = 0)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            maildir = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
            var python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            process = Process.Start(new ProcessStartInfo(python,
                "-m aiosmtpd -n -l " + Host + ":" + Port + " -c aiosmtpd.handlers.Mailbox " + maildir)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            var until = DateTime.Now.AddSeconds(15);
            while (true)
            {
                try
                {
                    using (var client = new TcpClient(Host, Port))
                        return;
                }
                catch (SocketException)
                {
                    if (process.HasExited || DateTime.Now > until)
                        throw new InvalidOperationException("aiosmtpd did not start (apt-get install python3-aiosmtpd)");
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// The raw text (headers and MIME body) of each message received so far, oldest first.
        /// </summary>
        public IList<string> Messages
        {
            get
            {
                var files = new[] { "new", "cur" }.Select(x => Path.Combine(maildir, x)).Where(Directory.Exists)
                    .SelectMany(Directory.GetFiles).Select(x => new FileInfo(x)).OrderBy(x => x.LastWriteTimeUtc);
                return files.Select(x => File.ReadAllText(x.FullName)).ToList();
            }
        }

        /// <summary>
        /// Waits up to the timeout until at least count messages have arrived and returns them all.
        /// </summary>
        public IList<string> WaitForMessages(int count, int timeoutMilliseconds = 10000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            var messages = Messages;
            while (messages.Count < count && DateTime.Now < until)
            {
                Thread.Sleep(100);
                messages = Messages;
            }
            return messages;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
            process.Dispose();
            if (Directory.Exists(maildir))
                Directory.Delete(maildir, true);
        }
    }
}
