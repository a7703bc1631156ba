using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Globalization;
using cz.ZentaVia.Core;

namespace cz.ZentaVia.Web.Controls
{
    /// <summary>
    /// The member names, including "bellow", are lowercase and likely passed to the client as they
    /// are, so changing their spelling or case may break the client side.
    /// </summary>
    public enum eCalendarPosition : Int32
    {
        /// <summary>
        /// Automatic - in case there is a space bellow, the calendar control is opened bellow, in other case it is oppened above
        /// </summary>
        auto = 0,
        /// <summary>
        /// Calendar control is always opened above the textbox
        /// </summary>
        above = 1,
        /// <summary>
        /// Calendar control is always opened bellow the textbox
        /// </summary>
        bellow = 2,
    }
}
