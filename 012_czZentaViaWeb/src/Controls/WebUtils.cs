/*
 * Adds one robots noindex,nofollow meta tag to a page's head per request, using an
 * HttpContext.Items flag to skip later calls.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace cz.ZentaVia.Web.Controls {
	public static class WebUtils {
		
		public static void DisableRobots(Page p) {
			if (HttpContext.Current.Items["__im_disrob_flag"] != null ) return;

			HtmlMeta noIndex = new HtmlMeta();
			noIndex.Name = "robots";
			noIndex.Content = "noindex,nofollow";

			p.Header.Controls.Add(noIndex);
			HttpContext.Current.Items["__im_disrob_flag"] = true;
		}
	}
}
