using cz.ZentaVia.Web.Components.xsd;

namespace cz.ZentaVia.Web.Components
{
    /// <summary>
    /// Data key processor
    /// </summary>
    public interface IMenuDataKeyProcessor
    {
        /// <summary>
        /// Process given menu item
        /// </summary>
        /// <param name="it">Processed item</param>
        void ProcessItem(item it);

        /// <summary>
        /// Process all menu data keys in a given menu
        /// </summary>
        /// <param name="menu">Proceseed menu</param>
        void ProcessMenu(menu menu);
    }
}
