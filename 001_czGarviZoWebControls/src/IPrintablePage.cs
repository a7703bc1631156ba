namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// Summary description for IPrintablePage.
	/// </summary>
	public interface IPrintablePage
	{
		/// <summary>
		/// True when the page is rendered for printing.
		/// </summary>
		bool IsPrint
		{
			get;
		}
	}
}
