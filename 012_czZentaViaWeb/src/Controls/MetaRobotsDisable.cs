/*
 * Adds a robots noindex,nofollow meta tag. A control inside the head renders the tag itself, using
 * the _isInHeader flag set in OnLoad; anywhere else, OnLoad calls WebUtils.DisableRobots to add
 * the tag to Page.Header. In the designer a placeholder box is drawn instead.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace cz.ZentaVia.Web.Controls {
    [ToolboxData("<{0}:MetaRobotsDisable runat=\"server\"></{0}:MetaRobotsDisable>")]
    public class MetaRobotsDisable : Control {

        private bool _isInHeader;

        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);
            if (DesignMode) return;

            // Render reads this flag, so it relies on OnLoad having run first.
            _isInHeader = isInHeader();
            if (_isInHeader || !Visible) return;
            if (Page.Header == null)
                throw new NotImplementedException("HeadLinkCss control is not placed inside Head element and Page.Header is inaccessible");

            WebUtils.DisableRobots(Page);
        }

        protected override void Render(HtmlTextWriter writer) {
            if (DesignMode) {
                writer.Write("<table><tr><td style=\"font-family:arial; font-size: 12px;background-color:#DBDDE9; padding: 3px; border: solid 1px #9EA6CC; border-left-color: #C7CBE1; border-top-color:#C7CBE1 ;\"><b>MetaRobotsDisable</b> - {0}</td></tr></table>",
                    ID);
                return;
            }
            // Outside the head nothing is written here, because OnLoad has already put the tag
            // into Page.Header.
            if (!Visible || !_isInHeader) return;

            writer.AddAttribute(HtmlTextWriterAttribute.Name, "robots");
            writer.AddAttribute(HtmlTextWriterAttribute.Content, "noindex,nofollow");
            writer.RenderBeginTag(HtmlTextWriterTag.Meta);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Any HtmlHead ancestor counts, not only the direct parent.
        /// </summary>
        private bool isInHeader() {
            Control c = Parent;
            while (c != null) {
                if (c is HtmlHead) return true;
                c = c.Parent;
            }
            return false;
        }

    }
}
