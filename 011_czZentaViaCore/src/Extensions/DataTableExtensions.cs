/*
 * Shifts DateTime cells of a DataTable into the UI time zone in place, and tests whether a table
 * has rows. Both public overloads validate their input and reduce the columns to integer indexes.
 * They then share one private loop that rewrites each selected non-null cell.
 */
using System;
using System.Data;
using System.Linq;

namespace cz.ZentaVia.Core.Extensions
{
    public static class DataTableExtensions
    {
        public static void UpdateToUITimeZone(this DataTable t, params string[] columns)
        {
            if (t == null)
            {
                throw new ArgumentNullException(nameof(t));
            }

            if (columns == null || columns.Length == 0)
            {
                throw new ArgumentException("Columns are empty", nameof(columns));
            }

            // Unknown column names give IndexOf -1 and are dropped without error; if none match,
            // the array is empty and no cell changes.
            var columnIndexes = columns.Select(it => t.Columns.IndexOf(it)).Where(a => a >= 0).ToArray();

            UpdateDataTableTimeZone(t, columnIndexes);
        }

        public static void UpdateToUITimeZone(this DataTable t, params int[] columnIndexes)
        {
            if (t == null)
            {
                throw new ArgumentNullException(nameof(t));
            }

            if (columnIndexes == null || columnIndexes.Length == 0)
            {
                throw new ArgumentException("Column indexes are empty", nameof(columnIndexes));
            }

            UpdateDataTableTimeZone(t, columnIndexes);
        }

        private static void UpdateDataTableTimeZone(DataTable t, int[] columnIndexes)
        {
            foreach (DataRow row in t.Rows)
            {
                for (var i = 0; i < columnIndexes.Length; i++)
                {
                    var columnIndex = columnIndexes[i];
                    // Cells are converted again on every call, so running this twice shifts the
                    // values twice; a non-DateTime column throws InvalidCastException at the cast.
                    if (row[columnIndex] != DBNull.Value && row[columnIndex] != null)
                    {
                        row[columnIndex] = ((DateTime) row[columnIndex]).ToUITimeZone();
                    }
                }
            }
        }

        public static Boolean IsNullOrEmpty(this DataTable t)
        {
            if (ReferenceEquals(t, null))
            {
                return true;
            }
            
            if (t.Rows.Count > 0)
            {
                return false;
            }

            return true;
        }
    }
}
