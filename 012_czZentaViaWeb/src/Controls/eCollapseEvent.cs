using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.Controls
{
    /// <summary>
    /// Collapse state change event source
    /// </summary>
    public enum eCollapseEvent : Byte
    {
        /// <summary>
        /// Event raised on button click
        /// </summary>
        ButtonClick = 0,
        /// <summary>
        /// Event raised on header click
        /// </summary>
        HeaderClick = 1,
        /// <summary>
        /// Event raised on header icon click
        /// </summary>
        PicClick = 2
    }
}
