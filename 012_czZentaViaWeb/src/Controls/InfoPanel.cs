using System;
using System.Web;
using System.Web.UI;
using cz.ZentaVia.Web.Javascript;
using cz.ZentaVia.Web.Controls;

namespace cz.ZentaVia.Web.Controls {
    /// <summary>
    /// Summary description for InfoPanel.
    /// </summary>
    [ToolboxData("<{0}:InfoPanel runat=\"server\"></{0}:InfoPanel>")]
    [Themeable(true)]
    public class InfoPanel : Control {

        public enum eStyle : byte {
            /// <summary>
            /// Chybova hlaska - cervene pozadi
            /// </summary>
            Error,
            /// <summary>
            /// Normalni informacni hlaska se zlutym pozadim
            /// </summary>
            YellowInfo,
            /// <summary>
            /// Varovna hlaska
            /// </summary>
            YellowWarning,
            /// <summary>
            /// Standardni informacni hlaska s zelenym pozadim
            /// </summary>
            GreenInfo
        }

        private string _cssUrl;
        private bool _fullWidth;
        private bool _includeCssFile = true;

        /// <summary>
        /// Whether to include predefined CSS file which controls appearance. The default CSS location is</br>
        /// <code>web/Controls/css/infopanel.css</code>
        /// </summary>
        [Themeable(true)]
        public bool IncludeCssFile {
            get { return _includeCssFile; }
            set { _includeCssFile = value; }
        }

        /// <summary>
        /// Gets or sets CSS URL. When empty predefined URL is used.
        /// </summary>
        [Themeable(true)]
        public string CssUrl {
            get { return _cssUrl; }
            set { _cssUrl = value; }
        }

        /// <summary>
        /// Whether to display panel with full width (in WIDE CSS this is 940px)
        /// </summary>
        public bool FullWidth {
            get { return _fullWidth; }
            set { _fullWidth = value; }
        }

        [Themeable(true)]
        public string CssClass {
            // When no class is set, it falls back to "infopanel".
            get { return (string)ViewState["css"] ?? "infopanel"; }
            set { ViewState["css"] = value; }
        }

        public eStyle DisplayStyle {
            get {
                object o = ViewState["dstyle"];
                // The style is kept in view state as a byte. When it has not been set, it defaults
                // to GreenInfo.
                return o == null ? eStyle.GreenInfo : (eStyle)(byte)o;
            }
            set { ViewState["dstyle"] = (byte)value; }
        }

        public string Message {
            get { return (ViewState["message"] == null) ? string.Empty : ViewState["message"].ToString(); }
            set { ViewState["message"] = value; }
        }

        /// <summary>
        /// Zobrazi varovnou hlasku.
        /// </summary>
        /// <param name="message">Text infopanelu.</param>
        public void ShowWarning(string message) {
            Show(eStyle.YellowWarning, message);
        }

        /// <summary>
        /// Zobrazi chybovou hlasku.
        /// </summary>
        /// <param name="message">Text infopanelu.</param>
        public void ShowError(string message) {
            Show(eStyle.Error, message);
        }

        /// <summary>
        /// Zobrazi informacni hlasku s Zelenym podkladem.
        /// </summary>
        /// <param name="message">Text infopanelu</param>
        public void ShowInfoGreen(string message) {
            Show(eStyle.GreenInfo, message);
        }

        /// <summary>
        /// Zobrazi informacni hlasku se Zlutym podkladem.
        /// </summary>
        /// <param name="message">Text infopanelu</param>
        public void ShowInfoYellow(string message) {
            Show(eStyle.YellowInfo, message);
        }

        /// <summary>
        /// Zobrazi vybranou hlasku, urcenou parametrem <paramref name="style"/>.
        /// </summary>
        /// <param name="style">Typ displaye: Error, YellowInfo, YellowWarning, GreenInfo.</param>
        /// <param name="message">Text infopanelu.</param>
        public void Show(eStyle style, string message) {
            DisplayStyle = style;
            Message = message;
            // Setting Visible to true lets a panel that was hidden in markup appear once a message
            // is shown.
            Visible = true;
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);

            // The embedded stylesheet is used unless CssUrl is given. In either case HeadLinkCss
            // removes duplicate links when several panels are on one page.
            if (!_includeCssFile) return;

            if (string.IsNullOrEmpty(_cssUrl))
                _cssUrl = Page.ClientScript.GetWebResourceUrl(typeof(JavascriptNS), "cz.ZentaVia.Web.Controls.CSS.infopanel.css");

            HeadLinkCss.RegisterHeadCss(_cssUrl, Page);
        }

        protected override void Render(HtmlTextWriter writer) {
            string type = DisplayStyle.ToString().ToLower();
            if (FullWidth) type += " full";

            // The CSS class values are written without encoding, while the message text is
            // HTML-encoded.
            writer.Write("<div class=\"" + CssClass + "\"><table class=\"" + type + "\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" runat=\"server\" id=\"tblPanel\"><tr><td class=\"icon\">&nbsp;</td><td class=\"message\">");
            HttpUtility.HtmlEncode(Message, writer);

            // Child controls render inside the message cell, after the message text.
            base.Render(writer);

            writer.Write("</td></tr></table></div>");
        }
    }
}
