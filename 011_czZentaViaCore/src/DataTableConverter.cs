/*
 * Turns the rows of a DataTable, in row order, into arrays, lists, key/value pairs, dictionaries
 * or groups. Each method either converts a single cell through Convert.ChangeType or hands the
 * whole DataRow to a delegate supplied by the caller. The empty-table result depends on the
 * method: array, list and group methods return an empty collection, AppendToList returns false,
 * and the dictionary methods return null. The group builders depend on row order, so rows of one
 * group must be adjacent, while ToDictionaryList merges equal keys wherever they appear.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace cz.ZentaVia.Core
{
    public static class DataTableConverter
    {
        /// <summary>
        /// Converts the key cell and the value cell of each row with Convert.ChangeType and then
        /// casts the results, so a cell that cannot convert to T or K throws instead of being
        /// skipped.
        /// </summary>
        public static KeyValuePair<T,K>[] ToKeyValuePair<T,K>(DataTable t, int keyColumn, int valueColumn)
        {
            KeyValuePair<T,K>[] pairs = new KeyValuePair<T, K>[t.Rows.Count];
            if(pairs.Length == 0)
                return pairs;
            
            for(int i=0;i<pairs.Length;i++)
                pairs[i] = new KeyValuePair<T, K>((T)Convert.ChangeType(t.Rows[i][keyColumn], typeof(T)), (K)Convert.ChangeType(t.Rows[i][valueColumn], typeof(K)));

            return pairs;
        }
        
        /// <summary>
        /// Shortcut to the generic overload that uses IDNameBag as the element type.
        /// </summary>
        public static IDNameBag[] ToIDNameBag(DataTable t, int idColumn, int nameColumn) 
        {
            return ToIDNameBag<IDNameBag>(t, idColumn, nameColumn);
        }
        
        /// <summary>
        /// Creates a fresh T for each row, reads ID through Convert.ToInt32 and Name through
        /// Convert.ToString. A DBNull id cell makes Convert.ToInt32 throw.
        /// </summary>
        public static T[] ToIDNameBag<T>(DataTable t, int idColumn, int nameColumn) where T : IIDNameBag, new()
        {
            T[] arr = new T[t.Rows.Count];
            if(arr.Length == 0)
                return arr;
            
            for(int i=0;i<arr.Length;i++)
            {
                var pair = new T();
                pair.ID = Convert.ToInt32(t.Rows[i][idColumn]);
                pair.Name = Convert.ToString(t.Rows[i][nameColumn]);

                arr[i] = pair;
            }

            return arr;
        }
        
        
        /// <summary>
        /// Reads ID the same way as ToIDNameBag, but Data comes from the parser, which receives the
        /// whole row and can read any of its columns.
        /// </summary>
        public static IDDataBag<T>[] ToIDDataBag<T>(DataTable t, int idColumn, Func<DataRow, T> parser)
        {
            IDDataBag<T>[] arr = new IDDataBag<T>[t.Rows.Count];
            if(arr.Length == 0)
                return arr;
            
            for(int i=0;i<arr.Length;i++)
            {
                var pair = new IDDataBag<T>();
                pair.ID = Convert.ToInt32(t.Rows[i][idColumn]);
                pair.Data = parser(t.Rows[i]);

                arr[i] = pair;
            }

            return arr;
        }
        
        public static T[] ToArray<T>(DataTable t, int column)
        {
            T[] arr = new T[t.Rows.Count];
            if(arr.Length == 0)
                return arr;

            for(int i=0;i<arr.Length;i++)
                arr[i] = (T)Convert.ChangeType(t.Rows[i][column], typeof(T));

            return arr;
        }

        /// <summary>
        /// List form of the column-based ToArray. It is presized to the row count so that Add never
        /// has to grow it.
        /// </summary>
        public static List<T> ToList<T>(DataTable t, int column)
        {
            if (t.Rows.Count <= 0)
                return new List<T>();

            List<T> list = new List<T>(t.Rows.Count);

            for (int i = 0; i < t.Rows.Count; i++)
                list.Add((T)Convert.ChangeType(t.Rows[i][column], typeof(T)));

            return list;
        }

        /// <summary>
        /// Adds to the end of the existing list without clearing it. The result only reports
        /// whether the table had rows, so false means target was left untouched.
        /// </summary>
        public static bool AppendToList<T>(DataTable t, List<T> target, int column)
        {
            if (t.Rows.Count <= 0)
                return false;

            for (int i = 0; i < t.Rows.Count; i++)
                target.Add((T)Convert.ChangeType(t.Rows[i][column], typeof(T)));

            return true;
        }

        /// <summary>
        /// This overload and the delegate overloads below store whatever convert returns for each
        /// row. They follow the same empty-table rules as the column-based versions above.
        /// </summary>
        public static T[] ToArray<T>(DataTable t, Converter<DataRow, T> convert)
        {
            T[] arr = new T[t.Rows.Count];
            if(arr.Length == 0)
                return arr;

            for(int i=0;i<arr.Length;i++)
                arr[i] = convert(t.Rows[i]);

            return arr;
        }

        public static List<T> ToList<T>(DataTable t, Converter<DataRow, T> convert)
        {
            if (t.Rows.Count <= 0)
                return new List<T>();

            List<T> list = new List<T>(t.Rows.Count);

            for (int i = 0; i < t.Rows.Count; i++)
                list.Add(convert(t.Rows[i]));          

            return list;
        }

        public static bool AppendToList<T>(DataTable t, List<T> target, Converter<DataRow, T> convert)
        {
            if (t.Rows.Count <= 0)
                return false;

            for (int i = 0; i < t.Rows.Count; i++)
                target.Add(convert(t.Rows[i]));

            return true;
        }

        
        /// <summary>
        /// Starts a new group whenever the group id differs from the previous row's id, so rows
        /// must be sorted by group. Group ids 1,1,2,1 produce three groups, and the last 1 is a
        /// separate group from the first.
        /// </summary>
        public static ItemGroup<T>[] ToIDNameBagGroups<T>(DataTable t, int idGroupColumn, int groupNameColumn, int idColumn, int nameColumn) where T : IIDNameBag, new()
        {
            List<ItemGroup<T>> groups = new List<ItemGroup<T>>();

            if (t.Rows.Count <= 0)
                return groups.ToArray();

            int currentGroupId = -1;
            // The null check forces a group for the first row, because a DBNull group id also maps
            // to -1 and would otherwise match the initial currentGroupId.
            ItemGroup<T> currentGrooup = null;

            for (int i = 0; i < t.Rows.Count; i++)
            {
                var _grpID = t.Rows[i][idGroupColumn];
                // DBNull group ids become -1, so adjacent rows with no group share one group.
                int grpID = ((_grpID == System.DBNull.Value) ? -1: Convert.ToInt32(_grpID));
                if (currentGroupId != grpID || currentGrooup == null)
                {
                    // The group name is taken from the first row of each run, and later rows'
                    // names are ignored.
                    currentGrooup = new ItemGroup<T>(Convert.ToString(t.Rows[i][groupNameColumn]));
                    groups.Add(currentGrooup);
                    currentGroupId = grpID;
                }

                var item = new T(); 
                item.ID = Convert.ToInt32(t.Rows[i][idColumn]);
                item.Name = Convert.ToString(t.Rows[i][nameColumn]);

                currentGrooup.Add(item);
            }  

            return groups.ToArray();
        }
        

        /// <summary>
        /// Uses the same adjacency grouping as ToIDNameBagGroups, but each item comes from convert
        /// instead of the id and name columns.
        /// </summary>
        public static ItemGroup<T>[] ToItemGroups<T>(DataTable t, int idGroupColumn, int groupNameColumn, Converter<DataRow, T> convert)
        {
            List<ItemGroup<T>> groups = new List<ItemGroup<T>>();

            if (t.Rows.Count <= 0)
                return groups.ToArray();

            int currentGroupId = -1;
            ItemGroup<T> currentGrooup = null;

            for (int i = 0; i < t.Rows.Count; i++)
            {
                var _grpID = t.Rows[i][idGroupColumn];
                int grpID = ((_grpID == System.DBNull.Value) ? -1 : Convert.ToInt32(_grpID));
                if (currentGroupId != grpID || currentGrooup == null)
                {
                    currentGrooup = new ItemGroup<T>(Convert.ToString(t.Rows[i][groupNameColumn]));
                    groups.Add(currentGrooup);
                    currentGroupId = grpID;
                }

                var item = convert(t.Rows[i]);
                currentGrooup.Add(item);
            }

            return groups.ToArray();
        }

        public static Dictionary<K, T> ToDictionary<K, T>(DataTable t, int idKeyColumn, int idValueColumn)
        {
            return ToDictionary<K, T>( t,  idKeyColumn,  idValueColumn, (IEqualityComparer<K>)null );
        }
        
        /// <summary>
        /// A null comparer falls back to the default equality for K. Dictionary.Add throws
        /// ArgumentException on a repeated key, so key values must be unique.
        /// </summary>
        public static Dictionary<K, T> ToDictionary<K, T>(DataTable t, int idKeyColumn, int idValueColumn, IEqualityComparer<K> comparer)
        {
            if (t.Rows.Count <= 0)
                return null;

            Dictionary<K, T> pairs;
            if (comparer != null)
                pairs = new Dictionary<K, T>(comparer);
            else
                pairs = new Dictionary<K, T>();
                
            foreach (DataRow row in t.Rows)
            {
                var key =(K)Convert.ChangeType(row[idKeyColumn], typeof(K));
                var value = (T)Convert.ChangeType(row[idValueColumn], typeof(T));
                pairs.Add(key, value);
            }

            return pairs;             
        }

       
        /// <summary>
        /// Always uses the default key comparer. Each value is whatever the parser builds from the
        /// row.
        /// </summary>
        public static Dictionary<K, T> ToDictionary<K, T>(DataTable t, int idKeyColumn, Func<DataRow, T> parser)
        {
            if (t.Rows.Count <= 0)
                return null;
            
            Dictionary<K, T> pairs = new Dictionary<K, T>();
            foreach (DataRow row in t.Rows)
            {
                var key =(K)Convert.ChangeType(row[idKeyColumn], typeof(K));
                var value = parser(row);
                pairs.Add(key, value);
            }

            return pairs;
        }
        
        /// <summary>
        /// Collects every row under its key regardless of order, so keys A,A,B,A give A three items
        /// and B one.
        /// </summary>
        public static Dictionary<K, List<T>> ToDictionaryList<K, T>(DataTable t, int idKeyColumn, Func<DataRow, T> parser)
        {
            if (t.Rows.Count <= 0)
                return null;

            Dictionary<K, List<T>> pairs = new Dictionary<K, List<T>>();
            K lastKey = default(K);
            List<T> currentlist = null;
            foreach (DataRow row in t.Rows)
            {
                var key = (K)Convert.ChangeType(row[idKeyColumn], typeof(K));
                // The null check covers the first row, whose key may equal default(K), for example
                // 0, and would otherwise be added to a list that does not exist.
                if (currentlist == null || !Object.Equals(key, lastKey))
                {
                    // A key that comes back after other keys reuses its existing list through
                    // TryGetValue. The lookup only runs when the key changes from one row to the
                    // next.
                    if (!pairs.TryGetValue(key, out currentlist))
                    {
                        currentlist = new List<T>();
                        pairs.Add(key, currentlist);
                    }
                    lastKey = key;
                }

                currentlist.Add(parser(row));
            }

            return pairs;
        }
        
        
        
    }

}
