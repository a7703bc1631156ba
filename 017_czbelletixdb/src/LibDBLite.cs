/*
 * Runs SQL Server commands over one connection kept open per instance and returns the results in
 * several shapes: row counts, scalars, single-column lists, DataTable, DataSet, a lighter row list
 * and raw first rows. Every public query goes through ExecuteCommand, which opens the connection
 * on first use, applies the timeout, attaches any open transaction and binds parameters. It then
 * hands the command to a small per-method delegate that reads the result. Failures come out as
 * LibDBException. Transactions are begun and ended through LibDBLiteTransaction, which calls the
 * internal Transaction methods so that at most one is open per instance, and Disconnect rolls back
 * any transaction still open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace cz.belletix.db
{
    public class LibDBLite : ILibDB, IDisposable
    {
        /// <summary>
        /// Set once in the constructor from the caller's string after
        /// ApplicationNameGenerator.SetApplicationName has processed it; every Connect uses it.
        /// </summary>
        private string _connStr;
        /// <summary>
        /// Default command timeout in seconds, used whenever a call passes a timeout of zero or
        /// less; the constructor rejects values of zero or less, so a command never gets a
        /// non-positive timeout.
        /// </summary>
        private int _queryTimeout;

        /// <summary>
        /// Null until the first Connect or first query, and null again after Disconnect;
        /// EnsureConnection relies on null meaning not connected.
        /// </summary>
        private SqlConnection _connection;
        /// <summary>
        /// Open transaction attached to every command while set; only the Transaction methods below
        /// change it.
        /// </summary>
        private SqlTransaction _transaction;

        #region CONSTRUCTOR

        /// <summary>
        /// Only kept connections are supported, so keepConnection false throws. Nothing connects
        /// here; the first query or Connect opens the connection.
        /// </summary>
        public LibDBLite(string connStr, int queryTimeout = 45, bool keepConnection = true)
        {
            if (!keepConnection)
                throw new NotImplementedException("AdHoc connections are not implemented, use keepConnection");
            if (string.IsNullOrWhiteSpace(connStr))
                throw new ArgumentException("connStr is invalid");
            if (queryTimeout <= 0)
                throw new ArgumentException("queryTimeout is invalid");

            _connStr = ApplicationNameGenerator.SetApplicationName(connStr, false);
            _queryTimeout = queryTimeout;
        }

        #endregion

        #region CONNECTIONS

        public void Connect()
        {
            if (_connection != null) throw new InvalidOperationException("Connection is already created");

            _connection = new SqlConnection(_connStr);
            // On a failed Open the half-made connection is disposed and the field reset, so a
            // later Connect or query can try again instead of hitting the already-created check.
            try { _connection.Open(); }
            catch { _connection.Dispose(); _connection = null; throw; }
        }
        /// <summary>
        /// Order matters: Disconnect clears the field first, otherwise Connect would throw because
        /// a connection exists; any open transaction is rolled back on the way.
        /// </summary>
        public void Reconnect()
        {
            Disconnect();
            Connect();
        }
        public void Disconnect()
        {
            if (_connection == null) return;

            // The open transaction is rolled back and cleared first, so _transaction never refers
            // to a transaction of a disposed connection.
            if (_transaction != null) TransactionRollback();

            _connection.Dispose();
            _connection = null;
        }
        public void Dispose()
        {
            Disconnect();
        }

        #endregion

        #region NON-QUERIES

        /// <summary>
        /// The shorter overloads pass timeout -1, which ExecuteCommand replaces with the instance
        /// default.
        /// </summary>
        public int exeQuery(string sql)
        {
            return exeQuery(sql, null, -1);
        }
        public int exeQuery(string sql, LibDBParameterCollection param)
        {
            return exeQuery(sql, param, -1);
        }
        public int exeQuery(string sql, LibDBParameterCollection param, int timeout)
        {
            // Returns the affected-row count from ExecuteNonQuery.
            return ExecuteCommand(sql, (command => command.ExecuteNonQuery()), param, timeout);
        }

        #endregion

        #region PROCEDURES

        /// <summary>
        /// procedureName becomes CommandText and the delegate switches CommandType to
        /// StoredProcedure before executing; this call always uses the default timeout.
        /// </summary>
        public int exeProcedure(string procedureName, LibDBParameterCollection sqlParams)
        {
            return ExecuteCommand(procedureName,
                (command =>
                {
                    command.CommandType = CommandType.StoredProcedure;

                    return command.ExecuteNonQuery();
                }), sqlParams, -1);
        }

        #endregion

        #region SINGLE ROW QUERY

        public object getResult(string sql)
        {
            return getResult(sql, null, -1);
        }
        public object getResult(string sql, LibDBParameterCollection param)
        {
            return getResult(sql, param, -1);
        }
        public object getResult(string sql, LibDBParameterCollection param, int timeout)
        {
            // ExecuteScalar gives the first column of the first row, unconverted, so callers cast
            // it themselves.
            return ExecuteCommand(sql, (command => command.ExecuteScalar()), param, timeout);
        }

        /// <summary>
        /// Reads every row of a query that must return exactly one column; zero or several columns
        /// throw inside the delegate before any row is read, and ExecuteCommand wraps that with the
        /// SQL. An empty result gives an empty list.
        /// </summary>
        public List<object> getResults(string sql, LibDBParameterCollection param = null, int timeout = -1)
        {
            List<object> RunCommand(SqlCommand command)
            {
                using (var reader = command.ExecuteReader())
                {
                    var results = new List<object>();

                    if (reader.FieldCount <= 0) throw new InvalidOperationException("Select contains no column");
                    if (reader.FieldCount > 1) throw new InvalidOperationException("Select contains more than one column");

                    while (reader.Read())
                        results.Add(reader.GetValue(0));

                    return results;
                }
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }

        /// <summary>
        /// Same as the untyped version but reads each value with GetFieldValue&lt;T&gt;, so a value
        /// that cannot be read as T makes the read throw, which surfaces as LibDBException.
        /// </summary>
        public List<T> getResults<T>(string sql, LibDBParameterCollection param = null, int timeout = -1)
        {
            List<T> RunCommand(SqlCommand command)
            {
                using (var reader = command.ExecuteReader())
                {
                    var results = new List<T>();

                    if (reader.FieldCount <= 0) throw new InvalidOperationException("Select contains no column");
                    if (reader.FieldCount > 1) throw new InvalidOperationException("Select contains more than one column");

                    while (reader.Read())
                        results.Add(reader.GetFieldValue<T>(0));

                    return results;
                }
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }

        /// <summary>
        /// Hands each row to converter as an array of all column values plus the count GetValues
        /// filled; the caller decides how T is built from them.
        /// </summary>
        public List<T> getResults<T>(
            string sql,
            Func<object[], int, T> converter,
            LibDBParameterCollection param = null, int timeout = -1)
        {
            List<T> RunCommand(SqlCommand command)
            {
                using (var reader = command.ExecuteReader())
                {
                    var results = new List<T>();

                    if (reader.FieldCount <= 0) throw new InvalidOperationException("Select contains no column");

                    // One buffer is reused for every row, so converter receives the same array
                    // each time and must copy any values it keeps past its call.
                    var valueBuffer = new object[reader.FieldCount];

                    while (reader.Read())
                    {
                        var fieldCount = reader.GetValues(valueBuffer);
                        results.Add(converter(valueBuffer, fieldCount));
                    }

                    return results;
                }
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }

        #endregion

        #region LOW LEVEL DATA TABLE QUERIES

        public DataTable getDataTable(string sql)
        {
            return getDataTable(sql, null, -1);
        }
        public DataTable getDataTable(string sql, LibDBParameterCollection param)
        {
            return getDataTable(sql, param, -1);
        }
        /// <summary>
        /// Builds the table straight from a SqlDataReader through ReadDataTable rather than through
        /// a data adapter.
        /// </summary>
        public DataTable getDataTable(string sql, LibDBParameterCollection param, int timeout)
        {
            DataTable RunCommand(SqlCommand command)
            {
                using (var reader = command.ExecuteReader())
                    return ReadDataTable(reader);
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }
        /// <summary>
        /// Returns the column names plus each row as its own object array, with no DataTable types
        /// involved.
        /// </summary>
        public DataTableLite getDataTableLite(string sql, LibDBParameterCollection param = null, int timeout = -1)
        {
            DataTableLite RunCommand(SqlCommand command)
            {
                using (var reader = command.ExecuteReader())
                    return ReadDataTableLite(reader);
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }

        /// <summary>
        /// SqlDataAdapter.Fill turns every result set the SQL returns into a table of the DataSet;
        /// it finds the connection already opened by ExecuteCommand and leaves it open.
        /// </summary>
        public DataSet getDataSet(string sql, LibDBParameterCollection param = null, int timeout = -1)
        {
            DataSet RunCommand(SqlCommand command)
            {
                var sqlAdapter = new SqlDataAdapter();
                sqlAdapter.SelectCommand = command;

                return ReadDataSet(sqlAdapter);
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }

        #endregion

        #region SINGLE ROW QUERIES

        public DataTable getFirstRow(string sql)
        {
            return getFirstRow(sql, null, -1);
        }
        public DataTable getFirstRow(string sql, LibDBParameterCollection param)
        {
            return getFirstRow(sql, param, -1);
        }
        /// <summary>
        /// CommandBehavior.SingleRow asks for only the first row, so the table has the full column
        /// set and at most one row; no rows gives an empty table.
        /// </summary>
        public DataTable getFirstRow(string sql, LibDBParameterCollection param, int timeout)
        {
            DataTable RunCommand(SqlCommand command)
            {
                using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
                    return ReadDataTable(reader);
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }

        /// <summary>
        /// The array is sized to the column count; when no row comes back every element stays null,
        /// whereas a returned row holds DBNull.Value for SQL NULLs, which lets callers tell the two
        /// cases apart.
        /// </summary>
        public object[] getFirstRowRaw(string sql, LibDBParameterCollection param = null, int timeout = -1)
        {
            object[] RunCommand(SqlCommand command)
            {
                using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    object[] results = new object[reader.FieldCount];
                    if (reader.Read())
                        reader.GetValues(results);
                    return results;
                }
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }

        public DataTableLite getFirstRowLite(string sql, LibDBParameterCollection param = null, int timeout = -1)
        {
            DataTableLite RunCommand(SqlCommand command)
            {
                using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
                    return ReadDataTableLite(reader);
            }

            return ExecuteCommand(sql, RunCommand, param, timeout);
        }

        #endregion

        #region INTERNALS

        /// <summary>
        /// Opens the connection lazily; every query and TransactionCreate call this first.
        /// </summary>
        private void EnsureConnection()
        {
            if (_connection != null) return;

            Connect();
        }
        /// <summary>
        /// Shared runner for every query. Setup (connect, timeout, transaction, parameters) runs in
        /// the outer try and the delegate op in the inner one. Errors from op are wrapped with the
        /// SQL and parameters; setup errors such as a failed Open or a parameter conversion get the
        /// generic message. The LibDBException catch rethrows the inner wrapper unchanged so it is
        /// not wrapped twice. The command is disposed once op returns, so op must finish reading
        /// first.
        /// </summary>
        private T ExecuteCommand<T>(string sql, Func<SqlCommand, T> op, LibDBParameterCollection param, int timeout)
        {
            try
            {
                EnsureConnection();

                using (var command = _connection.CreateCommand())
                {
                    // set up command
                    command.CommandTimeout = timeout > 0 ? timeout : _queryTimeout; // if method-level timeout is not set, use class-level timeout
                    // Null when no transaction is open; when one is, SqlClient requires commands
                    // on that connection to carry it.
                    command.Transaction = _transaction;
                    command.CommandText = sql;
                    if (param != null) param.SaveToDbParameterCollection(command.Parameters);

                    // execute query
                    try
                    {
                        return op(command);
                    }
                    catch (Exception ex)
                    {
                        throw new LibDBException(sql, param, "Error executing command", ex);
                    }
                }
            }
            catch (LibDBException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new LibDBException("Error processing query", ex);
            }
        }

        private DataSet ReadDataSet(SqlDataAdapter sqlAdapter)
        {
            DataSet data = new DataSet();
            // Fill adds one table per result set the command returns.
            sqlAdapter.Fill(data);
            return data;
        }
        private DataTable ReadDataTable(SqlDataReader reader)
        {
            var dt = new DataTable();

            for (int pos = 0; pos < reader.FieldCount; pos++)
            {
                string name = reader.GetName(pos);
                // A repeated name (a join selecting both tables' id) gets a number, id1, id2, ...
                // as SqlDataAdapter.Fill names it, since a DataTable holds each name once.
                for (int i = 1; dt.Columns.Contains(name); i++) name = reader.GetName(pos) + i;
                var type = reader.GetFieldType(pos);

                dt.Columns.Add(name, type);
            }

            // One buffer serves all rows; DataRowCollection.Add copies the values into a new row,
            // so reuse carries nothing between rows.
            var values = new object[reader.FieldCount];
            while (reader.Read())
            {
                reader.GetValues(values);

                dt.Rows.Add(values);
            }

            return dt;
        }
        private DataTableLite ReadDataTableLite(SqlDataReader reader)
        {
            var lt = new DataTableLite();
            // Only names are taken, not column types, so callers get each value's own runtime
            // type.
            lt.ColumnNames = new string[reader.FieldCount];
            for (int pos = 0; pos < lt.ColumnNames.Length; pos++)
                lt.ColumnNames[pos] = reader.GetName(pos);

            while (reader.Read())
                lt.AppendRow(reader);

            return lt;
        }

        /// <summary>
        /// The returned object begins the transaction in its constructor; disposing it without
        /// Commit rolls back. A second call while one is open throws.
        /// </summary>
        public ILibDBTransaction CreateTransaction()
        {
            return new LibDBLiteTransaction(this);
        }
        internal void TransactionCreate()
        {
            if (_transaction != null) throw new InvalidOperationException("Transaction is already opened");

            EnsureConnection();
            // ReadCommitted isolation on the kept connection; EnsureConnection before it lets a
            // transaction be the first thing done on a fresh instance.
            _transaction = _connection.BeginTransaction(IsolationLevel.ReadCommitted);
        }
        internal void TransactionRollback()
        {
            if (_transaction == null) throw new InvalidOperationException("Transaction is not open");

            // finally clears the field even when Rollback throws, so the instance can start a new
            // transaction afterwards.
            try { _transaction.Rollback(); }
            finally { _transaction.Dispose(); _transaction = null; }
        }
        internal void TransactionCommit()
        {
            if (_transaction == null) throw new InvalidOperationException("Transaction is not open");

            // As with rollback, the field is reset even after a failed Commit.
            try { _transaction.Commit(); }
            finally { _transaction.Dispose(); _transaction = null; }
        }

        #endregion
    }

    /// <summary>
    /// Scope for one transaction: created by CreateTransaction, it holds the database until Commit
    /// or Dispose ends it, after which _db is null, further Dispose calls do nothing and Commit
    /// throws.
    /// </summary>
    public class LibDBLiteTransaction : ILibDBTransaction, IDisposable
    {
        private LibDBLite _db;

        internal LibDBLiteTransaction(LibDBLite db)
        {
            _db = db;
            _db.TransactionCreate();
        }

        public void Commit()
        {
            if (_db == null) throw new InvalidOperationException("Transaction is closed already");

            _db.TransactionCommit();
            _db = null;
        }
        public void Dispose()
        {
            if (_db == null) return; // already closed

            // Dispose without a prior Commit rolls back, so a using block left early or by an
            // exception undoes its work.
            _db.TransactionRollback();
            _db = null;
        }
    }

    /// <summary>
    /// ColumnNames must be set before any AppendRow, since AppendRow sizes each row array from it;
    /// the reader code sets it first.
    /// </summary>
    public class DataTableLite
    {
        public string[] ColumnNames { get; internal set; }
        public List<object[]> Rows { get; private set; }

        internal DataTableLite()
        {
            Rows = new List<object[]>();
        }

        internal void AppendRow(SqlDataReader reader)
        {
            // A fresh array per row, unlike the buffer reused in the converter overload of
            // getResults, so Rows entries are independent.
            var values = new object[ColumnNames.Length];
            reader.GetValues(values);

            Rows.Add(values);
        }
    }
}
