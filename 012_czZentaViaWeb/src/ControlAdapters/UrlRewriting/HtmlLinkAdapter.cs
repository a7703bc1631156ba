/*
 * After the base pre-render step, replaces an HtmlLink's Href with the value that
 * AdapterUtils.UpdateUrl returns for it.
 */
using System;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.HtmlControls;

namespace cz.ZentaVia.Web.ControlAdapters.UrlRewriting {

    /// <summary>
    /// UrlRewritring HtmlLink Control adapter.
    /// </summary>
    public class HtmlLinkAdapter : ControlAdapter {

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            HtmlLink control = (HtmlLink)Control;
            control.Href = AdapterUtils.UpdateUrl(control, control.Href);
        }
    }
}
