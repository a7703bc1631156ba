/*
 * Rewrites a control's URL: a leading '#' maps into the page's theme folder, '~' is resolved
 * app-relative, and null, empty or other URLs come back unchanged.
 */
namespace cz.ZentaVia.Web.ControlAdapters.UrlRewriting {
	static class AdapterUtils {

		public static string UpdateUrl(System.Web.UI.Control cntrl, string url) {
			if (string.IsNullOrEmpty(url)) return url;

			if (url[0] == '#') {
				string themeUrl = "~/App_Themes/" + cntrl.Page.Theme + url.Substring(1);
				return cntrl.ResolveUrl(themeUrl);
			}
			else if (url[0] == '~')
				return cntrl.ResolveUrl(url);

			return url;
		}
	}
}
