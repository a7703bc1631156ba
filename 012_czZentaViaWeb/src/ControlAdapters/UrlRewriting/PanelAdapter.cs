/*
 * After the base pre-render step, replaces a Panel's BackImageUrl with the value that
 * AdapterUtils.UpdateUrl returns for it.
 */
using System;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.ControlAdapters.UrlRewriting {

    /// <summary>
    /// UrlRewritring Panel Control adapter.
    /// </summary>
    public class PanelAdapter : ControlRenderAdapter {

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            Panel control = (Panel)Control;
            control.BackImageUrl = AdapterUtils.UpdateUrl(control, control.BackImageUrl);
        }
    }
}
