/*
 * Helpers that turn values attached to exceptions or requests into strings and flat key/value
 * bags, convert primitive values to byte arrays, and read typed values from appSettings.
 * DataToString is the single formatting rule: the dictionary and name/value conversions route
 * every key and value through it. Nested collections are flattened one level into indexed names.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Specialized;

namespace cz.GarviZo.Error.Core.Tools
{
    public static class ConversionHelper
    {
        /// <summary>
        /// Null and DBNull give null, and a Type gives its short Name, such as String for
        /// System.String. Tables and data sets give a summary of their shape, not their rows;
        /// anything else uses Convert.ToString.
        /// </summary>
        public static string DataToString(object data)
        {
            if (data == null || data == DBNull.Value)
                return null;

            // this cases are ordered by probably ocurrence
            var str = data as string;
            if (str != null)
                return str;

            var valueDescriptor = data as IExceptionDataValueDescriptor;
            if (valueDescriptor != null)
                return valueDescriptor.getValueDescriptor();

            var type = data as Type;
            if (type != null)
                return type.Name;

            var dataTable = data as DataTable;
            if (dataTable != null)
                return TableToString(dataTable);

            var dataSet = data as DataSet;
            if (dataSet != null)
                return DataSetToString(dataSet);

            return Convert.ToString(data);
        }

        /// <summary>
        /// Table summaries are joined in order; no tables give an empty string.
        /// </summary>
        private static string DataSetToString(DataSet dataSet)
        {
            if (dataSet == null || dataSet.Tables.Count <= 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            foreach (DataTable table in dataSet.Tables)
                sb.Append(TableToString(table));

            return sb.ToString();
        }

        /// <summary>
        /// Example: table Orders with columns Id and Name and 3 rows gives "Table name: Orders",
        /// "Column names: Id  Name  " and "Record count: 6" on separate lines, the count being rows
        /// times columns. No columns gives an empty string.
        /// </summary>
        private static string TableToString(DataTable table)
        {
            if (table == null || table.Columns.Count <= 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append("Table name: "+table.TableName+"\n");
            sb.Append("Column names: ");

            foreach (DataColumn column in table.Columns)
                sb.Append(column.ColumnName + "  ");

            sb.AppendLine(string.Format("\nRecord count: {0}", table.Rows.Count * table.Columns.Count));

            return sb.ToString();
        }

        /// <summary>
        /// Returns null, not an empty array, for a null or empty dictionary. Values marked
        /// IErrorModuleSkip are recorded as Skipped and not read further.
        /// </summary>
        public static StringKeyValueBag[] DictToKeyValueBagArray(IDictionary dict)
        {
            if (dict == null || dict.Count <= 0)
                return null;

            ICollection keyColl = dict.Keys;
            List<StringKeyValueBag> result = new List<StringKeyValueBag>();

            foreach (var key in keyColl)
            {
                var keyStr = DataToString(key);

                if (dict[key] is IErrorModuleSkip)
                {
                    result.Add(new StringKeyValueBag(keyStr, "Skipped"));
                    continue;
                }

                // Example: key ids with value int[] {5, 7} becomes ids.$[0] = 5 and ids.$[1] = 7;
                // an empty inner collection adds nothing, so its key disappears from the result.
                if (!HandleInnerCollection(dict[key], result, keyStr))
                {
                    // everything else, add it to collection normally 
                    result.Add(new StringKeyValueBag(keyStr, DataToString(dict[key])));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns true when obj was a dictionary or collection and its items were added; strings
        /// are neither, so they stay whole. Inner values go through DataToString, so a collection
        /// nested two levels deep becomes one Convert.ToString entry.
        /// </summary>
        private static bool HandleInnerCollection(object obj, List<StringKeyValueBag> result, string objectName)
        {
            if (obj == null)
                return false;

            var innerDict = obj as IDictionary;
            if (innerDict != null)
            {
                foreach (var innerKey in innerDict.Keys)
                {
                    var innerKeyStr = DataToString(innerKey);
                    var innerObjectName = objectName +".$["+innerKeyStr+"]";
                    result.Add(new StringKeyValueBag(innerObjectName, DataToString(innerDict[innerKey])));
                }
                return true;
            }

            var innerColl = obj as ICollection;
            if (innerColl == null)
            {
                return false;
            }

            int i = 0;
            foreach (var innerObj in innerColl)
            {
                var innerObjectName = string.Format("{0}.$[{1}]", objectName, i++);
                result.Add(new StringKeyValueBag(innerObjectName, DataToString(innerObj)));
            }

            return true;
        }

        /// <summary>
        /// A null collection throws, and one with no keys returns null. A key holding several
        /// values yields one entry with them joined by commas, as the NameValueCollection indexer
        /// returns them.
        /// </summary>
        public static StringKeyValueBag[] NameValueCollToKeyValue(NameValueCollection nameValue)
        {
            if (nameValue == null)
                throw new ArgumentNullException("nameValue cannot convert null NameValueCollection");

            string[] keys = nameValue.AllKeys;
            if (keys.Length < 1)
                return null;

            StringKeyValueBag[] result = new StringKeyValueBag[keys.Length];

            int i = 0;
            foreach (var key in keys)
            {
                result[i] = new StringKeyValueBag(key, DataToString(nameValue[key]));
                i++;
            }

            return result;
        }

        /// <summary>
        /// Numbers, bool and char use BitConverter in the machine's byte order, so int 1 gives {1,
        /// 0, 0, 0} on little-endian hardware. A byte array is returned as the same instance;
        /// unlisted types such as decimal throw NotImplementedException.
        /// </summary>
        public static byte[] ConvertToByteArray(object val)
        {
            if (val == null)
                return null;

            if (val is string) return Encoding.UTF8.GetBytes((string)val);
            if (val is byte) return new byte[] { (byte)val };
            if (val is bool) return BitConverter.GetBytes((bool)val);
            if (val is char) return BitConverter.GetBytes((char)val);
            if (val is short) return BitConverter.GetBytes((short)val);
            if (val is ushort) return BitConverter.GetBytes((ushort)val);
            if (val is int) return BitConverter.GetBytes((int)val);
            if (val is uint) return BitConverter.GetBytes((uint)val);
            if (val is long) return BitConverter.GetBytes((long)val);
            if (val is ulong) return BitConverter.GetBytes((ulong)val);
            if (val is double) return BitConverter.GetBytes((double)val);
            if (val is float) return BitConverter.GetBytes((float)val);

            byte[] b = val as byte[];
            if (b != null) return b;

            throw new NotImplementedException("Missing conversion for " + val.GetType().FullName);
        }

        /// <summary>
        /// A blank or missing key throws ConfigurationErrorsException. Conversion uses
        /// Convert.ChangeType with the current culture, and any conversion failure is rethrown as
        /// ConfigurationErrorsException naming the key.
        /// </summary>
        public static T ParseAppSettingsElement<T>(string key)
        {
            string val = ConfigurationManager.AppSettings[key];

            if (string.IsNullOrWhiteSpace(val))
                throw new ConfigurationErrorsException(key + " is not present");

            try
            {
                return (T)Convert.ChangeType(val, typeof(T));
            }
            catch
            {
                throw new ConfigurationErrorsException(key + " has invalid format");
            }
        }

        /// <summary>
        /// Same rules without throwing: it returns false, with default(T) in result, when the key
        /// is blank, missing or not convertible.
        /// </summary>
        public static bool TryParseAppSettingsElement<T>(string key, out T result)
        {
            result = default(T);
            string val = ConfigurationManager.AppSettings[key];

            if (string.IsNullOrWhiteSpace(val))
                return false;

            try
            {
                result = (T)Convert.ChangeType(val, typeof(T));
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
