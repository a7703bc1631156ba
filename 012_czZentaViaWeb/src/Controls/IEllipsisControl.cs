/*
 * Contract for a control with a settable maximum text length and a read-only OriginalText.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.Controls
{
    public interface IEllipsisControl
    {
        Int32 MaxTextLength { get; set; }

        String OriginalText { get; }
    }
}
