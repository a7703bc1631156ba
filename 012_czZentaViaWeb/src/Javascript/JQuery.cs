/*
 * Registers jQuery on a page at most once, using an empty client script block keyed "jquery_init"
 * as a marker. RegisteredExternally sets only the marker, so later RegisterClientScript calls for
 * that page never add the embedded jquery.js. JQueryContainer calls RegisterClientScript in
 * PreRender.
 */
using System;
using System.Web.UI;

namespace cz.ZentaVia.Web.Javascript {
	public static class JQuery {
		public static void RegisteredExternally(Page p) {
			// Once the marker exists this returns at once, so calling it after
			// RegisterClientScript changes nothing.
			if (p.ClientScript.IsClientScriptBlockRegistered(typeof(JavascriptNS), "jquery_init")) return;
			p.ClientScript.RegisterClientScriptBlock(typeof(JavascriptNS), "jquery_init", "");
		}

		public static void RegisterClientScript(Page p) {
			if (p.ClientScript.IsClientScriptBlockRegistered(typeof(JavascriptNS), "jquery_init")) return;
			p.ClientScript.RegisterClientScriptBlock(typeof(JavascriptNS), "jquery_init", "");
			p.ClientScript.RegisterClientScriptResource(typeof(JavascriptNS), "cz.ZentaVia.Web.Javascript.JS.jquery.js");
		}
	}

	[System.Web.UI.ToolboxData("<{0}:JQueryContainer runat=\"server\"></{0}:JQueryContainer>")]
	public class JQueryContainer : Control {

		public JQueryContainer() {
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			JQuery.RegisterClientScript(this.Page);
		}

		/// <summary>
		/// Outside design mode nothing is written, and base.Render is not called, so the control
		/// adds no markup to the page.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter writer) {
			if (this.DesignMode) {
				writer.Write("<table><tr><td style=\"font-family:arial; font-size: 12px;background-color:#DBDDE9; padding: 3px; border: solid 1px #9EA6CC; border-left-color: #C7CBE1; border-top-color:#C7CBE1 ;\"><b>JQueryContainer</b> - {0}</td></tr></table>", this.ID);
				return;
			}
		}
	}
}
