/*
 * Links a CSS file into the page head. A control inside the head writes its link tag itself during
 * Render, using the _isInHeader flag set in OnLoad. Anywhere else, OnLoad calls RegisterHeadCss,
 * which adds a LiteralControl to Page.Header. RegisterHeadCss skips any URL, media and browser
 * combination already recorded in a list kept in Page.Items, so each combination is added once per
 * request; the in-head Render path does not consult that list. In the designer a placeholder box
 * is drawn instead.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.HtmlControls;
using System.Drawing;

namespace cz.ZentaVia.Web.Controls {
    /// <summary>
    /// Vlozi do hlavicky linkovaci element CSS.
    /// </summary>
    [ToolboxData("<{0}:HeadLinkCss runat=\"server\"></{0}:HeadLinkCss>")]
    [ToolboxBitmap(typeof(HeadLinkCss), "Images.headlinkcss.gif")]
    public class HeadLinkCss : Control {

        /// <summary>
        /// undefined leaves out the media attribute; other values are written as their enum name,
        /// such as media="print".
        /// </summary>
        public enum eMedia : byte { undefined, screen, print }

        private eMedia _media;
        private string _cssUrl;
        private bool _isInHeader;

        /// <summary>
        /// Gets or sets medium defined in link tag.
        /// </summary>
        [DefaultValue( eMedia.undefined )]
        public eMedia Media {
            get { return _media; }
            set { _media = value; }
        }

        /// <summary>
        /// Gets or sets the browser condition used to wrap CSS link inside if condition like following:
        /// <code>
        /// &lt;!--[if [browser]]&gt;
        /// &lt;link rel="stylesheet" type="text/css" href="URL" /&gt; AND MORE
        /// &lt;![endif]--&gt;
        /// </code> 
        /// </summary>
        [DefaultValue( (string)null)]
        public string Browser { get; set; }

        /// <summary>
        /// Gets or sets URL of CSS file
        /// </summary>
        public string CssUrl {
            get { return _cssUrl; }
            set { _cssUrl = value; }
        }

        public HeadLinkCss() : base() { }


        public HeadLinkCss(string url) {
            _cssUrl = url;
        }


        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);
            if (DesignMode) return;

            // Render reads this flag, so it relies on OnLoad having run first.
            _isInHeader = isInHeader();
            if (_isInHeader || !Visible || string.IsNullOrEmpty(_cssUrl)) return;
            // Outside the head there is nowhere to put the link without Page.Header, so this
            // throws.
            if (Page.Header == null)
                throw new NotImplementedException("HeadLinkCss control is not placed inside Head element and Page.Header is inaccessible");

            RegisterHeadCss(CssUrl, Page, Media, Browser);
        }

        protected override void Render(HtmlTextWriter writer) {
            // Outside the designer, a control inside the head writes its link here; elsewhere the
            // link reaches the page through the header controls instead.
            if (!DesignMode) {
                if (_isInHeader && !string.IsNullOrEmpty(_cssUrl))
                    writer.Write(getCssLinkText(_cssUrl[0] == '~' ? Page.ResolveUrl(_cssUrl) : _cssUrl, _media, Browser));
                return;
            }

            writer.Write("<table><tr><td style=\"font-family:arial; font-size: 12px;background-color:#DBDDE9; padding: 3px; border: solid 1px #9EA6CC; border-left-color: #C7CBE1; border-top-color:#C7CBE1 ;\"><b>HeadLink CSS</b> - {0} ({1})</td></tr></table>",
                    ID, _cssUrl);
        }





        /// <summary>
        /// Walks the whole ancestor chain, so any HtmlHead ancestor counts, not just the direct
        /// parent.
        /// </summary>
        private bool isInHeader() {
            Control c = Parent;
            while (c != null) {
                if (c is HtmlHead) return true;
                c = c.Parent;
            }
            return false;
        }


        /// <summary>
        /// This overload uses screen media, unlike the control's undefined default.
        /// </summary>
        public static void RegisterHeadCss(string cssUrl, System.Web.UI.Page p) {
            RegisterHeadCss(cssUrl, p, eMedia.screen, null);
        }

        public static void RegisterHeadCss(string cssUrl, System.Web.UI.Page p, eMedia media) {
            RegisterHeadCss(cssUrl, p, media, null);
        }

        public static void RegisterHeadCss(string cssUrl, System.Web.UI.Page p, eMedia media, string browser) {
            if (string.IsNullOrEmpty(cssUrl)) return;
            // Resolving before building the identifier makes "~/x.css" and its resolved form count
            // as the same style.
            if (cssUrl[0] == '~')
                cssUrl = p.ResolveUrl(cssUrl);

            string styleID = getStyleIdentificator(cssUrl, media, browser);
            if (IsStyleRegistered(p, styleID)) return;

            p.Header.Controls.Add(new LiteralControl(getCssLinkText(cssUrl, media, browser)));
            SetStyleRegistered(p, styleID);
        }


        private static string getCssLinkText(string cssUrl, eMedia media, string browser) {
            // Example: media print with browser "IE 8" gives the link with media="print" wrapped
            // in "<!--[if IE 8]>" and "<![endif]-->", each on its own line.
            string m = media == eMedia.undefined ? "" : " media=\"" + media.ToString() + "\"";

            string cssText = "<link rel=\"stylesheet\"" + m + " type=\"text/css\" href=\"" + cssUrl + "\" />";
            if (!string.IsNullOrEmpty(browser))
                cssText = "<!--[if " + browser + "]>\n" + cssText + "\n<![endif]-->\n";
            return cssText;
        }

        private static bool IsStyleRegistered(Page p, string identificator) {
            return getRegisteredStylesContainer(p).Contains(identificator);
        }

        private static void SetStyleRegistered(Page p, string identificator) {
            getRegisteredStylesContainer(p).Add(identificator);
        }


        private static string getStyleIdentificator(string url, eMedia media, string browser) {
            // A null browser adds nothing, so "/a.css" with screen media yields "/a.css^screen^".
            return url + '^' + media.ToString() + '^' + browser;
        }

        private static List<string> getRegisteredStylesContainer(Page p) {
            // Page.Items lives for the current request only, so registration starts over on every
            // request.
            List<string> urls = (List<string>)p.Items["cz.ZentaVia.Web.RegCss"];
            if (urls == null) {
                urls = new List<string>();
                p.Items["cz.ZentaVia.Web.RegCss"] = urls;
            }
            return urls;
        }
    }
}
