/*
 * Before the form renders, sets its action to the URL that the client requested, so a postback
 * returns to that address.
 */
using System;
using System.Web.UI.Adapters;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace cz.ZentaVia.Web.ControlAdapters.UrlRewriting {
    public class FormAdapter : ControlAdapter {
        protected override void Render(HtmlTextWriter writer)
        {
            HtmlForm control = (HtmlForm)Control;

            var context = System.Web.HttpContext.Current;
            // A non-empty X-Original-URL server variable takes precedence; otherwise the request's
            // RawUrl is used.
            string rawUrl = context.Request.ServerVariables["HTTP_X_ORIGINAL_URL"];
            if (string.IsNullOrEmpty(rawUrl))
            {
                rawUrl = context.Request.RawUrl;
            }

            control.Action = rawUrl;

            base.Render(writer);
        }
    }
}
