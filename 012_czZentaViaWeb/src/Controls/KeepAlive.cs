/*
 * Keeps the session alive. Once per page, guarded by its script key, it registers jQuery and a
 * script that POSTs to HandlerUrl at three quarters of the session timeout and sets the next timer
 * after each successful response.
 */
using System;
using System.Web;
using System.Web.UI;
using cz.ZentaVia.Web.Javascript;

namespace cz.ZentaVia.Web.Controls {
	public class KeepAlive : Control {

		public string HandlerUrl { get; set; }

		public KeepAlive() {
			HandlerUrl = "~/SessionKeepAlive.ashx";
		}

		protected override void OnPreRender(System.EventArgs e) {
			base.OnPreRender(e);
			if (Page.ClientScript.IsClientScriptBlockRegistered(typeof(JavascriptNS), "SessionKeepAlive")) return;

			JQuery.RegisterClientScript(Page);

			// Example: a 20 minute timeout gives 20 × 0.75 × 60 × 1000 = 900000 ms.
			string script = " function im_sessionstayalive_init() { setTimeout(im_sessionstayalive_request, '" + ((int)(Page.Session.Timeout * 0.75 * 60 * 1000)).ToString() + "') }; \tfunction im_sessionstayalive_request() {  $.ajax({  type: 'POST', \turl: '" + Page.ResolveUrl(HandlerUrl) + "', success: function(){ im_sessionstayalive_init() }}); };  $(document).ready(im_sessionstayalive_init()); ";
			Page.ClientScript.RegisterClientScriptBlock(typeof(JavascriptNS), "SessionKeepAlive", script, true);
		}
	}
}
