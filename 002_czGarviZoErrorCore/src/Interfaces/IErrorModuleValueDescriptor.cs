/*
 * Lets a session value supply its own text for WebContext's capture.
 */
namespace cz.GarviZo.Error.Core.Interfaces {
    public interface IErrorModuleValueDescriptor {
        string getValueDescriptor();
    }
}
