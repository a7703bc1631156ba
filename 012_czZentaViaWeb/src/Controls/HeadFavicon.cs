/*
 * Puts a shortcut-icon link into the page head. A control nested inside the HtmlHead writes the
 * link itself during Render. Placed anywhere else, it writes the link in OnLoad into one
 * LiteralControl, which is added to Page.Header and cached in Page.Items. Repeated registrations
 * therefore replace a single link instead of adding more. In the designer, only a placeholder
 * table is rendered.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace cz.ZentaVia.Web.Controls
{
    [ToolboxData("<{0}:HeadFavicon runat=\"server\"></{0}:HeadFavicon>")]
    public class HeadFavicon : Control
    {
        public string IconUrl { get { return _iconUrl; } set { _iconUrl = value; } }

        private string _iconUrl;
        private bool _isInHeader;

        public HeadFavicon()
        { }

        public HeadFavicon(string url)
        {
            _iconUrl = url;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
                return;

            // In the head, the control renders the link itself; elsewhere the link is added through
            // the shared literal instead.
            _isInHeader = isInHeader();
            // Hidden controls and empty URLs register nothing; controls in the head are left to
            // Render.
            if (_isInHeader || !Visible || string.IsNullOrEmpty(_iconUrl))
                return;

            if (Page.Header == null)
                throw new NotImplementedException("HeadFavicon control is not placed inside Head element and Page.Header is inaccessible");

            RegisterHeadFavicon(IconUrl, Page);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // At runtime only a control placed in the head renders the link; otherwise it goes through
            // the head literal. The table is only a designer placeholder.
            if (!DesignMode)
            {
                // Uses _isInHeader computed in OnLoad; URLs starting with '~' are resolved
                // relative to the application, others are written unchanged.
                if (_isInHeader && !string.IsNullOrEmpty(_iconUrl))
                    writer.Write("<link rel=\"shortcut icon\" href=\"" + (_iconUrl[0] == '~' ? ResolveUrl(_iconUrl) : _iconUrl) + "\" />");
                return;
            }

            writer.Write("<table><tr><td style=\"font-family:arial; font-size: 12px;background-color:#DBDDE9; padding: 3px; border: solid 1px #9EA6CC; border-left-color: #C7CBE1; border-top-color:#C7CBE1 ;\"><b>Head Favicon</b> - {0} ({1})</td></tr></table>", ID, _iconUrl);
        }

        private bool isInHeader()
        {
            // Walks every ancestor, so a control nested deeper inside the head still counts.
            for (Control c = Parent; c != null; c = c.Parent)
                if (c is HtmlHead)
                    return true;

            return false;
        }

        /// <summary>
        /// Static, so a page can set the favicon without the control; an empty URL is ignored, and
        /// each call replaces the shared literal's text, so the last call wins.
        /// </summary>
        public static void RegisterHeadFavicon(String iconUrl, Page p)
        {
            if (string.IsNullOrEmpty(iconUrl))
                return;

            if (iconUrl[0] == '~')
                iconUrl = p.ResolveUrl(iconUrl);

            LiteralControl lc = getFaviconContainer(p);
            string s = "<link rel=\"shortcut icon\" href=\"" + iconUrl + "\" />";
            lc.Text = s;
        }

        private static LiteralControl getFaviconContainer(Page p)
        {
            // The Page.Items key gives one literal per page request; on first use Page.Header must
            // exist, because the literal is added to it.
            LiteralControl res = (LiteralControl)p.Items["cz.ZentaVia.Web.Favicon"];
            if (res == null)
            {
                res = new LiteralControl();
                p.Header.Controls.Add(res);
                p.Items["cz.ZentaVia.Web.Favicon"] = res;
            }
            return res;
        }
    }
}
