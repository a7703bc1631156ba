namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// Summary description for Columns.
	/// </summary>
	public enum eColumnAggregate
	{
		/// <summary>
		/// No aggregation
		/// </summary>
		Off,
		/// <summary>
		/// Minimal valu of column
		/// </summary>
		Min,
		/// <summary>
		/// Maximal value of column
		/// </summary>
		Max,
		/// <summary>
		/// Average value of column
		/// </summary>
		Avg,
		/// <summary>
		/// Sum of values for given columns
		/// </summary>
		Sum
	}
	
	/// <summary>
	/// Sorting mode of column
	/// </summary>
	public enum eColumnSorting
	{
		///<summary>
		/// no sorting allowed
		/// </summary>
		Off,
		/// <summary>
		/// ascending sorting only
		/// </summary>
		Ascending,
		/// <summary>
		/// descending sorting only
		/// </summary>
		Descending,
		/// <summary>
		/// ascending and descending sorting allowed
		/// </summary>
		Both
	}
}
