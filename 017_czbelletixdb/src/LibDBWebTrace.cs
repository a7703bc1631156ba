/*
 * Collects statistics about database calls within an ASP.NET request. GetCurrent returns the
 * instance stored in HttpContext.Items under WEBREQUEST_KEY when tracing is on. A caller opens a
 * Query with Start, and the Query's Success or Failed measures elapsed milliseconds and reports
 * back through Stop. Stop always adds to the totals and, depending on QueryTracking, also updates
 * per-database per-type counters and keeps the slowest queries. Databases and DatabaseStats share
 * indexes, and the two Serialize methods write them as text lines that line up by that index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace cz.belletix.db
{
    public class LibDBWebTrace
    {
        public const string WEBREQUEST_KEY = "Heimdall_LibDB_Trace";
        /// <summary>
        /// Size of each per-database stats array; query type value k is stored at slot k-1, so
        /// types must run from 1 to this count.
        /// </summary>
        const int QueryTypeCount = 6;

        public static LibDBWebTrace GetCurrent()
        {
            // Returns null when tracing is off, outside a request, or when nothing is stored under
            // the key, so callers must check for null.
            if (!LibDB.WebRequestTracingEnabled)
            {
                return null;
            }

            HttpContext context = HttpContext.Current;

            if (context != null)
                return (LibDBWebTrace)context.Items[WEBREQUEST_KEY];
            else
                return null;
        }

        public LibDBWebTrace()
        {
        }

        public class Database
        {
            public readonly string Name;
            /// <summary>
            /// Starts at 1 because an entry is created by the first call that names this database.
            /// </summary>
            public int QueriesCount;

            public Database(string name, int queriesCount = 1)
            {
                Name = name;
                QueriesCount = queriesCount;
            }
        }
        public class Query : IComparable
        {
            private readonly LibDBWebTrace _parent;
            /// <summary>
            /// Taken from DateTime.Now when the Query is constructed, which Start does just before
            /// returning it.
            /// </summary>
            private readonly DateTime _start;

            public int DatabaseIndex { get; set; }
            public eQueryType QueryType { get; set; }
            public string Sql { get; set; }
            public string Parameters { get; set; }
            public LibDBException.eDatabaseErrorType Result { get; set; }
            public int Time { get; set; }

            public Query(LibDBWebTrace parent)
            {
                _parent = parent ?? throw new ArgumentNullException(nameof(parent));
                _start = DateTime.Now;
            }

            public void Success()
            {
                // Elapsed wall-clock time truncated to whole milliseconds.
                Time = (int)(DateTime.Now - _start).TotalMilliseconds;
                _parent.Stop(this, LibDBException.eDatabaseErrorType.None);
            }
            public void Failed(LibDBException.eDatabaseErrorType errorType)
            {
                Time = (int)(DateTime.Now - _start).TotalMilliseconds;
                _parent.Stop(this, errorType);
            }

            /// <summary>
            /// Orders by Time only, which keeps the fastest entry of the Queries set at Min.
            /// </summary>
            public int CompareTo(object obj)
                => Time.CompareTo(((Query)obj).Time);
        }

        public eQueryTracking QueryTracking { get; set; }
        public int QueriesLimit { get; set; }
        public int TotalTime { get; private set; }
        public int QueryCount { get; private set; }
        public LibDBException.eDatabaseErrorType Result { get; private set; }
        
        // stats per database
        public List<Database> Databases { get; private set; }
        (string DatabaseName, int DatabaseIndex) LastAccessedDatabase { get; set; }

        // <queries count, queries time, queries min, query max>
        public List<QueriesStatBag[]> DatabaseStats { get; private set; }
        /// <summary>
        /// One bucket per database and query type; Time is the sum of all samples, so the average
        /// is Time / Count.
        /// </summary>
        public class QueriesStatBag
        {
            public int Count { get; set; }
            public int Time { get; set; }
            public int Min { get; set; }
            public int Max { get; set; }
        }

        // queries
        public SortedSet<Query> Queries { get; private set; }

        #region Methods

        /// <summary>
        /// Parameters are stored as text with long strings shortened and binary data replaced by
        /// its size; DatabaseIndex is -1 when databaseName is null or empty.
        /// </summary>
        public Query Start(eQueryType queryType, string sql, LibDBParameterCollection param, string databaseName)
        {
            var query = new Query(this);
            query.QueryType = queryType;
            query.Sql = sql;
            query.Parameters = param?.ToString(true);
            query.DatabaseIndex = LogDatabaseCall(databaseName);

            return query;
        }

        /// <summary>
        /// Returns the database's index in Databases, adding it on first sight and counting the
        /// call; LastAccessedDatabase skips FindIndex for repeated calls to one database. Example:
        /// calls to A, A, B, A give A index 0 count 3 and B index 1 count 1.
        /// </summary>
        private int LogDatabaseCall(string databaseName)
        {
            if (string.IsNullOrEmpty(databaseName)) return -1;

            if (Databases == null)
            {
                // first database access -> add database & save state
                Databases = new List<Database> { new Database(databaseName) };
                LastAccessedDatabase = (databaseName, 0);
                return LastAccessedDatabase.DatabaseIndex;
            }
            
            if (LastAccessedDatabase.DatabaseName == databaseName)
            {
                // most queries are executed to same database - state change should be reduced
                Databases[LastAccessedDatabase.DatabaseIndex].QueriesCount++;
                return LastAccessedDatabase.DatabaseIndex;
            }

            // check + update
            int pos = Databases.FindIndex(db => db.Name == databaseName);
            if (pos == -1)
            {
                // create new entry
                Database newDB = new Database(databaseName);
                Databases.Add(newDB);
                LastAccessedDatabase = (databaseName, Databases.Count - 1);
                return LastAccessedDatabase.DatabaseIndex;
            }
            else
            {
                // update statistics
                Databases[pos].QueriesCount++;

                // change state
                LastAccessedDatabase = (databaseName, pos);

                return LastAccessedDatabase.DatabaseIndex;
            }
        }
        private void UpdateQueryStats(Query query)
        {
            if (query.QueryType == eQueryType.None) 
                throw new ArgumentException("Invalid QueryType");
            if (query.DatabaseIndex < 0) 
                throw new ArgumentException("Invalid DatabaseIndex");

            if (DatabaseStats == null) { DatabaseStats = new List<QueriesStatBag[]>(); }

            // This adds rows until there is one per database, so DatabaseStats index i stays
            // matched to Databases[i].
            while (Databases.Count > DatabaseStats.Count)
            {
                // database entry has been added
                DatabaseStats.Add(new QueriesStatBag[QueryTypeCount]);
            }

            QueriesStatBag[] dbStatsArr = DatabaseStats[query.DatabaseIndex];
            // Example: a QueryType with value 3 updates slot 2 of this database's array.
            int queryTypeIndex = (int)query.QueryType - 1;

            // The first sample sets Min, Max and Time to its own time; e.g. 40 then 10 ms gives
            // Count 2, Time 50, Min 10, Max 40.
            if (dbStatsArr[queryTypeIndex] == null) 
            {
                // database stats created, but queryType stats not created
                dbStatsArr[queryTypeIndex] = new QueriesStatBag { Count = 1, Min = query.Time, Max = query.Time, Time = query.Time };
                return;
            }

            // update statistics
            QueriesStatBag stats = dbStatsArr[queryTypeIndex];
            if (stats.Min > query.Time)
                stats.Min = query.Time;
            if (stats.Max < query.Time)
                stats.Max = query.Time;
            stats.Count++;
            stats.Time += query.Time;
        }
        /// <summary>
        /// Keeps the slowest QueriesLimit queries, or all when the limit is 0. When full, a new
        /// query enters only if slower than the fastest kept one, which it replaces: with limit 3
        /// holding 10, 20 and 30 ms, a 15 ms query evicts 10 and a 5 ms query is dropped. Because
        /// the set compares only Time, a query equal in Time to one already held is not added.
        /// </summary>
        private void LogQuery(Query query)
        {
            if (Queries == null)
                Queries = new SortedSet<Query>();

            if (Queries.Count < QueriesLimit || this.QueriesLimit == 0)
            {
                // LOG
                Queries.Add(query);
                return;
            }

            if (Queries.Min.Time >= query.Time) return;

            // REMOVE
            Queries.Remove(Queries.Min);
            Queries.Add(query);
        }

        /// <summary>
        /// TotalTime, QueryCount and Result update for every query; Off stops there, StatsOnly adds
        /// per-type stats, and any other mode also logs the query. Result combines every query's
        /// result with OR, so a set flag stays set. Stats reject a DatabaseIndex below 0, so with
        /// tracking on every Start needs a database name.
        /// </summary>
        internal void Stop(Query query, LibDBException.eDatabaseErrorType result = LibDBException.eDatabaseErrorType.None)
        {
            TotalTime += query.Time;
            QueryCount++;
            Result |= result;

            if (QueryTracking == eQueryTracking.Off) return;

            // update stats
            UpdateQueryStats(query);

            if (QueryTracking == eQueryTracking.StatsOnly) return;

            LogQuery(query);
        }

        /// <summary>
        /// One line per database and used query type, as dbIndex-queryType:[count,time,min,max],
        /// e.g. 0-2:[3,120,10,80], the type number being slot plus one; null when no stats exist.
        /// </summary>
        public string SerializeQueryStats()
        {
            if (DatabaseStats == null || DatabaseStats.Count <= 0) return null;

            StringBuilder stats = new StringBuilder();

            for (int dbInd = 0; dbInd < DatabaseStats.Count; dbInd++)
            {
                QueriesStatBag[] dbStats = DatabaseStats[dbInd];

                for (int queryTypePos = 0; queryTypePos < dbStats.Length; queryTypePos++)
                {
                    QueriesStatBag queryStat = dbStats[queryTypePos];

                    if (queryStat != null)
                    {
                        stats.AppendLine(string.Format("{0}-{1}:[{2},{3},{4},{5}]",
                            dbInd, (queryTypePos + 1), queryStat.Count, queryStat.Time, queryStat.Min, queryStat.Max));
                    }
                }
            }

            return stats.ToString();
        }
        /// <summary>
        /// One name:count line per database in index order, so line i matches dbIndex i in
        /// SerializeQueryStats.
        /// </summary>
        public string SerializeDatabaseNames()
        {
            if (Databases == null || Databases.Count <= 0) return null;

            StringBuilder dbNames = new StringBuilder();

            for (int dbInd = 0; dbInd < Databases.Count; dbInd++)
            {
                Database db = Databases[dbInd];

                dbNames.AppendLine(string.Format("{0}:{1}", db.Name, db.QueriesCount));
            }

            return dbNames.ToString();
        }
        #endregion
    }
}
