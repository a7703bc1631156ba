/*
 * Hyperlink that puts a span inside the anchor around its contents: RenderBeginTag writes the
 * opening span just after the anchor tag, and RenderEndTag closes it just before the end tag. New
 * instances start with the CSS class "button-a".
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.GarviZo.WebControls
{
    public class AdvancedHyperlink : HyperLink
    {
        public AdvancedHyperlink()
        {
            this.CssClass = "button-a";
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            base.RenderBeginTag(writer);
            writer.Write("<span>");

        }
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            writer.Write("</span>");
            base.RenderEndTag(writer);
        }
    }
}
