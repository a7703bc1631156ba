namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// Summary description for LanguageKeys.
	/// </summary>
	public struct LanguageKey
	{
		/// <summary>
		/// kod klice
		/// </summary>
		public string code;
		/// <summary>
		/// vychozi prepis
		/// </summary>
		public string value;
	}
}
