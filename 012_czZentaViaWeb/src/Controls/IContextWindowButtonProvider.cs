/*
 * Supplies the web controls to use as context window buttons, as an array.
 */
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.Controls
{
    public interface IContextWindowButtonProvider
    {
        WebControl[] GetButtons();
    }
}
