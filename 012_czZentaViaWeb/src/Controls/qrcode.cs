/*
 * Renders an empty div or span carrying this control's client ID, followed by a script that fills
 * it with a QR code through the qrcode.min.js client library. OnPreRender registers that library
 * as an embedded resource, together with jQuery. Size, colours, CSS class and Data are stored in
 * view state. DisplayType and CorrectionLevel are plain fields, so values set in code on an
 * earlier request are not restored on postback.
 */
using System;
using System.Web;
using System.Web.UI;
using cz.ZentaVia.Web.Javascript;

namespace cz.ZentaVia.Web.Controls
{
    [ToolboxData("<{0}:QRCode runat=\"server\"></{0}:QRCode>")]
    [Themeable(true)]
    public class QRCode : Control
    {
        public enum eCorrectionLevel { L, M, Q, H }
        public enum eDisplayType { DIV, SPAN, SVG }

        /// <summary>
        /// Placeholders: {0} client ID, also the container's id; {1} size for width and height; {2}
        /// and {3} dark and light colours; {4} SVG flag; {5} encoded data; {6} correction level
        /// name. Doubled braces are literal braces for string.Format.
        /// </summary>
        private static string jsTemplate = " var {0}_cnt = new QRCode(document.getElementById(\"{0}\")," +
                                        " {{ width : {1}, height : {1}, colorDark: \"{2}\", colorLight: \"{3}\"," +
                                        " useSVG: {4}, text: \"{5}\", correctLevel : QRCode.CorrectLevel.{6} }}); ";

        [Themeable(true)] 
        public string CssClass { get { return (string)ViewState["css"] ?? null; } set { ViewState["css"] = value; } }
        [Themeable(true)] 
        public string ColorDark { get { return (string)ViewState["cd"]; } set { ViewState["cd"] = value; } }
        [Themeable(true)] 
        public string ColorLight { get { return (string)ViewState["cl"]; } set { ViewState["cl"] = value; } }
        public eDisplayType DisplayType { get { return _displayType; } set { _displayType = value; } }
        public eCorrectionLevel CorrectionLevel { get { return _correctionLevel; } set { _correctionLevel = value; } }
        /// <summary>
        /// Defaults to 128 pixels when unset and also sets the container's CSS width and height.
        /// </summary>
        public int Size { get { return (int)(ViewState["s"] ?? 128); } set { ViewState["s"] = value; } }
        public string Data { get { return (string)ViewState["data"]; } set { ViewState["data"] = value; } }

        private eDisplayType _displayType;
        /// <summary>
        /// Correction level defaults to H; display type defaults to DIV, the enum's first value.
        /// </summary>
        private eCorrectionLevel _correctionLevel = eCorrectionLevel.H;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Hidden controls skip script registration.
            if (!Visible) return;

            JQuery.RegisterClientScript(Page);
            Page.ClientScript.RegisterClientScriptResource(typeof(JavascriptNS), "cz.ZentaVia.Web.Controls.JS.qrcode.min.js");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Empty or whitespace Data renders nothing, not even the container.
            if (string.IsNullOrWhiteSpace(Data)) return;

            base.Render(writer);
            RenderContainer(writer);

            writer.WriteLine();
            writer.WriteLine("<script type=\"text/javascript\">");

            string useSvg = _displayType == eDisplayType.SVG ? "true" : "false";
            // Data is encoded as a JavaScript string; the correction level is written by its enum
            // name as the QRCode.CorrectLevel member, while colours are inserted as given.
            writer.WriteLine(jsTemplate, ClientID, Size, ColorDark, ColorLight, useSvg, HttpUtility.JavaScriptStringEncode(Data), _correctionLevel);

            writer.WriteLine("</script>");
        }

        private void RenderContainer(HtmlTextWriter writer)
        {
            string size = string.Format("{0}px", Size);
            // Style and class attributes queue on the writer and attach to the next tag begun, so
            // they must be added before RenderBeginTag.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, size);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, size);
            if (!string.IsNullOrWhiteSpace(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);

            switch (_displayType)
            {
                case eDisplayType.DIV:
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
                        writer.RenderBeginTag("div");
                        writer.RenderEndTag();
                        break;
                    }
                case eDisplayType.SPAN:
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
                        writer.RenderBeginTag("span");
                        writer.RenderEndTag();
                        break;
                    }
                case eDisplayType.SVG:
                    throw new NotImplementedException("SVG rendering is not supported");
                default:
                    throw new NotImplementedException("Display type: " + _displayType.ToString());
            }
        }
    }
}
