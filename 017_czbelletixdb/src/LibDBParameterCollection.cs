/*
 * Collects named SQL parameters with value, direction and optional SqlDbType or UDT type name,
 * then copies them into a SqlParameterCollection when LibDBLite builds a command. The Add helpers
 * turn null into DBNull.Value, and some map zero IDs or empty strings to NULL. Inserts and sets
 * through List pass OnValidate, which accepts only Parameter values, rejects ReturnValue direction
 * and notes any output parameter. SaveToDbParameterCollection converts ulong values and
 * ulong-based enums to long before AddWithValue, and ToString renders name and value pairs,
 * optionally shortened, for logs and traces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;

namespace cz.belletix.db
{
    public class LibDBParameterCollection : CollectionBase
    {
        /// <summary>
        /// Becomes true once an Output or InputOutput parameter passes OnValidate; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool existsReturnParam { get; private set; }

        /// <summary>
        /// Value type: List stores a boxed copy, so fields such as type or udtTypeName must be set
        /// before adding, as the Add overloads do; changing a local copy afterwards does not touch
        /// the stored one.
        /// </summary>
        public struct Parameter
        {
            /// <summary>
            /// Defaults to Input with no explicit type; _type Variant only matters once typeSet is
            /// true.
            /// </summary>
            public Parameter(string pName, object pValue)
            {
                name = pName;
                value = pValue;
                direction = ParameterDirection.Input;

                typeSet = false;
                _type = SqlDbType.Variant;

                udtTypeName = null;
            }
            public Parameter(string pName, object pValue, ParameterDirection pDirection)
                : this(pName, pValue)
            {
                direction = pDirection;
            }

            public string name;
            public object value;
            public string udtTypeName;
            public ParameterDirection direction;

            /// <summary>
            /// Setting type also sets typeSet, which is what makes AddParameterMSSQL override the
            /// SqlDbType that AddWithValue inferred from the value.
            /// </summary>
            SqlDbType _type; public SqlDbType type { get { return _type; } set { _type = value; typeSet = true; } }
            public bool typeSet { get; private set; }
        }

        public LibDBParameterCollection()
        { }
        public LibDBParameterCollection(string name, object value)
        {
            Add(name, value);
        }

        #region ADD
        
        /// <summary>
        /// Returns the name it was given; a null value is stored as DBNull.Value so the parameter
        /// is sent as SQL NULL.
        /// </summary>
        public string Add(string name, object value, ParameterDirection direction)
        {
            List.Add(new Parameter(name, value ?? DBNull.Value, direction));
            
            return name;
        }

        public string Add(string name, object value, SqlDbType type)
        {
            Parameter par = new Parameter(name, value ?? DBNull.Value);
            par.type = type;
            List.Add(par);
            return name;
        }

        public string Add(string name, object value, ParameterDirection direction, string udtTypeName)
        {
            Parameter par = new Parameter(name, value ?? DBNull.Value, direction);
            par.udtTypeName = udtTypeName;
            List.Add(par);
            return name;
        }
        public string Add(string name, object value, ParameterDirection direction, SqlDbType sqlType)
        {
            Parameter par = new Parameter(name, value ?? DBNull.Value, direction);
            par.type = sqlType;
            List.Add(par);
            return name;
        }

        public string Add(string name, object value)
        {
            return Add(name, value, ParameterDirection.Input);
        }
        public void Add(Parameter p)
        {
            List.Add(p);
        }
        /// <summary>
        /// Goes through InnerList rather than List, so OnValidate does not run for these items: no
        /// type or direction check, and existsReturnParam is not updated.
        /// </summary>
        public void AddRange(Parameter[] p)
        {
            InnerList.AddRange(p);
        }

        public string AddID(string name, int value)
        {
            if (value > 0) { return Add(name, value); }
            else { return AddNull(name); }
        }
        public string AddStringNullable(string name, string value)
        {
            // Only null and the empty string become NULL; a string of spaces is sent as is.
            if (!string.IsNullOrEmpty(value)) { return Add(name, value); }
            else { return AddNull(name); }
        }
        public string AddID(string name, long value)
        {
            if (value > 0) { return Add(name, value); }
            else { return AddNull(name); }
        }

        public string AddNull(string name)
        {
            List.Add(new Parameter(name, DBNull.Value));
            return name;
        }
        public string AddNull(string name, ParameterDirection direction)
        {
            List.Add(new Parameter(name, DBNull.Value, direction));
            return name;
        }
        public string AddNull(string name, SqlDbType type, ParameterDirection direction)
        {
            Parameter p = new Parameter(name, DBNull.Value, direction);
            p.type = type;
            List.Add(p);
            return name;
        }

        #endregion

        /// <summary>
        /// A parameter found by case-insensitive name is overwritten in place through the indexer,
        /// which runs OnValidate; otherwise it is appended, or with addIfNotExists false an
        /// ArgumentException is thrown.
        /// </summary>
        public void Replace(Parameter p, bool addIfNotExists = true)
        {
            int pos = getParameterIndex(p.name);
            if (pos < 0)
            {
                if (!addIfNotExists)
                    throw new ArgumentException("Parameter [" + p.name + "] is not found");

                Add(p);
                return;
            }

            this[pos] = p;
        }

        public Parameter this[int index]
        {
            get
            {
                if (index < 0 || index >= List.Count) throw new ArgumentOutOfRangeException("index");
                return (Parameter)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
        public Parameter this[string name]
        {
            get
            {
                int ind = getParameterIndex(name);
                if (ind < 0) throw new ArgumentException("Parametr neni obsazen v teto kolekci. Parametr: " + name);

                return (Parameter)List[ind];
            }
        }
        private int getParameterIndex(string name)
        {
            for (int cnt = 0; cnt < List.Count; cnt++)
            {
                if (((Parameter)List[cnt]).name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    return cnt;
            }

            return -1;
        }

        /// <summary>
        /// CollectionBase calls this for inserts and sets through List before the item is stored,
        /// so a throw here leaves the collection unchanged.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (value == null) throw new ArgumentNullException("value", "Do kolekce neni mozne vkladat null");
            if (!(value is Parameter)) throw new ArgumentException("Do kolekce je mozne vlozit pouze strukturu typu Parameter, byla vlozena instance: " + value.GetType().ToString(), "value");

            base.OnValidate(value);

            Parameter p = (Parameter)value;
            if (p.direction == ParameterDirection.InputOutput || p.direction == ParameterDirection.Output)
            {
                existsReturnParam = true;
            }
            else if (p.direction == ParameterDirection.ReturnValue)
            {
                throw new ArgumentException("Nelze vlozit parametr s typem ReturnValue", p.name);
            }
        }

        #region Internal Methods

        /// <summary>
        /// Only SqlParameterCollection targets are handled; any other collection throws
        /// NotImplementedException. Each Parameter is re-typed as a copy, so the stored values stay
        /// as added.
        /// </summary>
        public void SaveToDbParameterCollection(System.Data.Common.DbParameterCollection target)
        {
            bool mssqlConn = target is System.Data.SqlClient.SqlParameterCollection;

            if (!mssqlConn)
            {
                throw new NotImplementedException("FireBird neni implementovan");
            }
            else
            {
                for (int cnt = 0; cnt < List.Count; cnt++)
                {
                    Parameter par = (Parameter)List[cnt];
                    par = ReTypeValue(par);

                    AddParameterMSSQL(par, (System.Data.SqlClient.SqlParameterCollection)target);
                }
            }
        }
        
        // workaround pro konverzi neznamych typu
        private Parameter ReTypeValue(Parameter par)
        {
            // value must be non-null here; the name/value Add overloads store DBNull.Value for
            // null. Example: 42UL becomes 42L, and an enum whose underlying type is ulong is
            // converted the same way; a ulong above long.MaxValue makes Convert.ChangeType throw
            // OverflowException, which ExecuteCommand reports as LibDBException. Enums over other
            // types pass through unchanged.
            var type = par.value.GetType();

            // workaround pro ulong, ktery MSSQL neumi
            if (type == typeof(UInt64))
            {
                // variant !!!
                par.value = Convert.ChangeType(par.value, typeof(Int64));
            }

            // jedna se o ENUM
            if (type.IsEnum)
            {
                // nalezeni underlyging type
                var underType = Enum.GetUnderlyingType(type);

                // reconvert
                if (underType == typeof(UInt64))
                {
                    // variant
                    par.value = Convert.ChangeType(par.value, typeof(Int64)); // je mozne overit pomoci Convert.CanChangeType
                }
            }

            return par;
        }

        /// <summary>
        /// AddWithValue infers the SqlDbType from the value; an explicit type on the Parameter then
        /// overrides it, and UdtTypeName is set only when given.
        /// </summary>
        private void AddParameterMSSQL(Parameter par, SqlParameterCollection collection)
        {
            SqlParameter newParam = collection.AddWithValue(par.name, par.value);
            newParam.Direction = par.direction;

            if (par.typeSet)
            {
                newParam.SqlDbType = par.type;
            }

            if (!string.IsNullOrEmpty(par.udtTypeName))
            {
                newParam.UdtTypeName = par.udtTypeName;
            }
        }
        #endregion

        public override string ToString()
        {
            return ToString(false);
        }
        /// <summary>
        /// With limitComplexTypes, strings are cut to their first 100 characters and byte arrays
        /// print only their length, e.g. a 5000-byte array shows size 5000; otherwise every value
        /// is formatted in full. Each pair is written as name = [value]; followed by a space.
        /// </summary>
        public string ToString(bool limitComplexTypes)
        {
            string ReduceStringSize(string stringToReduce)
            {
                int charsToTake = 100;

                if (stringToReduce == null) { return null; }

                if (stringToReduce.Length > charsToTake)
                {
                    return stringToReduce.Substring(0, charsToTake);
                }
                return stringToReduce;
            }

            StringBuilder sb = new StringBuilder();
            if (!limitComplexTypes)
            {
                for (int cnt = 0; cnt < List.Count; cnt++)
                {
                    Parameter p = (Parameter)List[cnt];
                    sb.AppendFormat("{0} = [{1}]; ", p.name, p.value);
                }
            }
            else
            {
                for (int cnt = 0; cnt < List.Count; cnt++)
                {
                    Parameter p = (Parameter)List[cnt];

                    switch (p.value)
                    {
                        case string str:
                            {
                                sb.AppendFormat("{0} = [{1}]; ", p.name, ReduceStringSize(str));
                                break;
                            }
                        case byte[] binData:
                            {
                                sb.AppendFormat("{0} = [binary data of size \"{1}\" omitted]; ", p.name, binData.Length);
                                break;
                            }
                        default:
                            {
                                sb.AppendFormat("{0} = [{1}]; ", p.name, p.value);
                                break;
                            }
                    }
                }
            }

            return sb.ToString();
        }
    }
}
