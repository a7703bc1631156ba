using System.Text;
using cz.ZentaVia.Web.Components.xsd;

namespace cz.ZentaVia.Web.Components
{
    /// <summary>
    /// Menu renderer engine
    /// </summary>
    public interface IMenuRenderer
    {
        /// <summary>
        /// Renders the menu
        /// </summary>
        /// <param name="menuRoot">Root node to be rendered</param>
        /// <param name="sb">Target string builder</param>
        void RenderMenu(menudef menuRoot, StringBuilder sb);
    }
}
