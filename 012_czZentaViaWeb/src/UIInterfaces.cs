using System;
using System.Web.UI;

namespace cz.ZentaVia.Web
{
    /// <summary>
    /// Common checked-state contract for checkbox-like controls.
    /// </summary>
    public interface ICheckBoxControl
    {
        Boolean Checked { get; set; }
    }

    /// <summary>
    /// Interface fu the dynamic report generator
    /// </summary>
    public interface IDynamicReportColumn
    {
        /// <summary>
        /// Column header title
        /// </summary>
        String HeaderText { get; }

        /// <summary>
        /// Dynamic column bit
        /// </summary>
        Byte DynamicColumnBit { get; set; }
    }

    /// <summary>
    /// Provides access to the view state
    /// </summary>
    public interface IViewStateContainer
    {
        /// <summary>
        /// Exposes a control's ViewState to outside code.
        /// </summary>
        StateBag ViewState { get; }
    }
}
