/*
 * Pairs a query with a method that turns one DataRow into a T.
 */
using System.Data;

namespace cz.belletix.db
{
    public interface IModelQuery<T>
    {
        Query Query { get; }

        T FillModel(System.Data.DataRow row);
    }
}
