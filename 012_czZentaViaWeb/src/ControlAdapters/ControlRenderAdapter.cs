using System.Reflection;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.ControlAdapters {

    /// <summary>
    /// Base of the WebControl adapters: renders the control through its own Render, so subclasses that
    /// draw themselves keep doing so. On Mono, WebControl.Render hands over to the adapter again; that
    /// second call renders the base type's tags and contents instead of looping.
    /// </summary>
    public class ControlRenderAdapter : ControlAdapter {

        private static readonly MethodInfo RenderContentsMethod =
            typeof(WebControl).GetMethod("RenderContents", BindingFlags.Instance | BindingFlags.NonPublic);

        private bool _rendering;

        protected override void Render(HtmlTextWriter writer) {
            if (!_rendering) {
                _rendering = true;
                try { base.Render(writer); }
                finally { _rendering = false; }
                return;
            }

            WebControl control = (WebControl)Control;
            control.RenderBeginTag(writer);
            RenderContentsMethod.Invoke(control, new object[] { writer });
            control.RenderEndTag(writer);
        }
    }
}
