using System.Data;
using System.Data.SqlClient;
using System;
using cz.belletix.db;

public interface ILibDB
{
    /// <summary>
    /// Returns a DataTable rather than a DataRow, so a query with no rows yields an empty table for
    /// the caller to check.
    /// </summary>
    DataTable getFirstRow(string sql);                //vybere pouze první řádek pro daný sql dotaz
    DataTable getFirstRow(string sql, LibDBParameterCollection param);
    DataTable getDataTable(string sql);            // /vybere celou tabulku
    DataTable getDataTable(string sql, LibDBParameterCollection sqlParams);
    /// <summary>
    /// The value type depends on the query, so callers cast the returned object.
    /// </summary>
    object getResult(string sql);                            //vrací první hodnotu z prvního řádku vrácené tabulky
    object getResult(string sql, LibDBParameterCollection sqlParams);
    /// <summary>
    /// The int is the count of affected rows; statements that return rows should use getDataTable
    /// instead.
    /// </summary>
    int exeQuery(string sql);                                //vykoná sql příkaz, o kterém je známo, že nevrací hodnotu "delete xx from xxx"
    int exeQuery(string sql, LibDBParameterCollection param);                             //vykoná sql příkaz, o kterém je známo, že nevrací hodnotu "delete xx from xxx"
    int exeProcedure(string procedureName, LibDBParameterCollection sqlParams);
    /// <summary>
    /// Disposing without calling Commit leaves the work uncommitted.
    /// </summary>
    ILibDBTransaction CreateTransaction();
}

public interface ILibDBTransaction : IDisposable
{
    void Commit();
}
