/*
 * Renders a text input followed by an inline script that turns it into a jQuery minicolors picker,
 * and reads the chosen color back from the posted form. The input is named by UniqueID, so the
 * page routes its posted value to LoadPostData. A changed value is stored in ViewState, and
 * RaisePostDataChangedEvent then raises ColorChanged. RgbaFormat switches the picker to rgb with
 * opacity and makes the Color getter convert the stored text through ColorCssHtmlParser.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using cz.ZentaVia.Core.Extensions;
using cz.ZentaVia.Web.Javascript;

namespace cz.ZentaVia.Web.Controls
{
    [ToolboxData("<{0}:ColorPicker runat=\"server\"></{0}:ColorPicker>")]
    [Themeable(true)]
    public class ColorPicker: Control, IPostBackDataHandler
    {
        #region public props

        string _cssUrl;
        [Themeable(true)]
        public string CssUrl
        {
            get { return _cssUrl; }
            set { _cssUrl = value; }
        }
        
        [Themeable(true)]
        public string CssClass
        {
            get { return (string)ViewState["css"] ?? null; }
            set { ViewState["css"] = value; }
        }

        public string Color
        {
            get
            {
                var col = (string) ViewState["color"];
                // Null or whitespace values are returned as stored; otherwise they are converted
                // only when RgbaFormat is set.
                return (col == null || String.IsNullOrWhiteSpace(col))? col : (RgbaFormat ? ColorCssHtmlParser.ToRGBACssFormat(col) : col);
            }
            set { ViewState["color"] = value; }
        }

        bool _displayInline = true;
        public bool DisplayInline
        {
            get { return _displayInline; }
            set { _displayInline = value; }
        }

        public enum ePosition
        {
            Bottom_Left,
            Top_Left,
            Bottom_Right,
            Top_Right,
        }

        ePosition _position = ePosition.Bottom_Left;
        public ePosition Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public string[] Swatches { get; set; }

        bool _rgbaFormat = false;
        [Themeable(true)]
        public bool RgbaFormat
        {
            get { return _rgbaFormat; }
            set { _rgbaFormat = value; }
        }

        #endregion

        #region events

        EventHandler<HtmlColorEventArgs> _colorChanged;
        public event EventHandler<HtmlColorEventArgs> ColorChanged
        {
            add { _colorChanged += value; }
            remove { _colorChanged -= value; }
        }

        #endregion

        #region overriden methods

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A hidden picker registers no scripts or stylesheet.
            if (!Visible) return;

            // An unset CssUrl falls back to the embedded minicolors stylesheet; the chosen URL is
            // kept in _cssUrl.
            if (String.IsNullOrEmpty(_cssUrl))
                _cssUrl = Page.ClientScript.GetWebResourceUrl(typeof (JavascriptNS),
                                                              "cz.ZentaVia.Web.Controls.CSS.jquery.minicolors.css");

            JQuery.RegisterClientScript(Page);
            HeadLinkCss.RegisterHeadCss(_cssUrl, Page);

            Page.ClientScript.RegisterClientScriptResource(typeof(JavascriptNS), "cz.ZentaVia.Web.Controls.JS.jquery.minicolors.js");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "minicolors " + CssClass);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "textbox");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Color);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.WriteLine();
            writer.WriteLine("<script type=\"text/javascript\">");

            var format = RgbaFormat ? "rgb": "hex";
            const string commandFormat =
                "$('#{0}').minicolors({{ inline: {1}, position: '{2}', opacity: {3}, format: '{4}', swatches: {5} }});";

            string swatches;
            // Each swatch is wrapped in single quotes as written, e.g. {"#fff", "#000"} gives
            // ['#fff','#000']. Otherwise the literal null is emitted.
            if (!Swatches.IsNullOrEmpty())
                swatches = "[" + string.Join(",", Swatches.Select(it => "'" + it + "'")) + "]";
            else
                swatches = "null";

            var inline = (_displayInline ? "true" : "false");
            // Maps the enum name to the plugin's position text, e.g. Bottom_Left gives "bottom
            // left".
            var position = _position.ToString().ToLower().Replace('_', ' ');
            var opacity = (RgbaFormat ? "true" : "false");

            var command = String.Format(commandFormat, ClientID, inline, position, opacity, format, swatches);

            writer.WriteLine(command);
            writer.WriteLine("</script>");
        }

        #endregion

        private void OnColorChanged()
        {
            if (_colorChanged == null) return;

            _colorChanged(this, new HtmlColorEventArgs(Color));
        }

        #region IPostBackDataHandler impl

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var htmlRGBAData = postCollection[postDataKey];

            // Comparison ignores case, so a posted "#FFFFFF" against a stored "#ffffff" counts as
            // unchanged and returns false. With RgbaFormat it is compared against the converted
            // value.
            if (String.Compare(htmlRGBAData, Color, StringComparison.InvariantCultureIgnoreCase) == 0) return false;

            // Stores the posted text as is; returning true makes the page call
            // RaisePostDataChangedEvent.
            Color = htmlRGBAData;

            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            OnColorChanged();
        }

        #endregion
    }

    /// <summary>
    /// Carries the color text as read from Color when ColorChanged is raised.
    /// </summary>
    public class HtmlColorEventArgs: EventArgs
    {
        public HtmlColorEventArgs(String color)
        {
            HtmlColor = color;
        }

        public string HtmlColor { get; set; }
    }
}
