namespace cz.ZentaVia.Web.Javascript {
	/// <summary>
	/// Type key of the scripts and web resources registered by the Javascript helpers and controls
	/// of this assembly.
	/// </summary>
	public static class JavascriptNS {
	}
}
