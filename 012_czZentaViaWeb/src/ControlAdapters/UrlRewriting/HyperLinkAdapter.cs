/*
 * After the base pre-render step, passes a HyperLink's navigation URL and its image URL through
 * AdapterUtils.UpdateUrl.
 */
using System;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.ControlAdapters.UrlRewriting {

    /// <summary>
    /// UrlRewritring HyperLink Control adapter.
    /// </summary>
    public class HyperLinkAdapter : ControlRenderAdapter {

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            HyperLink control = (HyperLink)Control;
            control.NavigateUrl = AdapterUtils.UpdateUrl(control, control.NavigateUrl);
            // The image URL gets the same treatment as the link target, so both addresses are
            // rewritten.
            control.ImageUrl = AdapterUtils.UpdateUrl(control, control.ImageUrl);
        }
    }
}
