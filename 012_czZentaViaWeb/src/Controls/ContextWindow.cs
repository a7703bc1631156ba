/*
 * Server control that registers the client scripts a page needs to open context windows, plus
 * static helpers that build the JavaScript call that opens one. At pre-render it registers, once
 * per page, a script block setting a debug flag and the application root, then the SimpleModal
 * scripts with the optional CssUrl, then the embedded cntxwindow.js resource. At run time it
 * renders no markup, and only the designer shows a labelled box.
 */
using System;
using System.Web.UI;

namespace cz.ZentaVia.Web.Controls
{
    [ToolboxData("<{0}:ContextWindow runat=\"server\"></{0}:ContextWindow>")]
    public class ContextWindow : System.Web.UI.Control
    {
        private string _cssUrl;

      


        public string CssUrl
        {
            get { return _cssUrl; }
            set { _cssUrl = value; }
        }

        #region Methods

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Type insertType = typeof(Javascript.JavascriptNS);
            // The registration check keeps a second ContextWindow on the same page from
            // registering the scripts again.
            if (Page.ClientScript.IsClientScriptBlockRegistered(insertType, "ContextWindow"))
                return;

            // ResolveUrl("~") gives the application root, for example "/app/", which the client
            // script reads from _cntxAppRoot.
            Page.ClientScript.RegisterClientScriptBlock(insertType, "ContextWindow", "var _cntxWindowDebug = false; var _cntxAppRoot = '" + ResolveUrl("~") + "'; ", true);
            cz.ZentaVia.Web.Javascript.SimpleModal.RegisterClientScript(Page, CssUrl);
            Page.ClientScript.RegisterClientScriptResource(insertType, "cz.ZentaVia.Web.Controls.JS.cntxwindow.js");
        }

        public static string getJavascriptCall(String url, String callback, string queryString) 
        {
            return getJavascriptCall(url, callback, queryString, false, false);
        }

        public static string getJavascriptCall(String url, String callback, string queryString, bool includeJavascriptPrefix, bool callCallbackOnClose)
        {
            // Arguments are placed verbatim between single quotes. For example, ("Edit.aspx",
            // "reload", "id=5") gives CntxWindowShow('Edit.aspx', 'reload', 'id=5', false);.
            string js = string.Format("CntxWindowShow('{0}', '{1}', '{2}', {3});", url, callback, queryString, callCallbackOnClose ? "true" : "false");

            // With the prefix the string can be used as an href, for example
            // "javascript:CntxWindowShow(...)".
            if (!includeJavascriptPrefix) return js;
            else return "javascript:" + js;

        }


        protected override void Render(HtmlTextWriter writer)
        {
            if (this.DesignMode)
            {
                writer.Write("<table><tr><td style=\"font-family:arial; font-size: 12px;background-color:#DBDDE9; padding: 3px; border: solid 1px #9EA6CC; border-left-color: #C7CBE1; border-top-color:#C7CBE1 ;\"><b>ContextWindow</b> - {0}</td></tr></table>", this.ID);
                return;
            }
        }


        #endregion

    }

}
