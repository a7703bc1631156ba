/*
 * Declares Menu, a control with an empty constructor and no members beyond those it inherits from
 * Control.
 */
using System.Web.UI;

namespace cz.GarviZo.WebControls
{
    public class Menu : Control
    {
        public Menu()
        {
        }
    }
}
