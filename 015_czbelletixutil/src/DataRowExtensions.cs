/*
 * Extension methods that read a DataRow column as long, int, string, decimal, bool or DateTime.
 * Each type has a plain variant built on Convert. It throws on a missing column (from the indexer)
 * or on a value it cannot convert, such as DBNull for the numeric, bool and date types. The Safe
 * variants hand the raw value and a fallback to the matching Util.ConvertDB method. Overloads
 * without a fallback use -1 for numbers, null for strings, false for bool and DateTime.MinValue
 * for dates.
 */
using System;
using System.Data;

namespace cz.belletix.util
{
    public static class DataRowExtensions
    {
        public static long ConvertToLong(this DataRow row, string column)
        {
            return Convert.ToInt64(row[column]);
        }
        public static long ConvertToLongSafe(this DataRow row, string column)
        {
            return ConvertToLongSafe(row, column, -1);
        }
        /// <summary>
        /// Returns the fallback when the row's table has no such column, instead of letting the
        /// indexer throw.
        /// </summary>
        public static long ConvertToLongSafe(this DataRow row, string column, long defaultValue)
        {
            if (!row.Table.Columns.Contains(column))
                return defaultValue;
            return Util.ConvertDBLong(row[column], defaultValue);
        }

        public static int ConvertToInt(this DataRow row, string column)
        {
            return Convert.ToInt32(row[column]);
        }
        public static int ConvertToIntSafe(this DataRow row, string column)
        {
            return ConvertToIntSafe(row, column, -1, true);
        }
        public static int ConvertToIntSafe(this DataRow row, string column, int defaultValue)
        {
            return ConvertToIntSafe(row, column, defaultValue, true);
        }
        public static int ConvertToIntSafe(this DataRow row, string column, bool colExistenceMandatory)
        {
            return ConvertToIntSafe(row, column, -1, colExistenceMandatory);
        }
        /// <summary>
        /// When colExistenceMandatory is true the existence check is skipped, and a missing column
        /// throws from the indexer; the overloads without that argument pass true.
        /// </summary>
        public static int ConvertToIntSafe(this DataRow row, string column, int defaultValue, bool colExistenceMandatory)
        {
            if (!colExistenceMandatory && !row.Table.Columns.Contains(column))
                return defaultValue;
            return Util.ConvertDBInt(row[column], defaultValue);
        }

        public static string ConvertToString(this DataRow row, string column)
        {
            return Convert.ToString(row[column]);
        }
        public static string ConvertToStringSafe(this DataRow row, string column)
        {
            return ConvertToStringSafe(row, column, null);
        }
        /// <summary>
        /// Unlike the long and int variants, this method and the decimal, bool and date Safe
        /// variants do not check for the column first, so a missing column throws.
        /// </summary>
        public static string ConvertToStringSafe(this DataRow row, string column, string defaultValue)
        {
            return Util.ConvertDBString(row[column], defaultValue);
        }

        public static decimal ConvertToDecimal(this DataRow row, string column)
        {
            return Convert.ToDecimal(row[column]);
        }
        public static decimal ConvertToDecimalSafe(this DataRow row, string column)
        {
            return ConvertToDecimalSafe(row, column, -1);
        }
        public static decimal ConvertToDecimalSafe(this DataRow row, string column, decimal defaultValue)
        {
            return Util.ConvertDBDecimal(row[column], defaultValue);
        }

        public static bool ConvertToBool(this DataRow row, string column)
        {
            return Convert.ToBoolean(row[column]);
        }
        public static bool ConvertToBoolSafe(this DataRow row, string column)
        {
            return ConvertToBoolSafe(row, column, false);
        }
        public static bool ConvertToBoolSafe(this DataRow row, string column, bool defaultValue)
        {
            return Util.ConvertDBBool(row[column], defaultValue);
        }

        public static DateTime ConvertToDateTime(this DataRow row, string column)
        {
            return Convert.ToDateTime(row[column]);
        }
        public static DateTime ConvertToDateTimeSafe(this DataRow row, string column)
        {
            return ConvertToDateTimeSafe(row, column, DateTime.MinValue);
        }
        public static DateTime ConvertToDateTimeSafe(this DataRow row, string column, DateTime defaultValue)
        {
            return Util.ConvertDBDateTime(row[column], defaultValue);
        }
    }
}
