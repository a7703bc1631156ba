/*
 * Helpers that emit small browser dialogs and script fragments. Alert registers a startup script
 * that shows a message, optionally after document ready through jQuery. Confirm and OnClickConfirm
 * build an onclick prefix that cancels the click when the user declines. JObjectProperty formats
 * one "name:value" pair for a JavaScript object literal.
 */
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.Javascript {
	public static class Utils {
		private static long _alertId;

		public static void Alert(Page p, string message) {
			Alert(p, message, true);
		}

		public static void Alert(Page p, string message, bool useJQuery) {
			string js;
			if (useJQuery) {
				JQuery.RegisterClientScript(p);
				js = "$(document).ready(function() { window.alert('" + HttpUtility.JavaScriptStringEncode(message) + "'); });";
			} else {
				js = "window.alert('" + HttpUtility.JavaScriptStringEncode(message) + "');";
			}

			// Each call takes a new key from a counter shared by all pages, so several alerts on
			// one page are all kept. At long.MaxValue the counter wraps to long.MinValue instead
			// of overflowing.
			_alertId = (_alertId != long.MaxValue) ? (_alertId + 1) : long.MinValue;
			p.ClientScript.RegisterStartupScript(typeof(JavascriptNS), _alertId.ToString(), js, true);
		}

		public static string Confirm(string message) {
			return "if(!window.confirm('" + HttpUtility.JavaScriptStringEncode(message) + "')) return false;";
		}

		public static void OnClickConfirm(WebControl cntrl, string message) {
			string js = Confirm(message);
			// Button and LinkButton use OnClientClick; any other control gets a raw onclick
			// attribute.
			if (cntrl is Button) { ((Button)cntrl).OnClientClick = js; return; }
			if (cntrl is LinkButton) { ((LinkButton)cntrl).OnClientClick = js; return; }
			cntrl.Attributes.Add("onclick", js);
		}

		public static string JObjectProperty(string code, object value) {
			// For example, ("title", "A'b") gives "title:'A\'b'", ("modal", true) gives
			// "modal:true", and a null value gives "title:". Other values use ToString.
			if (value is string) value = "'" + HttpUtility.JavaScriptStringEncode((string)value) + "'";
			if (value is bool) value = ((bool)value == true) ? "true" : "false";

			StringBuilder sb = new StringBuilder();
			sb.Append(code + ":" + ((value != null) ? value.ToString() : null));
			return sb.ToString();
		}
	}
}
