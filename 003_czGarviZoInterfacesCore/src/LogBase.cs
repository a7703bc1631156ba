/*
 * Appends log entries as HTML divs to one file, which stays open from construction until Dispose.
 * Both Write overloads filter by level and end in WriteLine, which serialises writes under a lock.
 * After Dispose, writes are dropped without error.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// HTML log file. An entry is written when its priority is not greater than the logging level.
    /// </summary>
    public class LogBase : ILogger
    {
        private static readonly string[] _levelNames = { "None", "Critical", "Error", "Warning", "Info", "Debug" };
        private readonly object _sync = new object();
        private StreamWriter _writer;
        private int _loggingLevel;

        public LogBase(string fileName, int loggingLevel)
        {
            _loggingLevel = loggingLevel;
            // The HTML head is written only when the file is new, so reopening an existing log
            // appends to its body without repeating the head.
            bool created = !File.Exists(fileName);
            // FileShare.ReadWrite lets others open the file while the log holds it. AutoFlush
            // makes each entry reach the file as it is written.
            _writer = new StreamWriter(new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
            _writer.AutoFlush = true;
            if (created)
            {
                _writer.WriteLine("<html><head><meta charset=\"utf-8\"><style>div{font-family:monospace}.Critical,.Error{color:darkred}.Warning{color:darkorange}</style></head><body>");
            }
        }

        /// <summary>
        /// Writes the message as it stands, without formatting
        /// </summary>
        public void Write(LogPriority priority, string message)
        {
            if ((int)priority > _loggingLevel) return;

            // The priority value indexes the names, so Warning (3) gives "Warning" as both the
            // label and the CSS class. Names that share a value print the application name, so
            // ERROR shows "Error".
            string level = _levelNames[(int)priority];
            WriteLine(string.Format("<div class=\"{0}\">{1:yyyy-MM-dd HH:mm:ss.fff} [{0}] {2}</div>",
                level, DateTime.Now, WebUtility.HtmlEncode(message)));
        }

        public void Write(LogPriority priority, string format, params object[] args)
        {
            // Checking before string.Format means filtered entries cost no formatting.
            if ((int)priority > _loggingLevel) return;

            Write(priority, string.Format(format, args));
        }

        public void WriteDivider()
        {
            WriteLine("<hr/>");
        }

        private void WriteLine(string line)
        {
            lock (_sync)
            {
                // The writer is null after Dispose, so late writes are ignored.
                if (_writer == null) return;
                _writer.WriteLine(line);
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_writer == null) return;
                _writer.Dispose();
                _writer = null;
            }
        }
    }
}
