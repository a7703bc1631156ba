/*
 * After the base pre-render step, passes the PostBackUrl of any IButtonControl through
 * AdapterUtils.UpdateUrl.
 */
using System;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.ControlAdapters.UrlRewriting {

    /// <summary>
    /// UrlRewritring IButtonControl Control adapter.
    /// </summary>
    public class IButtonControlAdapter : ControlRenderAdapter {

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            IButtonControl control = (IButtonControl)Control;
            // The interface reference is cast back to Control because UpdateUrl is given the
            // control itself.
            control.PostBackUrl = AdapterUtils.UpdateUrl((Control)control, control.PostBackUrl);
        }
    }
}
