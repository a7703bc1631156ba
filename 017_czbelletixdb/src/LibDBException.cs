/*
 * Wraps database failures in an exception that stores its extra details (SQL text, parameter text,
 * deadlock flag, error category) in the base Data dictionary under "LibDB." keys rather than in
 * fields. The constructors taking an inner exception classify it through the virtual getErrorType,
 * which by default walks the inner-exception chain to the first SqlException and maps its Number
 * to a category. The connection subclass overrides that classification to always report
 * ConnectionError and builds its message from a copy of the connection string with the password
 * replaced.
 */
using System;
using System.Data.SqlClient;

namespace cz.belletix.db {
    public class LibDBException : Exception {

        /// <summary>
        /// bitwise OR combination of database error categories
        /// </summary>
        [Flags]
        public enum eDatabaseErrorType : byte {
            /// <summary>
            /// Each member is its own bit, so values can be combined and tested with a bitwise AND.
            /// </summary>
            None = 0,
            Deadlock = 1, // 0000 0001
            ConnectionError = 1 << 1, // 0000 0010
            Timeout = 1 << 2, // 0000 0100
            OtherError = 1 << 3, // 0000 1000
        }

        /// <summary>
        /// export exception into Data ER property "LibDB" structure
        /// </summary>
        public string SqlCommand {
            get {
                // The "as" cast yields null when the key is absent or holds a non-string value.
                return Data[@"LibDB.SQL"] as String;
            }
            set {
                Data[@"LibDB.SQL"] = value;
            }
        }

        /// <summary>
        /// export exception into Data ER property "LibDB" structure
        /// </summary>
        public string SqlParams {
            get {
                // A missing key gives null, while a value of another type makes this direct cast
                // throw.
                return (string) Data[@"LibDB.Params"];
            }
            set {
                Data[@"LibDB.Params"] = value;
            }
        }

        /// <summary>
        /// export exception into Data ER property "LibDB" structure
        /// </summary>
        public bool IsDeadLock {
            get {
                // With no stored value this reports false instead of failing to unbox null.
                return (bool)(Data[@"LibDB.IsDeadLock"] ?? false);
            }
            set {
                Data[@"LibDB.IsDeadLock"] = value;
            }
        }

        public eDatabaseErrorType ErrorType {
            get {
                // With no stored value this reports None.
                return (eDatabaseErrorType)(Data[@"LibDB.ExceptionType"] ?? eDatabaseErrorType.None);
            }
            set {
                Data[@"LibDB.ExceptionType"] = value;
            }
        }

        public LibDBException() {
        }

        public LibDBException(string message) : base(message) {
        }

        public LibDBException(string sql, string message) : base(message) {
            SqlCommand = sql;
        }

        public LibDBException(string message, Exception innerException) : base(message, innerException) {
            // getErrorType is called from the base constructor, so an override runs before any
            // derived constructor body.
            ErrorType = getErrorType(innerException);
            // Derived from the category bits: ErrorType Deadlock gives true, and Timeout gives
            // false.
            IsDeadLock = (ErrorType & eDatabaseErrorType.Deadlock) != eDatabaseErrorType.None;
        }

        public LibDBException(string sql, string message, Exception innerException) : this(message,
            innerException) {
            SqlCommand = sql;
        }

        public LibDBException(string sql, LibDBParameterCollection sqlParams, string message,
            Exception innerException)
            : this(sql, message, innerException) {
            // A null collection leaves SqlParams null.
            SqlParams = sqlParams != null ? sqlParams.ToString() : null;
        }

        public static eDatabaseErrorType InferDatabaseErrorType(Exception ex) {
            if (ex == null) {
                return eDatabaseErrorType.None;
            }

            Exception currEx = ex;
            SqlException sqlEx = null;
            // The first SqlException found in the chain decides the result, even when deeper ones
            // exist.
            while (currEx != null) {
                sqlEx = currEx as SqlException;
                if (sqlEx != null) {
                    break;
                }

                currEx = currEx.InnerException;
            }

            // No SqlException anywhere in the chain falls back to OtherError.
            if (sqlEx == null)
                return eDatabaseErrorType.OtherError;
            // Numbers not listed in the cases below fall through to OtherError.
            switch (sqlEx.Number) {
                case 1205:
                    return eDatabaseErrorType.Deadlock;
                case -2:
                case 823:
                case 825:
                case 845:
                case 847:
                case 1222:
                    return eDatabaseErrorType.Timeout;
                case 53:
                case 4060:
                case 10060:
                case 18452:
                case 18456:
                    return eDatabaseErrorType.ConnectionError;
                default:
                    return eDatabaseErrorType.OtherError;
            }
        }

        protected virtual eDatabaseErrorType getErrorType(Exception ex) {
            return InferDatabaseErrorType(ex);
        }
    }

    /// <summary>
    /// exception occurred at creation of DB connection
    /// </summary>
    public class LibDBConnectionException : LibDBException {
        public LibDBConnectionException(string connString, Exception ex)
            : base("Unable to create new connection [" + MaskConnectionString(connString) + "]",
                ex) {
        }

        /// <summary>
        /// Ignores the inner exception, so IsDeadLock is always false for this type.
        /// </summary>
        protected override eDatabaseErrorType getErrorType(Exception p) {
            return eDatabaseErrorType.ConnectionError;
        }

        /// <summary>
        /// mask password in connection string for logging 
        /// </summary>
        /// <param name="connString">connection string</param>
        /// <returns>connection string with password part masked by "*****" string</returns>
        private static string MaskConnectionString(string connString) {
            if (string.IsNullOrWhiteSpace(connString)) {
                // Returned in place of the connection string, so the message still reads sensibly.
                return "missing connection string";
            }

            var parts = new System.Collections.Generic.List<string>();
            // Example: "Server=x; Pwd=abc" splits into "Server=x" and " Pwd=abc"; the key "Pwd" is
            // trimmed, matches ignoring case and becomes "Password=*****", giving
            // "Server=x;Password=*****".
            var components = connString.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < components.Length; i++) {
                var keyVal = components[i].Split(new[] {'='});
                var key = keyVal[0].Trim();
                if (string.Equals(key, "password", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(key, "pwd", StringComparison.OrdinalIgnoreCase)) {
                    parts.Add("Password=*****");
                } else {
                    // Every space is removed, so "Initial Catalog=db" is logged as
                    // "InitialCatalog=db".
                    parts.Add(components[i].Trim().Replace(" ", ""));
                }
            }

            return string.Join(";", parts);
        }
    }
}
