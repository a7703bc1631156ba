/*
 * Contract for supplying a ClientAppBag with node, app and offset.
 */
namespace cz.GarviZo.Error.Core.Interfaces {
    public interface IErrorModuleClientDataProvider {
        Error.Core.DataBags.ClientAppBag getClientAppData();
    }
}
