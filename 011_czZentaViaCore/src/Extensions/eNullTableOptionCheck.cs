namespace cz.ZentaVia.Core.Extensions
{
    public enum eNullTableOptionCheck
    {
        /// <summary>Only the DataSet and its table count are checked.</summary>
        NoCheck = 0,
        /// <summary>Empty when all tables are empty.</summary>
        All = 1,
        /// <summary>Empty when any one table is empty.</summary>
        One = 2
    }
}
