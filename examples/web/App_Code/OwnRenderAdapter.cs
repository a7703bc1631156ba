using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;

// Site adapter of the example app: renders a control through its own Render. App_Browsers gives it to
// the 001/012 controls that draw themselves in Render (001 TextBox with Calendar/FormTextBox/FormCalendar,
// FramePanel, MenuFramePanel, AdvancedHyperlink, 012 EllipsisHyperlink), whose base types (TextBox, Panel,
// HyperLink) get 012's AntiXss and URL-rewriting adapters, which render only the base type's tags.
public class OwnRenderAdapter : System.Web.UI.Adapters.ControlAdapter
{
    private static readonly MethodInfo RenderContentsMethod =
        typeof(WebControl).GetMethod("RenderContents", BindingFlags.Instance | BindingFlags.NonPublic);

    private bool _rendering;

    protected override void Render(HtmlTextWriter writer)
    {
        if (!_rendering)
        {
            _rendering = true;
            try { base.Render(writer); }
            finally { _rendering = false; }
            return;
        }

        // The control's Render called its base WebControl.Render, which hands over to the adapter
        // again: the base type's tags and contents.
        WebControl control = (WebControl)Control;
        control.RenderBeginTag(writer);
        RenderContentsMethod.Invoke(control, new object[] { writer });
        control.RenderEndTag(writer);
    }
}
