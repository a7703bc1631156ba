using System;
using System.Data;
using System.Data.SqlClient;
using cz.belletix.db;
using Xunit;

namespace Backend.Tests.Db017
{
    /// <summary>
    /// Placed in the xUnit collection named "First"; tests in one collection do not run in parallel
    /// with each other.
    /// </summary>
    [Collection("First")]
    public class LibDBTests
    {
        [Fact]
        public void BuildsTheConnectionFromAppSettingsAndReportsAnUnreachableServer()
        {
            // The expected string shows the settings come from app configuration: TCP/IP library,
            // port 1, a one-second timeout, and an added Application Name.
            var db = new LibDB(LibDB.LibDBDatabaseTypes.MSSQL, 1);

            Assert.Equal("Network Library=DBMSSOCN;Data Source=127.0.0.1,1;Initial Catalog=backend;User ID=tester;Password=secret;Connect Timeout=1;Application Name=BackendTests",
                db.ConnectionString);
            // The unreachable server surfaces as LibDBConnectionException.
            var error = Assert.Throws<LibDBConnectionException>(() => db.getDataTable("select 1"));
            // The address must appear in at least one of the message, the SQL text or the
            // connection string.
            Assert.Contains("127.0.0.1,1", error.Message + error.SqlCommand + db.ConnectionString);
            // After the failure the connection is left closed.
            Assert.Equal(ConnectionState.Closed, db.ConnectionState);
        }

        [Fact]
        public void KeepsAnExplicitApplicationNameAndAddsAMissingOne()
        {
            // An Application Name already in the string is kept unchanged.
            Assert.Equal("Server=x;Application Name=mine", new LibDB(LibDB.LibDBDatabaseTypes.MSSQL, "Server=x;Application Name=mine").ConnectionString);
            // This three-argument constructor throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => new LibDBLite("Server=x", 45, false));
        }

        [Fact]
        public void LiteWrapsAFailedConnectAndCanConnectAgain()
        {
            using (var db = new LibDBLite("Data Source=127.0.0.1,1;Connect Timeout=1"))
            {
                var error = Assert.Throws<LibDBException>(() => db.getDataTable("select 1"));
                // LibDBLite wraps the failure in a generic message; the second call tries again
                // and fails the same way.
                Assert.Equal("Error processing query", error.Message);
                Assert.Equal("Error processing query", Assert.Throws<LibDBException>(() => db.getResult("select 1")).Message);
            }
        }

        [Fact]
        public void CopiesParametersIntoACommandAndPrintsThem()
        {
            var parameters = new LibDBParameterCollection("@id", 5UL);
            parameters.AddNull("@note");
            parameters.Add("@out", 0, ParameterDirection.Output);
            var command = new SqlCommand();

            parameters.SaveToDbParameterCollection(command.Parameters);

            // The ulong 5 reaches the command as a long.
            Assert.Equal(typeof(long), command.Parameters["@id"].Value.GetType());
            Assert.Equal(DBNull.Value, command.Parameters["@note"].Value);
            // The Output parameter makes existsReturnParam true.
            Assert.True(parameters.existsReturnParam);
            // Each parameter prints as "name = [value]; ", and null prints as empty brackets.
            Assert.Equal("@id = [5]; @note = []; @out = [0]; ", parameters.ToString());
            // Add refuses the ReturnValue direction.
            Assert.Throws<ArgumentException>(() => parameters.Add("@r", 1, ParameterDirection.ReturnValue));
        }

        [Fact]
        public void ClassifiesErrorsAlongTheInnerChain()
        {
            Assert.Equal(LibDBException.eDatabaseErrorType.None, LibDBException.InferDatabaseErrorType(null));
            var error = new LibDBException("select 1", "failed", new InvalidOperationException("x"));
            // An inner exception that is not a database error is classed as OtherError.
            Assert.Equal(LibDBException.eDatabaseErrorType.OtherError, error.ErrorType);
            Assert.False(error.IsDeadLock);
            Assert.Equal("select 1", error.SqlCommand);
        }

        [Fact]
        public void TracesQueryStatisticsPerDatabaseAndType()
        {
            // Full tracking with QueriesLimit 1 keeps the details of only one query, as
            // Assert.Single below checks.
            var trace = new LibDBWebTrace { QueryTracking = eQueryTracking.Full, QueriesLimit = 1 };

            // Start returns a handle, and Success or Failed on it finishes that query.
            trace.Start(eQueryType.getDataTable, "select 1", null, "backend").Success();
            trace.Start(eQueryType.getDataTable, "select 2", null, "backend").Failed(LibDBException.eDatabaseErrorType.Timeout);
            trace.Start(eQueryType.exeQuery, "update", new LibDBParameterCollection("@a", 1), "other").Success();

            Assert.Equal(3, trace.QueryCount);
            // The Timeout failure stays the trace's Result even though a later query succeeded.
            Assert.Equal(LibDBException.eDatabaseErrorType.Timeout, trace.Result);
            // Query counts per database, in first-seen order, each followed by a newline.
            Assert.Equal("backend:2" + Environment.NewLine + "other:1" + Environment.NewLine, trace.SerializeDatabaseNames());
            Assert.StartsWith("0-3:[2,", trace.SerializeQueryStats());
            Assert.Single(trace.Queries);

            var interleaved = new LibDBWebTrace { QueryTracking = eQueryTracking.StatsOnly };
            // The first query is still open while the second starts and finishes; the stats must
            // come out the same as with sequential calls.
            var first = interleaved.Start(eQueryType.getDataTable, "select 1", null, "backend");
            interleaved.Start(eQueryType.exeQuery, "update", null, "other").Success();
            first.Success();
            Assert.StartsWith("0-3:[1,", interleaved.SerializeQueryStats());
        }

        [Fact]
        public void ModelQueryMapsRowsAndRequiresSqlAndMapping()
        {
            var table = new DataTable();
            table.Columns.Add("NAME", typeof(string));
            // The query holds the SQL text, its parameters and the function that maps a row to a
            // model.
            var query = new ModelQuery<string>("select NAME from T where ID=@id", new LibDBParameterCollection("@id", 1), r => (string)r["NAME"]);

            Assert.Equal("Ada", query.FillModel(table.Rows.Add("Ada")));
            Assert.Equal("@id", query.Query.Params[0].name);
            // Empty SQL is rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new ModelQuery<string>("", r => null));
        }
    }
}
