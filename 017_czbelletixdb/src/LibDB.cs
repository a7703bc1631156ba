/*
 * Wraps ADO.NET access to SQL Server (through SqlClient) or to an OLE DB source behind one object.
 * The object opens a connection on demand and runs text commands, stored procedures, scalar
 * queries and DataSet or DataTable fills, wrapping failures in LibDBException. Outside a
 * transaction, each query method opens a connection if none is held and closes it in its finally
 * block, so every call runs on its own connection. After transBegin, the connection and
 * DbTransaction stay in fields and every command is enlisted in them; they are released only by
 * transCommit, transRollback or Dispose. The first text query after a transBegin with non-Normal
 * priority is prefixed with a SET DEADLOCK_PRIORITY statement, and each query method reports
 * start, success or failure to the current LibDBWebTrace when one exists.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Configuration;

namespace cz.belletix.db
{
    public class LibDB : ILibDB, IDisposable
    {
        #region public enums
        /// <summary>
        /// MSSQL uses SqlClient, OleDb the OLE DB provider named in the connection string. CheckDBType
        /// and every factory method reject any other value.
        /// </summary>
        public enum LibDBDatabaseTypes
        {
            MSSQL,
            OleDb
        }
        /// <summary>
        /// Set only by the transaction methods and ForceCloseTransaction; read only in the
        /// exception texts of transBegin, transCommit and transRollback.
        /// </summary>
        public enum eTransactionState
        {
            NotCreated = 0,
            Opened = 1,
            Commited = 2,
            RolledBack = 3
        }
        #endregion

        #region dynamic properties
        /// <summary>
        /// Null whenever no call is running and no transaction is open; the query methods create it
        /// lazily through getNewConnection, and CloseConnection resets it to null.
        /// </summary>
        private DbConnection _connection = null;
        /// <summary>
        /// Non-null exactly while a transaction is open; transIsOpen and every "close only if no
        /// transaction" check in the query methods test this field.
        /// </summary>
        private DbTransaction _transaction = null;
        private LibDBDatabaseTypes _dbType = LibDBDatabaseTypes.MSSQL;
        private eTransactionState _lastTransactionState = eTransactionState.NotCreated;
        #endregion

        #region static properties and methods
        public static bool WebRequestTracingEnabled { get; set; }
        #endregion

        #region common properties and methods
        /// <summary>
        /// Read when transBegin starts a transaction, so a change affects only transactions begun
        /// afterwards.
        /// </summary>
        public System.Data.IsolationLevel transactionIsolationLevel = System.Data.IsolationLevel.ReadCommitted;
        /// <summary>
        /// Definuje zda se ma generovat vyjimka, kdyz je zavolana metoda transBegin() nebo transCommit(), ale transakce je jiz 
        /// otevrena nebo zavrena
        /// </summary>
        public bool checkTransactionCalling = true;
        /// <summary>
        /// Set by transBegin; getDeadlockString turns it into the numeric value of the SET
        /// DEADLOCK_PRIORITY statement.
        /// </summary>
        private eTransDeadlockPriority _TransDeadlockPriority = eTransDeadlockPriority.Normal;
        /// <summary>
        /// Raised by transBegin for non-Normal priorities and cleared by getDeadlockString, so the
        /// SET statement is sent once per transaction, with the first text query.
        /// </summary>
        private bool _IsFirstQueryInTrans = false;

        private string _connectionString = String.Empty;
        /// <summary>
        /// Command timeout in seconds, applied by getCommand to each new command. It is separate
        /// from the Connect Timeout that the constructors write into the connection string, which
        /// defaults to 15.
        /// </summary>
        private int _timeout = 30;

        public int TimeOut
        {
            get
            {
                return this._timeout;
            }
            set
            {
                this._timeout = value;
            }
        }

        /// <summary>
        /// Vytvori Objekt pro praci s databazi
        /// </summary>
        /// <param name="dbType">Typ databaze</param>
        public LibDB(LibDBDatabaseTypes dbType)
            : this(dbType, 15)
        { }

        /// <summary>
        /// Vytvori Objekt pro praci s databazi
        /// </summary>
        /// <param name="dbType">Typ databaze</param>
        /// <param name="timeout">Timeout pro select v databazi</param>
        public LibDB(LibDBDatabaseTypes dbType, int timeout)
        {
            // Runs before any configuration is read, so an enum value outside the two members
            // fails before the AppSettings lookups.
            CheckDBType(dbType);
            this._dbType = dbType;

            // getConnectionString builds a string only for MSSQL, so an OleDb instance created
            // through this constructor ends in NotImplementedException, which the catch below
            // wraps.
            try
            {
                string userName = this.getAppConfigValueOrException("dbUserName");
                string userPassword = this.getAppConfigValueOrException("dbUserPassword");
                string hostUrl = this.getAppConfigValueOrException("dbHostUrl");
                string dbName = this.getAppConfigValueOrException("dbDatabaseName");
                // The failover host is optional; null or blank leaves the Failover Partner part
                // out of the string.
                string failoverHostUrl = System.Configuration.ConfigurationManager.AppSettings["dbFailoverHostUrl"];

                _connectionString = getConnectionString(this._dbType, userName, userPassword, hostUrl, failoverHostUrl, dbName, timeout);
            }
            catch (Exception ex)
            {
                // Every failure here, including a missing key reported as
                // ConfigurationErrorsException, reaches the caller as LibDBException with the
                // original as inner exception.
                throw new LibDBException("Nastala chyba pri cteni dat z AppSettings", ex);
            }
        }

        /// <summary>
        /// A value that is null, empty or whitespace only counts as missing and throws with the key
        /// name in the message.
        /// </summary>
        private string getAppConfigValueOrException(string name)
        {
            string value = System.Configuration.ConfigurationManager.AppSettings[name];
            if (String.IsNullOrWhiteSpace(value))
                throw new ConfigurationErrorsException("Missing " + name);

            return value;
        }

        /// <summary>
        /// Without an explicit timeout, the Connect Timeout in the built string is 15 seconds; the
        /// failover host defaults to none.
        /// </summary>
        public LibDB(LibDBDatabaseTypes dbType, String databaseName, String userName, String userPassword, string hostUrl, string failoverHostUrl = null)
            : this(dbType, databaseName, userName, userPassword, hostUrl, failoverHostUrl, 15)
        { }

        public LibDB(LibDBDatabaseTypes dbType, String databaseName, String userName, String userPassword, string hostUrl, int timeout)
            : this(dbType, databaseName, userName, userPassword, hostUrl, null, timeout)
        { }

        public LibDB(LibDBDatabaseTypes dbType, String databaseName, String userName, String userPassword, string hostUrl, string failoverHostUrl, int timeout)
        {
            CheckDBType(dbType);

            this._dbType = dbType;

            _connectionString = getConnectionString(this._dbType, userName, userPassword, hostUrl, failoverHostUrl, databaseName, timeout);
        }

        /// <summary>
        /// The given string is passed through ApplicationNameGenerator.SetApplicationName and then
        /// stored. This is the only constructor that does not go through getConnectionString, so it
        /// is the route by which an OleDb instance gets a connection string.
        /// </summary>
        public LibDB(LibDBDatabaseTypes dbType, string connectionString)
        {
            CheckDBType(dbType);
            this._connectionString = ApplicationNameGenerator.SetApplicationName(connectionString, false);
            this._dbType = dbType;
        }

        /// <summary>
        /// Both enum members pass; the default branch fires only for an integer cast to
        /// LibDBDatabaseTypes that matches neither member.
        /// </summary>
        private void CheckDBType(LibDBDatabaseTypes dbType)
        {
            switch (dbType)
            {
                case LibDBDatabaseTypes.MSSQL:
                case LibDBDatabaseTypes.OleDb:
                    break;
                default:
                    throw new System.NotImplementedException("Database type: " + dbType.ToString());
            }
        }

        /// <summary>
        /// Reports Closed when no connection is held. Outside a transaction this is the usual state
        /// between calls, because each query method closes its connection in its finally block.
        /// </summary>
        public System.Data.ConnectionState ConnectionState
        {
            get
            {
                if (this._connection == null)
                {
                    return System.Data.ConnectionState.Closed;
                }
                else
                {
                    return this._connection.State;
                }
            }
        }

        public LibDBDatabaseTypes DatabaseType
        {
            get
            {
                return this._dbType;
            }
        }

        /// <summary>
        /// The surrounding spaces let the fragment be concatenated directly between other SQL
        /// tokens.
        /// </summary>
        public String getSYSDATE()
        {
            return " current_timestamp ";
        }

        /// <summary>
        /// Both arguments are inserted as text, def through its ToString, so getNVL("price", 0)
        /// gives " isnull(price, 0) ". A string default must already carry its own quotes.
        /// </summary>
        public String getNVL(String param, object def)
        {
            return String.Format(" isnull({0}, {1}) ", param, def);
        }

        public String ConnectionString
        {
            get
            {
                return this._connectionString;
            }
        }

        /// <summary>
        /// Builds a SqlClient connection string that uses the DBMSSOCN (TCP/IP) network library and
        /// takes its Application Name from ApplicationNameGenerator. With failover host "host2",
        /// the text ";Failover Partner=host2" is appended. Any other type throws
        /// NotImplementedException.
        /// </summary>
        public static String getConnectionString(LibDBDatabaseTypes dbType, String userName, String userPassword, string hostUrl, string failoverHostUrl, String databaseName, int timeout)
        {
            string retval = "";
            switch (dbType)
            {
                case LibDBDatabaseTypes.MSSQL:
                    retval = String.Format(@"Network Library=DBMSSOCN;Data Source={0};Initial Catalog={1};User ID={2};Password={3};Connect Timeout={4};Application Name={5}",
                        hostUrl, databaseName, userName, userPassword, timeout, ApplicationNameGenerator.getApplicationName());
                    if (!string.IsNullOrWhiteSpace(failoverHostUrl))
                        retval += ";Failover Partner=" + failoverHostUrl;
                    break;
                default:
                    throw new System.NotImplementedException("Invalid database type: " + dbType.ToString());
            }

            return retval;
        }

        /// <summary>
        /// Returns an already opened connection of the class matching _dbType. Any failure in
        /// construction or Open becomes LibDBConnectionException carrying the connection string;
        /// the query methods call this before their try blocks, so that exception reaches their
        /// callers unwrapped and no trace is started.
        /// </summary>
        private DbConnection getNewConnection()
        {
            try
            {
                DbConnection retval = null;
                switch (this._dbType)
                {
                    case LibDBDatabaseTypes.MSSQL:
                        retval = new SqlConnection(this._connectionString);
                        break;
                    case LibDBDatabaseTypes.OleDb:
                        retval = new System.Data.OleDb.OleDbConnection(this._connectionString);
                        break;
                    default:
                        throw new System.NotImplementedException("Database type: " + this._dbType.ToString());
                }

                retval.Open();
                return retval;
            }
            catch (Exception ex)
            {
                throw new LibDBConnectionException(_connectionString, ex);
            }
        }

        /// <summary>
        /// Builds a command without text for exeProcedure; the cast to SqlConnection relies on
        /// getNewConnection having created a connection of the same _dbType.
        /// </summary>
        private DbCommand getCommand(DbConnection conn)
        {
            DbCommand retval = null;

            switch (this._dbType)
            {
                case LibDBDatabaseTypes.MSSQL:
                    retval = new SqlCommand();
                    retval.Connection = (SqlConnection)conn;
                    retval.CommandTimeout = this._timeout;
                    return retval;
                case LibDBDatabaseTypes.OleDb:
                    retval = new System.Data.OleDb.OleDbCommand();
                    retval.Connection = conn;
                    retval.CommandTimeout = this._timeout;
                    return retval;
                default:
                    throw new System.NotImplementedException("Neznamy typ databaze: " + this._dbType.ToString());
            }
        }

        private DbCommand getCommand(String sql, DbConnection conn)
        {
            DbCommand retval = null;

            switch (this._dbType)
            {
                case LibDBDatabaseTypes.MSSQL:
                    retval = new SqlCommand(sql, (SqlConnection)conn);
                    break;
                case LibDBDatabaseTypes.OleDb:
                    retval = new System.Data.OleDb.OleDbCommand(sql, (System.Data.OleDb.OleDbConnection)conn);
                    break;
                default:
                    throw new System.NotImplementedException("Neznamy typ databaze: " + this._dbType.ToString());
            }

            // _timeout is read when the command is created, so setting TimeOut changes only
            // commands built afterwards.
            retval.CommandTimeout = this._timeout;
            return retval;
        }

        /// <summary>
        /// The casts expect the command class that getCommand produced for the same _dbType.
        /// </summary>
        private DbDataAdapter getDataAdapter(DbCommand command)
        {
            switch (this._dbType)
            {
                case LibDBDatabaseTypes.MSSQL:
                    return new SqlDataAdapter((SqlCommand)command);
                case LibDBDatabaseTypes.OleDb:
                    return new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)command);
                default:
                    throw new System.NotImplementedException("Neznamy typ databaze: " + this._dbType.ToString());
            }
        }

        /// <summary>
        /// Any transaction still held here is rolled back before the connection closes. This also
        /// runs from Dispose, so a caller who wants to keep work must call transCommit first. The
        /// transaction is handled before the connection it belongs to.
        /// </summary>
        private void CloseConnection()
        {
            if (_transaction != null)
            {
                _transaction.Rollback();
                _transaction.Dispose();
            }
            if (_connection != null)
            {
                _connection.Close();
                _connection.Dispose();
            }
            // Both fields are reset even when they were already null, so a second call, as in
            // exeProcedure's catch followed by its finally, has no effect.
            _connection = null;
            _transaction = null;
        }

        /// <summary>
        /// getResult runs inside the open transaction if there is one; otherwise it uses and closes
        /// its own connection. Any failure, including a scalar that Convert.ToDateTime rejects, is
        /// rewrapped with the SQL text.
        /// </summary>
        public DateTime getDatabaseTime()
        {
            String cmd = "select current_timestamp";
            try
            {
                return Convert.ToDateTime(this.getResult(cmd));
            }
            catch (Exception ex)
            {
                throw new LibDBException(cmd, "Chyba pri zjistovani casu databaze", ex);
            }
        }

        /// <summary>
        /// Nastavi hodnotu v db pro id generator
        /// </summary>
        /// <param name="id"></param>
        public void setIDGen(int id)
        {
            // The procedure receives one less than the argument: setIDGen(100) sends ID = 99 to
            // SET_ID_GEN. Failures come back as a plain Exception.
            LibDBParameterCollection col = new LibDBParameterCollection();
            col.Add("ID", id - 1);
            try
            {
                this.exeProcedure("SET_ID_GEN", col);
            }
            catch (Exception ex)
            {
                throw new Exception("Nastala chyba pri nastavovani id_gen", ex);
            }
        }

        /// <summary>
        /// The number is the integer return value of ID_GEN as exeProcedure returns it. Every
        /// failure, including the LibDBException thrown inside the try, is rewrapped as a plain
        /// Exception that names EntityName.
        /// </summary>
        public int getNewID(string EntityName)
        {
            int retval = -1;
            LibDBParameterCollection col = new LibDBParameterCollection();
            col.Add("@aENTITY", EntityName);
            try
            {
                object result = this.exeProcedure("ID_GEN", col);
                if ((result == DBNull.Value) || (result == null))
                {
                    throw new LibDBException("Nelze ziskat ID, procedura vratilo null");
                }
                else
                {
                    retval = Convert.ToInt32(result);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Nastala chyba pri zjistovani noveho id, entityName: " + EntityName, ex);
            }

            return retval;
        }

        /// <summary>
        /// Writes the value into the SQL text as a convert(datetime, ..., 102) expression with
        /// milliseconds, instead of passing it as a parameter.
        /// </summary>
        public string getDateStringFormat(DateTime dateTime)
        {
            return string.Format("convert(datetime, '{0:MM.dd.yyyy HH:mm:ss.fff}', 102)", dateTime);
        }

        public void transBegin()
        {
            // The parameterless form uses High priority, so the first text query in the
            // transaction receives the SET DEADLOCK_PRIORITY prefix.
            transBegin(eTransDeadlockPriority.High);
        }

        public void transBegin(eTransDeadlockPriority deadlockPriority)
        {
            // A second transBegin throws when checkTransactionCalling is true. Otherwise it
            // returns and keeps the existing transaction, isolation level and deadlock priority.
            if (this._transaction != null)
            {
                if (this.checkTransactionCalling)
                {
                    throw new LibDBException("Nelze provest otevreni transakce, stav transakce je: " + this._lastTransactionState.ToString());
                }
                else
                {
                    return;
                }
            }

            try
            {
                // An already held connection is reused; outside a transaction none is normally
                // held, because the query methods close theirs.
                if (this._connection == null)
                {
                    this._connection = getNewConnection();
                }
                this._transaction = this._connection.BeginTransaction(this.transactionIsolationLevel);
            }
            catch (Exception ex)
            {
                // _transaction is still null at this point, so CloseConnection only closes and
                // disposes the connection, and the next call starts on a fresh one.
                this.CloseConnection();
                throw new LibDBException("Nastala chyba pri vytvareni transakce", ex);
            }

            // State, flag and priority are set only after BeginTransaction succeeded, so a failed
            // begin leaves them untouched.
            this._lastTransactionState = eTransactionState.Opened;

            // For Normal the flag is not raised; getDeadlockString also checks the priority, so no
            // prefix is emitted for a Normal transaction.
            if (deadlockPriority != eTransDeadlockPriority.Normal)
            {
                this._IsFirstQueryInTrans = true;
            }

            this._TransDeadlockPriority = deadlockPriority;
        }
        /// <summary>
        /// Without an open transaction it throws or silently returns, depending on
        /// checkTransactionCalling. After a successful commit, the finally block closes the
        /// connection, so the next query outside a transaction opens a new one.
        /// </summary>
        public void transCommit()
        {
            if (this._transaction == null)
            {
                if (this.checkTransactionCalling)
                {
                    throw new LibDBException("Nelze provest commit, stav transakce je: " + this._lastTransactionState.ToString());
                }
                else
                {
                    return;
                }
            }

            try
            {
                this._transaction.Commit();
                this._transaction.Dispose();
                this._transaction = null;
                this._lastTransactionState = eTransactionState.Commited;
            }
            catch (Exception ex)
            {
                // Dropping the reference without Rollback or Dispose means the CloseConnection in
                // the finally block does not touch the failed transaction again. The state goes
                // back to NotCreated.
                this.ForceCloseTransaction();
                throw new LibDBException("Nastala chyba pri potvrzovani transakce", ex);
            }
            finally
            {
                this.CloseConnection();
            }
        }
        /// <summary>
        /// Mirrors transCommit: success sets RolledBack, failure sets NotCreated through
        /// ForceCloseTransaction, and the connection is closed in the finally block either way.
        /// </summary>
        public void transRollback()
        {
            if (this._transaction == null)
            {
                if (this.checkTransactionCalling)
                {
                    throw new LibDBException("Nelze provest rollback, stav transakce je: " + this._lastTransactionState.ToString());
                }
                else
                {
                    return;
                }
            }

            try
            {
                this._transaction.Rollback();
                this._transaction.Dispose();
                this._transaction = null;
                this._lastTransactionState = eTransactionState.RolledBack;
            }
            catch (Exception ex)
            {
                this.ForceCloseTransaction();
                throw new LibDBException("Nastala chyba pri rollbacku transakce", ex);
            }
            finally
            {
                this.CloseConnection();
            }
        }

        public Boolean transIsOpen()
        {
            return _transaction != null;
        }

        /// <summary>
        /// Drops the transaction reference without Rollback or Dispose and resets the state. It is
        /// used after a failed commit or rollback, so the following CloseConnection does not act on
        /// that transaction again.
        /// </summary>
        private void ForceCloseTransaction()
        {
            this._transaction = null;
            this._lastTransactionState = eTransactionState.NotCreated;
        }

        /// <summary>
        /// The explicit interface method and the public parameterless overload both pass this
        /// instance with High priority.
        /// </summary>
        ILibDBTransaction ILibDB.CreateTransaction()
        {
            return new LibDBTransaction(this, eTransDeadlockPriority.High);
        }

        public LibDBTransaction CreateTransaction()
        {
            return new LibDBTransaction(this, eTransDeadlockPriority.High);
        }

        public LibDBTransaction CreateTransaction(eTransDeadlockPriority dlPriority)
        {
            return new LibDBTransaction(this, dlPriority);
        }

        /// <summary>
        /// Runs a stored procedure with ExecuteNonQuery and returns its integer return value, read
        /// from the ReturnValue parameter added below. Unlike the text methods, it sends no
        /// deadlock-priority prefix.
        /// </summary>
        public int exeProcedure(string procedureName, LibDBParameterCollection sqlParams)
        {
            if (this._connection == null)
            {
                this._connection = getNewConnection();
            }

            // Tracing starts only when LibDBWebTrace.GetCurrent returns an object. The connection
            // is already open here, so its Database name is available for the trace.
            var traceContext = LibDBWebTrace.GetCurrent()?.Start(eQueryType.StoredProcedure, procedureName, sqlParams, _connection.Database);
            try
            {
                DbCommand comm = this.getCommand(this._connection);
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandText = procedureName;
                if (sqlParams != null)
                {
                    sqlParams.SaveToDbParameterCollection(comm.Parameters);
                }

                //return parameter
                SqlParameter returnParameter = new SqlParameter("@return", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;
                comm.Parameters.Add(returnParameter);

                //execute
                if (this._transaction != null)
                {
                    comm.Transaction = this._transaction;
                }
                try
                {
                    comm.ExecuteNonQuery();

                    // Output values are copied back only when the collection reports
                    // existsReturnParam. Each InputOutput or Output entry is read from the command
                    // by name and written back through the indexer, so the change reaches the
                    // collection whether or not the indexer hands out a copy.
                    if ((sqlParams != null) && (sqlParams.existsReturnParam))
                    {
                        //read output parameters (bth input/output and output)
                        for (int i = 0; i < sqlParams.Count; i++)
                        {
                            LibDBParameterCollection.Parameter param = sqlParams[i];
                            if ((param.direction == ParameterDirection.InputOutput) || (param.direction == ParameterDirection.Output))
                            {
                                param.value = comm.Parameters[param.name].Value;
                                sqlParams[i] = param;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    //posledni chyba, nasleduje finally
                    if (this._transaction == null)
                    {
                        CloseConnection();
                    }
                    throw new LibDBException(procedureName, sqlParams, "Nastala chyba pri volani ulozene procedury", ex);
                }
                finally
                {
                    // Detaches the parameters from the command before disposing it, on success and
                    // on failure.
                    comm.Parameters.Clear();
                    comm.Dispose();
                }

                traceContext?.Success();
                // The return value is read after the command is disposed, from the parameter
                // object kept in returnParameter.
                return (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                // Every failure is wrapped a second time. The caller's LibDBException holds as its
                // inner exception the one carrying the procedure name and parameters, and the
                // trace records the outer exception's ErrorType.
                var potomek = new LibDBException("Nastala chyba pri volani ulozene procedury", ex);
                traceContext?.Failed(potomek.ErrorType);
                throw potomek;
            }
            finally
            {
                // Outside a transaction, the connection is released after every call, whether it
                // succeeded or failed; inside one, it stays open for the next command.
                if (this._transaction == null)
                {
                    this.CloseConnection();
                }
            }
        }

        public int exeQuery(String sql)
        {
            return this.exeQuery(sql, null);
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery and follows the same connection,
        /// enlistment, double wrapping and trace pattern as exeProcedure.
        /// </summary>
        public int exeQuery(String sql, LibDBParameterCollection sqlParams)
        {
            if (this._connection == null)
            {
                this._connection = getNewConnection();
            }

            var traceContext = LibDBWebTrace.GetCurrent()?.Start(eQueryType.exeQuery, sql, sqlParams, _connection.Database);
            try
            {
                // The deadlock prefix is empty except for the first text query of a non-Normal
                // transaction. In that case the command text becomes " SET DEADLOCK_PRIORITY n; "
                // followed by sql, where n is the numeric value of the priority.
                DbCommand comm = this.getCommand(this.getDeadlockString() + sql, this._connection);

                if (sqlParams != null)
                {
                    sqlParams.SaveToDbParameterCollection(comm.Parameters);
                }
                if (this._transaction != null)
                {
                    comm.Transaction = this._transaction;
                }

                int retval = 0;
                try
                {
                    retval = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new LibDBException(sql, sqlParams, "Nastala chyba pri provadeni selectu", ex);
                }
                finally
                {
                    comm.Parameters.Clear();
                    comm.Dispose();
                }

                traceContext?.Success();
                return retval;
            }
            catch (Exception ex)
            {
                var potomek = new LibDBException("Nastala chyba pri volani metody exeQuery", ex);
                traceContext?.Failed(potomek.ErrorType);
                throw potomek;
            }
            finally
            {
                if (this._transaction == null)
                {
                    this.CloseConnection();
                }
            }
        }

        #region getResult
        public Object getResult(StringBuilder sql)
        {
            return this.getResult(sql.ToString());
        }
        public Object getResult(String sql)
        {
            return this.getResult(sql, null);
        }

        public Object getResult(StringBuilder sql, LibDBParameterCollection sqlParams)
        {
            return this.getResult(sql.ToString(), sqlParams);
        }

        /// <summary>
        /// ExecuteScalar gives the first column of the first row. The same prefix, enlistment and
        /// close-unless-in-transaction rules as exeQuery apply.
        /// </summary>
        public Object getResult(String sql, LibDBParameterCollection sqlParams)
        {
            if (this._connection == null)
            {
                this._connection = getNewConnection();
            }

            var traceContext = LibDBWebTrace.GetCurrent()?.Start(eQueryType.getResult, sql, sqlParams, _connection.Database);
            try
            {
                DbCommand comm = this.getCommand(this.getDeadlockString() + sql, this._connection);

                if (sqlParams != null)
                {
                    sqlParams.SaveToDbParameterCollection(comm.Parameters);
                }
                if (this._transaction != null)
                {
                    comm.Transaction = this._transaction;
                }

                Object retval = null;
                try
                {
                    retval = comm.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    throw new LibDBException(sql, sqlParams, "Nastala chyba pri provadeni selectu", ex);
                }
                finally
                {
                    comm.Parameters.Clear();
                    comm.Dispose();
                }

                traceContext?.Success();
                return retval;
            }
            catch (Exception ex)
            {
                var potomek = new LibDBException("Nastala chyba pri volani metody getResult", ex);
                traceContext?.Failed(potomek.ErrorType);
                throw potomek;
            }
            finally
            {
                if (this._transaction == null)
                {
                    this.CloseConnection();
                }
            }
        }
        #endregion
        #region getDataSet
        #region getDataTable
        /// <summary>
        /// nacte prvni radku z vysledku query
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable getFirstRow(string sql)
        {
            // A limit of 1 makes getDataTable fill at most the first row, in a table named TABLE.
            return this.getDataTable(sql, null, 1);
        }
        public DataTable getFirstRow(string sql, LibDBParameterCollection sqlParams)
        {
            return this.getDataTable(sql, sqlParams, 1);
        }
        #endregion
        #region getDataset
        public DataSet getDataset(StringBuilder sql)
        {
            return this.getDataset(sql.ToString());
        }
        public DataSet getDataset(String sql)
        {
            // An empty record-set name makes SelectDataset generate a TEMP_ name, and a new
            // DataSet is created and returned.
            return this.SelectDataset(sql, null, String.Empty, null);
        }
        public DataSet getDataset(String sql, String recordSetName)
        {
            return this.SelectDataset(sql, null, recordSetName, null);
        }

        public DataSet getDataset(StringBuilder sql, LibDBParameterCollection sqlParams)
        {
            return this.SelectDataset(sql.ToString(), sqlParams, String.Empty, null);
        }
        public DataSet getDataset(String sql, LibDBParameterCollection sqlParams)
        {
            return this.SelectDataset(sql, sqlParams, String.Empty, null);
        }

        public DataSet getDataset(string sql, LibDBParameterCollection sqlParams, string recordSetName)
        {
            return this.SelectDataset(sql, sqlParams, recordSetName, null);
        }

        /// <summary>
        /// Provede select, vysledek priradi jako datasouce pro dataset
        /// </summary>
        /// <param name="sql">sql prikaz, pokud metoda vraci vice datasetu, je mozne je vlozit do jednoho dataset pomoci jedne query za druhou(napr. "select * from user; select * from role" )</param>
        /// <param name="sqlParams">parametry dotazu, jen pokud jsou v dotazu parametry</param>
        /// <param name="recordSetName">nazev rs v dataset, neni -li uvedeno generuje se nahodne, pokud je pouzita funkce pro vlozeni vice datasetu z jednoho dotazu, je nutne definovat}</param>
        /// <param name="dataSet">cilovy dataset pokud je null je vytvoren novy dataset</param>
        public void SelectToDataset(string sql, LibDBParameterCollection sqlParams, string recordSetName, DataSet dataSet)
        {
            // The return value of SelectDataset is discarded; with a supplied DataSet it is null
            // anyway, and the rows land in dataSet.
            SelectDataset(sql, sqlParams, recordSetName, dataSet);
        }
        /// <summary>
        /// Provede select, vysledek priradi jako datasouce pro dataset
        /// </summary>
        /// <param name="sql">sql prikaz, pokud metoda vraci vice datasetu, je mozne je vlozit do jednoho dataset pomoci jedne query za druhou(napr. "select * from user; select * from role" )</param>
        /// <param name="recordSetName">nazev rs v dataset, neni -li uvedeno generuje se nahodne, pokud je pouzita funkce pro vlozeni vice datasetu z jednoho dotazu, je nutne definovat}</param>
        /// <param name="dataSet">cilovy dataset pokud je null je vytvoren novy dataset</param>
        public void SelectToDataset(string sql, string recordSetName, DataSet dataSet)
        {
            SelectDataset(sql, null, recordSetName, dataSet);
        }

        private DataSet SelectDataset(string sql, LibDBParameterCollection sqlParams, string recordSetName, DataSet dst)
        {
            // retval starts as the caller's DataSet, so the Fill below adds tables to it instead
            // of to a new one.
            DataSet retval = dst;
            if (this._connection == null)
            {
                this._connection = getNewConnection();
            }

            var traceContext = LibDBWebTrace.GetCurrent()?.Start(eQueryType.getDataset, sql, sqlParams, _connection.Database);
            try
            {
                DbCommand comm = this.getCommand(this.getDeadlockString() + sql, this._connection);
                if (sqlParams != null)
                {
                    sqlParams.SaveToDbParameterCollection(comm.Parameters);
                }
                if (this._transaction != null)
                {
                    comm.Transaction = this._transaction;
                }

                if (retval == null)
                {
                    retval = new DataSet();
                }
                // The generated name is "TEMP_" plus the current time in the default culture
                // format. Calls within the same second produce the same name, so Fill writes into
                // the existing table of that name.
                if (recordSetName.Length <= 0)
                {
                    recordSetName = "TEMP_" + DateTime.Now.ToString();
                }

                DbDataAdapter ada = this.getDataAdapter(comm);
                try
                {
                    // With several result sets, ADO.NET names the tables recordSetName,
                    // recordSetName1, recordSetName2 and so on, which is why the summary asks for
                    // a fixed name in that case.
                    ada.Fill(retval, recordSetName);
                }
                catch (Exception ex)
                {
                    throw new LibDBException(sql, sqlParams, "Nastala chyba pri provadeni selectu", ex);
                }
                finally
                {
                    ada.Dispose();
                    ada = null;

                    comm.Parameters.Clear();
                    comm.Dispose();
                }

                traceContext?.Success();
                // Returns the new DataSet only when the caller supplied none; with a supplied
                // DataSet the result is null.
                return dst == null ? retval : null;
            }
            catch (Exception ex)
            {
                var potomek = new LibDBException("Nastala chyba pri volani metody getDataset", ex);
                traceContext?.Failed(potomek.ErrorType);
                throw potomek;
            }
            finally
            {
                if (this._transaction == null)
                {
                    this.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Provede select, vysledek priradi jako datasouce pro dataset
        /// </summary>
        /// <param name="procedure">nazev proceduru</param>
        /// <param name="sqlParams">parametry dotazu, jen pokud jsou v dotazu parametry</param>
        /// <param name="recordSetName">nazev rs v dataset, neni -li uvedeno generuje se nahodne, pokud je pouzita funkce pro vlozeni vice datasetu z jednoho dotazu, je nutne definovat}</param>
        /// <param name="dst">cilovy dataset</param>
        public void SelectToDataSetSP(string procedure, LibDBParameterCollection sqlParams, string recordSetName, DataSet dst)
        {
            // Fills the result sets of a stored procedure into dst under recordSetName. It sends
            // no deadlock-priority prefix, and output parameter values are available only after
            // Fill has run.
            if (this._connection == null)
            {
                this._connection = getNewConnection();
            }

            var traceContext = LibDBWebTrace.GetCurrent()?.Start(eQueryType.getDataset, procedure, sqlParams, _connection.Database);
            try
            {
                DbCommand comm = this.getCommand(procedure, this._connection);
                comm.CommandType = CommandType.StoredProcedure;
                if (sqlParams != null)
                {
                    sqlParams.SaveToDbParameterCollection(comm.Parameters);
                }
                if (this._transaction != null)
                {
                    comm.Transaction = this._transaction;
                }

                DbDataAdapter ada = this.getDataAdapter(comm);
                try
                {
                    ada.Fill(dst, recordSetName);

                    // Output values are copied back after Fill, by name and only when
                    // existsReturnParam is set, the same way as in exeProcedure.
                    if (sqlParams != null && sqlParams.existsReturnParam)
                    {
                        //read output parameters (bth input/output and output)
                        for (int i = 0; i < sqlParams.Count; i++)
                        {
                            LibDBParameterCollection.Parameter param = sqlParams[i];
                            if ((param.direction == ParameterDirection.InputOutput) || (param.direction == ParameterDirection.Output))
                            {
                                param.value = comm.Parameters[param.name].Value;
                                sqlParams[i] = param;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new LibDBException("StoredProcedure: " + procedure, sqlParams, "Nastala chyba pri provadeni selectu", ex);
                }
                finally
                {
                    ada.Dispose();
                    ada = null;
                    comm.Parameters.Clear();
                    comm.Dispose();
                }

                traceContext?.Success();
            }
            catch (Exception ex)
            {
                var potomek = new LibDBException("Nastala chyba pri volani metody getDataset", ex);
                traceContext?.Failed(potomek.ErrorType);
                throw potomek;
            }
            finally
            {
                if (this._transaction == null)
                {
                    this.CloseConnection();
                }
            }
        }

        #endregion
        #region getDataTable
        public DataTable getDataTable(StringBuilder sql)
        {
            return this.getDataTable(sql.ToString());
        }
        /// <summary>
        /// Vrati prvni datatable ze sql prikazu
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable getDataTable(String sql)
        {
            return this.getDataTable(sql, null, -1);
        }

        public DataTable getDataTable(StringBuilder sql, LibDBParameterCollection sqlParams)
        {
            return this.getDataTable(sql.ToString(), sqlParams, -1);
        }
        public DataTable getDataTable(String sql, LibDBParameterCollection sqlParams)
        {
            return this.getDataTable(sql, sqlParams, -1);
        }

        /// <summary>
        /// A limitRowsCount of zero or less means no limit; a positive value reads at most that
        /// many rows from the first result. getFirstRow passes 1 and the other overloads pass -1.
        /// </summary>
        private DataTable getDataTable(String sql, LibDBParameterCollection sqlParams, int limitRowsCount)
        {
            if (this._connection == null)
            {
                this._connection = getNewConnection();
            }

            // The trace type follows the limit: -1 is logged as getDataTable, 1 as getFirstRow.
            eQueryType queryType = limitRowsCount <= 0 ? eQueryType.getDataTable : eQueryType.getFirstRow;
            var traceContext = LibDBWebTrace.GetCurrent()?.Start(queryType, sql, sqlParams, _connection.Database);
            try
            {
                DbCommand comm = this.getCommand(this.getDeadlockString() + sql, this._connection);
                if (sqlParams != null)
                {
                    sqlParams.SaveToDbParameterCollection(comm.Parameters);
                }
                if (this._transaction != null)
                {
                    comm.Transaction = this._transaction;
                }

                DataSet dst = new DataSet();
                DbDataAdapter ada = this.getDataAdapter(comm);
                try
                {
                    if (limitRowsCount > 0)
                    {
                        // Starts at record 0 and takes at most limitRowsCount records: a limit of
                        // 1 yields a single-row table named TABLE.
                        ada.Fill(dst, 0, limitRowsCount, "TABLE");
                    }
                    else
                    {
                        ada.Fill(dst);
                    }
                    traceContext?.Success();
                    // Only the first table is returned; later result sets are filled and dropped.
                    // A batch with no result set leaves Tables empty, so this indexer throws and
                    // the catch wraps it with the SQL text.
                    return dst.Tables[0];
                }
                catch (Exception ex)
                {
                    throw new LibDBException(sql, sqlParams, "Nastala chyba pri provadeni selectu", ex);
                }
                finally
                {
                    ada.Dispose();
                    ada = null;

                    comm.Parameters.Clear();
                    comm.Dispose();
                }
            }
            catch (Exception ex)
            {
                var potomek = new LibDBException("Nastala chyba pri volani metody getDataTable", ex);
                traceContext?.Failed(potomek.ErrorType);
                throw potomek;
            }
            finally
            {
                if (this._transaction == null)
                {
                    this.CloseConnection();
                }
            }
        }

        #endregion
        #endregion
        #region secure
        /// <summary>
        /// vrati retezec s pozamenenymi apostrofy za 2x apostrof
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static String getSecureString(String source)
        {
            // Null or empty input is returned as is. Otherwise each apostrophe is doubled and each
            // "0x" is replaced by "0": "O'Neil" becomes "O''Neil". The IndexOfAny check only skips
            // the Replace calls when neither an apostrophe nor an x occurs.
            if (String.IsNullOrEmpty(source))
            {
                return source;
            }
            else if (source.IndexOfAny(new char[] { '\'', 'x' }) >= 0)
            {
                return source.Replace("'", "''").Replace("0x", "0");
            }
            else
            {
                return source;
            }
        }

        /// <summary>
        /// Vraci retezec SET DEADLOCK_PRIORITY pro prvni dotaz v transakci s jinou nez normalni prioritou, jinak ""
        /// </summary>
        /// <returns></returns>
        private string getDeadlockString()
        {
            // All three conditions are needed: a pending first query, a non-Normal priority and an
            // open transaction. Clearing the flag before returning means the statement is sent
            // once, and ToString("D") writes the enum's numeric value.
            if (this._IsFirstQueryInTrans && this._TransDeadlockPriority != eTransDeadlockPriority.Normal && this._transaction != null)
            {
                this._IsFirstQueryInTrans = false;
                return " SET DEADLOCK_PRIORITY " + this._TransDeadlockPriority.ToString("D") + "; ";
            }
            return string.Empty;
        }
        #endregion
        #endregion

        #region IDisposable Members
        /// <summary>
        /// The argument is not used. The mDisposed guard makes the first call run CloseConnection,
        /// which rolls back any open transaction, and makes later calls do nothing.
        /// </summary>
        public void Dispose(bool disposed)
        {
            if (!this.mDisposed)
            {
                this.CloseConnection();
                this.mDisposed = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization stops the finalizer from running the close path again after
            // an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Without an explicit Dispose, the finalizer runs the same path, including the rollback of
        /// any transaction still held.
        /// </summary>
        ~LibDB()
        {
            Dispose(false);
        }

        protected bool mDisposed = false;
        #endregion
    }
}
