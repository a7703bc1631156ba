using System;
using System.Configuration;
using System.Text.RegularExpressions;

namespace cz.belletix.db {
    /// <summary>
    /// determine and set application's name to connection string
    /// </summary>
    /// <remarks>
    /// to use it developer has to call appropriate function explicitly.
    /// This is due to reasons that:
    /// 1) API routine is called during LibDB object initialization so LibDB
    ///    client developer has no control over timing and can not eg. change
    ///    appSettings value before LibDB object is initialized.
    /// 2) not all the applications may like to have application name always 
    ///    changed. Actually, being able set the connection string explicitly
    ///    with appropriate "Application Name" value is reason why LibDB object
    ///    has been given that flexibility.
    /// </remarks>
    internal static class ApplicationNameGenerator {
        /// <summary>
        /// Holds the length of the "Application Name=" key, so a match position plus this value
        /// lands on the first character of the value.
        /// </summary>
        private static readonly int keyLength = KEY.Length;

        /// <summary>
        /// regex for determining host, application name and timestamp
        /// </summary>
        private static readonly Regex webAppDomainRegex =
            new Regex(@"^/LM/W3SVC/(\d+)/ROOT/([a-z0-9-_]+)-\d+-\d+$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
        
        private const string KEY = "Application Name=";

        /// <summary>
        /// Appends the key when it is absent, fills it when its value is empty, and replaces a
        /// non-empty value only when overrideExplicitlySet is true. The key search is
        /// case-sensitive, so "application name=" counts as absent and gets a second key appended.
        /// </summary>
        public static string SetApplicationName(string connString, bool overrideExplicitlySet = false) {
            if (string.IsNullOrWhiteSpace(connString)) {
                throw new ArgumentException("Connection string is empty");
            }
            var pos = connString.IndexOf(KEY);
            if (pos < 0) {
                // A leading ';' is always added, so "Server=x;" becomes "Server=x;;Application
                // Name=app;" with an empty segment in the middle.
                return connString + ";" + KEY + getApplicationName() + ";";
            } else {
                pos += keyLength;
                // The key sits at the very end of the string with no value, so the name is simply
                // appended.
                if (pos == connString.Length) {
                    return connString + getApplicationName();
                }
                var endPos = connString.IndexOf(';', pos);
                // No ';' after the value means the value runs to the end of the string.
                if (endPos <= 0) {
                    endPos = connString.Length;
                }
                // An empty value such as "Application Name=;" gets the name inserted before the
                // ';'.
                if (pos == endPos) {
                    return connString.Insert(pos, getApplicationName());
                }
                if (!overrideExplicitlySet) {
                    return connString;
                }
                // Keeps everything after the old value, including its ';', so the segments that
                // follow stay as they were.
                return connString.Substring(0, pos) + getApplicationName() +
                       connString.Substring(endPos);
            }
        }

        /// <summary>
        /// application (or Win Service) name is not solely program name, in many cases
        /// due to different run-time settings. In SQL server engine's SYS.DM_EXEC_SESSIONS
        /// view Program name or Host name is displayed (depending on user's filtering,
        /// see <see cref="https://support.microsoft.com/en-gb/help/942861/how-to-determine-the-sql-server-session-that-is-associated-with-an-a">How to determine the SQL Server session that is associated with an application</see>
        /// article. If something goes wrong, on production environment, this value
        /// helps to identify at 1-view failing application. Currently setup determined
        /// by AppSettings or least by AppDomain.
        ///
        /// applicationName is either value from AppSettings OR
        /// AppDomain.CurrentDomain.FriendlyName.
        /// </summary>
        /// <returns></returns>
        public static string getApplicationName() {
            // A non-blank appSettings entry takes precedence over any name derived from the
            // AppDomain.
            var appName = ConfigurationManager.AppSettings[@"LibDB:ApplicationName"];
            if (!string.IsNullOrWhiteSpace(appName)) {
                return appName;
            }

            var friendlyName = AppDomain.CurrentDomain.FriendlyName;

            // Only IIS-hosted AppDomain names start with this prefix; other hosts return their
            // friendly name unchanged.
            if (!friendlyName.StartsWith(@"/LM/W3SVC/")) {
                return friendlyName;
            }

            // if web application, let show host, application name and timestamp when the
            // app has started as applicationName. This identifies the app instance, it's
            // installation directory and initialization (by the timestamp).
            var m = webAppDomainRegex.Match(friendlyName);
            if (m.Success) {
                // Group 2 is the application segment and group 1 is the site number, e.g.
                // "/LM/W3SVC/2/ROOT/shop-1-123" gives "shop(2)".
                return m.Groups[2] + "(" + m.Groups[1] + ")";
            }
            // A web domain name that does not match the pattern is returned as is.
            return friendlyName;
        }
    }
}
