/*
 * After the base pre-render step, replaces an Image control's ImageUrl with the value that
 * AdapterUtils.UpdateUrl returns for it.
 */
using System;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.ControlAdapters.UrlRewriting {

    /// <summary>
    /// UrlRewritring Image Control adapter.
    /// </summary>
    public class ImageAdapter : ControlRenderAdapter {

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            Image control = (Image)Control;
            control.ImageUrl = AdapterUtils.UpdateUrl(control, control.ImageUrl);
        }
    }
}
