/*
 * Registers the lightbox scripts, stylesheet and settings on a page, and attaches the lightbox to
 * elements picked by jQuery selectors. Lightbox.RegisterClientScript first ensures jQuery and the
 * two embedded scripts. Once per page it also adds the stylesheet to the head and a block that
 * fills lightbox_global_settings with image URLs under the resolved images root. AddTrigger
 * registers a startup script for each selector that applies lightBox with those settings on
 * document ready. LightboxContainer collects LightboxTrigger items from markup or code and, in
 * PreRender, registers the scripts and one trigger per item.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace cz.ZentaVia.Web.Javascript {
	public static class Lightbox {
		public static void RegisterClientScript(Page p, string imagesRoot) {
			// Throws before anything is registered, so a missing root leaves the page with no
			// lightbox script at all.
			if (String.IsNullOrEmpty(imagesRoot)) throw new ArgumentException("imagesRoot not specified");

			JQuery.RegisterClientScript(p);

			Type t = typeof(JavascriptNS);
			p.ClientScript.RegisterClientScriptResource(t, "cz.ZentaVia.Web.Javascript.JS.lightbox.js");
			p.ClientScript.RegisterClientScriptResource(t, "cz.ZentaVia.Web.Javascript.JS.lightbox-cs.js");

			// The empty "lightbox" block is only a marker, so the stylesheet and settings block
			// are added once per page even when this method runs for several containers.
			if (p.ClientScript.IsClientScriptBlockRegistered(t, "lightbox")) return;
			p.ClientScript.RegisterClientScriptBlock(t, "lightbox", "");
			Controls.HeadLinkCss.RegisterHeadCss(p.ClientScript.GetWebResourceUrl(t, "cz.ZentaVia.Web.Javascript.CSS.lightbox.css"), p);

      // nastavovaci js script
      string root = p.ResolveUrl(imagesRoot);
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      // The five assignments are joined by commas into one statement, which is ended by the
      // semicolon appended below.
      sb.AppendFormat("lightbox_global_settings['imageLoading'] = '{0}/ico-loading.gif',", root);
      sb.AppendFormat("lightbox_global_settings['imageBtnPrev'] = '{0}/btn-prev.gif',", root);
      sb.AppendFormat("lightbox_global_settings['imageBtnNext'] = '{0}/btn-next.gif',", root);
			sb.AppendFormat("lightbox_global_settings['imageBtnClose'] = '{0}/btn-close.gif', ", root);
			sb.AppendFormat("lightbox_global_settings['imageBlank'] = '{0}/blank.gif'", root);
			sb.AppendLine(";");
      // The final true makes ClientScript wrap the text in script tags.
      p.ClientScript.RegisterClientScriptBlock(t, "lightbox_set", sb.ToString(), true);
    }

		public static void AddTrigger(Page p, Control cntrl) {
			// The control's ClientID becomes an id selector, for example "#ctl00_Main_Gallery".
			AddTrigger(p, "#" + cntrl.ClientID);
		}

		public static void AddTrigger(Page p, string selector) {
			// The selector is also the registration key, so adding the same selector twice on a
			// page registers only one call.
			p.ClientScript.RegisterStartupScript(typeof(JavascriptNS), selector, getJavascriptCall(selector), true);
		}

		public static string getJavascriptCall(string selector) {
			// The selector is inserted unescaped between double quotes, so a selector that
			// contains a double quote breaks the generated call.
			return "$(function () { $(\"" + selector + "\").lightBox(lightbox_global_settings) }); ";
		}
	}

	[System.Web.UI.ToolboxData("<{0}:LightboxContainer runat=\"server\"></{0}:LightboxContainer>")]
	public class LightboxContainer : System.Web.UI.WebControls.WebControl, System.Web.UI.INamingContainer {
		private string _imagesRoot;

		/// <summary>
		/// Created lazily by Triggers. OnPreRender reads the field directly, so a container with no
		/// triggers never allocates the collection.
		/// </summary>
		private LightboxTriggerCollection _triggers;

		[Themeable(true)]
		public string ImagesRoot {
			get { return _imagesRoot; }
			set { _imagesRoot = value; }
		}

		[System.ComponentModel.DefaultValue(null)]
		[System.Web.UI.PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public LightboxTriggerCollection Triggers {
			get {
				if (_triggers == null) _triggers = new LightboxTriggerCollection();
    			return _triggers;
			}
		}

		public LightboxContainer() {
		}

		protected override void OnPreRender(System.EventArgs e) {
			base.OnPreRender(e);
			// ImagesRoot must be set, otherwise RegisterClientScript throws during PreRender.
			Lightbox.RegisterClientScript(this.Page, this._imagesRoot);

			if (this._triggers == null || this._triggers.Count <= 0) return; 
			foreach (LightboxTrigger lt in this._triggers) {
				Lightbox.AddTrigger(this.Page, lt.Selector);
			}
		}

		/// <summary>
		/// base.Render is not called, so outside design mode neither the container nor its
		/// LightboxTrigger children produce markup.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter writer) {
			if (this.DesignMode) {
				writer.Write("<table><tr><td style=\"font-family:arial; font-size: 12px;background-color:#DBDDE9; padding: 3px; border: solid 1px #9EA6CC; border-left-color: #C7CBE1; border-top-color:#C7CBE1 ;\"><b>LightboxContainer</b> - {0}</td></tr></table>", this.ID);
				return;
			}
		}

		/// <summary>
		/// Parsed LightboxTrigger children go into Triggers instead of Controls. Any other parsed
		/// content, literal text included, is dropped.
		/// </summary>
		protected override void AddParsedSubObject(object obj) {
			if (obj is LightboxTrigger) Triggers.Add((LightboxTrigger)obj);
		}

		public void AddTrigger(string selector) {
			Triggers.Add(new LightboxTrigger(selector));
		}

		public void AddTrigger(Control cntrl) {
			Triggers.Add(new LightboxTrigger(cntrl));
		}
	}

	public class LightboxTriggerCollection : System.Collections.Generic.List<LightboxTrigger> { }

	/// <summary>
	/// Derives from Control so it can be declared as a child tag of LightboxContainer. It carries
	/// only a selector.
	/// </summary>
	public class LightboxTrigger : Control {
		private string _selector;

		public LightboxTrigger()
		{ }

		public LightboxTrigger(Control cntrl)
		{
			// The ClientID is read once, when the trigger is constructed.
			this._selector = "#" + cntrl.ClientID;
		}	

		public LightboxTrigger(string selector)
		{
			this._selector = selector;
		}

		[System.ComponentModel.Bindable(true)]
		public string Selector {
			get { return _selector; }
			set { _selector = value; }
		}
	}
}
