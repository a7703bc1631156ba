/*
 * Renders a TextBox by writing its opening and closing tags itself. Only in multi-line mode, where
 * the control is a textarea, does it HTML-encode the text between those tags.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.ControlAdapters.AntiXss40 {

    /// <summary>
    /// Antixss 4.0 Control adapter.
    /// </summary>
    public class TextAreaAntiXss40Adapter : ControlAdapter {

        protected override void Render(HtmlTextWriter writer) {
            TextBox control = (TextBox)Control;

            control.RenderBeginTag(writer);

            if (control.TextMode == TextBoxMode.MultiLine) {
                HttpUtility.HtmlEncode(control.Text, writer);
                control.RenderEndTag(writer);
            }
            else {
                // Single-line boxes carry their value in the begin tag, so nothing is written
                // between the tags.
                control.RenderEndTag(writer);
            }
        }
    }
}
