/*
 * Calendar modes with fixed Int32 values 0 to 2, where single is the default zero value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.ZentaVia.Core;

namespace cz.ZentaVia.Web.Controls
{
    public enum eCalendarMode : Int32
    {
        single = 0,
        multiple = 1,
        range = 2
    }
}
