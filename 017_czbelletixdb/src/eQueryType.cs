/*
 * Kinds of database call as byte values; _count is 7, one past the last kind.
 */
namespace cz.belletix.db
{
    public enum eQueryType : byte
    {
        None = 0,
        exeQuery = 1,
        getResult = 2,
        getDataTable = 3,
        getFirstRow = 4,
        getDataset = 5,
        StoredProcedure = 6,
        _count = 7
    }
}
