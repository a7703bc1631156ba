namespace cz.GarviZo.WebControls.Forms
{
	/// <summary>
	/// Summary description for IFormPage.
	/// </summary>
	public interface IFormPage
	{
		/// <summary>
		/// When false, form controls render their values as static text.
		/// </summary>
		bool IsEditMode
		{
			get;
		}
	}
}
