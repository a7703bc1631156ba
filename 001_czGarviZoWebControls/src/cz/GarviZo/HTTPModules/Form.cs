/*
 * Server form that writes its own attribute list without the base attribute rendering. It writes
 * name and method first, then the remaining custom attributes, then id as the client ID when an ID
 * is set.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Web.UI;

namespace cz.GarviZo.HTTPModules
{
    [ToolboxData("<{0}:Form method=\"post\" runat=\"server\"> </{0}:Form>")]
    public class Form : System.Web.UI.HtmlControls.HtmlForm
    {

        protected override void RenderAttributes(HtmlTextWriter writer)
        {
            writer.WriteAttribute("name", this.Name);
            this.Attributes.Remove("name");

            writer.WriteAttribute("method", this.Method);
            this.Attributes.Remove("method");

            this.Attributes.Render(writer);

            this.Attributes.Remove("action");

            if (this.ID != null)
                writer.WriteAttribute("id", base.ClientID);
        }
    }
}
