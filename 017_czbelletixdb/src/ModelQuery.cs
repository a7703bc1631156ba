/*
 * Pairs a SQL query and its parameters with a delegate that turns one DataRow into a T; the
 * constructors validate and store them, and FillModel applies the delegate to a row.
 */
using System;
using System.Data;

namespace cz.belletix.db
{
    public class ModelQuery<T> : IModelQuery<T>
    {
        private Func<DataRow, T> _fill;

        public ModelQuery(string sql, Func<DataRow,T> fill)
        {
            Initialize(sql, null, fill);
        }
        public ModelQuery(string sql, LibDBParameterCollection param, Func<DataRow, T> fill)
        {
            Initialize(sql, param, fill);
        }

        public Query Query
        {
            get;
            private set;
        }

        /// <summary>
        /// Null or empty SQL throws ArgumentNullException, as does a null fill; param may be null.
        /// </summary>
        private void Initialize(string sql, LibDBParameterCollection param, Func<DataRow, T> fill)
        {
            if (string.IsNullOrEmpty(sql))
                throw new ArgumentNullException(nameof(sql));
            if (fill == null)
                throw new ArgumentNullException(nameof(fill));

            _fill = fill;

            Query = new Query()
            {
                Sql = sql,
                Params = param
            };
        }

        public T FillModel(DataRow row)
        {
            return _fill(row);
        }
    }
}
