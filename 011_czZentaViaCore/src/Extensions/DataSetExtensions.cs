/*
 * Reports whether a DataSet carries data, with the enum argument choosing how strict the check is.
 * A null DataSet, or one without tables, counts as empty under every option.
 */
using System.Data;
using System;

namespace cz.ZentaVia.Core.Extensions
{
    public static class DataSetExtensions
    {
        public static bool IsNullOrEmpty(this DataSet ds, eNullTableOptionCheck option = eNullTableOptionCheck.NoCheck)
        {
            if (ds == null || ds.Tables.Count <= 0)
                return true;
            switch (option)
            {
                // NoCheck ignores rows, so any table at all makes the set non-empty.
                case eNullTableOptionCheck.NoCheck: return false;
                // All: the set is empty only if no table has rows, and the first table with rows
                // returns false.
                case eNullTableOptionCheck.All:
                    {
                        for (int i = 0; i < ds.Tables.Count; i++)
                        {
                            if (ds.Tables[i] != null && ds.Tables[i].Rows.Count > 0)
                                return false;
                        }
                        return true;
                    }
                // One: the set is empty as soon as any table is null or has no rows. With tables
                // of 3 and 0 rows, All gives false but One gives true.
                case eNullTableOptionCheck.One:
                    {
                        for (int i = 0; i < ds.Tables.Count; i++)
                        {
                            if (ds.Tables[i] == null || ds.Tables[i].Rows.Count <= 0)
                                return true;
                        }
                        return false;
                    }
                default: throw new NotImplementedException();
            }
        }
    }
}
