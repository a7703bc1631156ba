using System;

namespace cz.ZentaVia.Web.Components
{
    /// <summary>
    /// Menu item state
    /// </summary>
    public enum eItemState : Byte
    {
        /// <summary>
        /// Item is active, both visible and enabled
        /// </summary>
        Active = 1,
        /// <summary>
        /// Item is visible but disabled
        /// </summary>
        Disabled = 2,
        /// <summary>
        /// Item is hidden
        /// </summary>
        Hidden = 3
    }
}
