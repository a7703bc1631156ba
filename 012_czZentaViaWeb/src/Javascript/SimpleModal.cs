/*
 * Registers the jQuery SimpleModal plugin and a stylesheet for it on a page. RegisterClientScript
 * ensures jQuery and adds the embedded plugin script. Once per page, tracked by the "simplemodal"
 * comment block, it links a stylesheet in the head: the given URL, or the embedded simplemodal.css
 * when none is given. SimpleModalContainer makes the same call in PreRender with its CssUrl.
 */
using System;
using cz.ZentaVia.Web.Controls;
using System.Web.UI;

namespace cz.ZentaVia.Web.Javascript {
  public static class SimpleModal {

		public static void RegisterClientScript(Page p) {
			RegisterClientScript(p, null);
		}

    public static void RegisterClientScript(Page p, string cssUrl) {
      JQuery.RegisterClientScript(p);
      Type t = typeof(JavascriptNS);
      p.ClientScript.RegisterClientScriptResource(t, "cz.ZentaVia.Web.Javascript.JS.jquery.simplemodal.js");     
      // The marker is checked after the plugin script is added. The first call on a page decides
      // the stylesheet, and a later call with another cssUrl adds none.
      if(p.ClientScript.IsClientScriptBlockRegistered(t, "simplemodal")) return;
      p.ClientScript.RegisterClientScriptBlock(t, "simplemodal", "<!-- simplemodal -->");     			
      if(String.IsNullOrEmpty(cssUrl)) cssUrl = p.ClientScript.GetWebResourceUrl(t, "cz.ZentaVia.Web.Javascript.CSS.simplemodal.css");
      HeadLinkCss.RegisterHeadCss(cssUrl, p);      
    }
		
  }

	[System.Web.UI.ToolboxData("<{0}:SimpleModalContainer runat=\"server\"></{0}:SimpleModalContainer>")]
	public class SimpleModalContainer : Control {
		private string _cssUrl;

		public string CssUrl {
			get { return _cssUrl; }
			set { _cssUrl = value; }
		}

		public SimpleModalContainer() {
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			SimpleModal.RegisterClientScript(this.Page, this.CssUrl);
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer) {
			if (this.DesignMode) {
				writer.Write("<table><tr><td style=\"font-family:arial; font-size: 12px;background-color:#DBDDE9; padding: 3px; border: solid 1px #9EA6CC; border-left-color: #C7CBE1; border-top-color:#C7CBE1 ;\"><b>SimpleModal</b> - {0}</td></tr></table>", this.ID);
				return;
			}
		}
	}
}
