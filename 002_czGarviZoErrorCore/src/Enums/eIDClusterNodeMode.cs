/*
 * Modes for obtaining the cluster node ID, numbered from 1.
 */
namespace cz.GarviZo.Error.Core.Enums {
    public enum eIDClusterNodeMode : byte {
        AppSettings = 1,
        Dynamic = 2,
        Static = 3
    }
}
