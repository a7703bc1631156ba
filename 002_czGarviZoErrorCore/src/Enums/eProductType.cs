/*
 * Product an error belongs to; 0 stands for global.
 */
namespace cz.GarviZo.Error.Core.Enums {
    public enum eProductType {
        Global = 0,
        GarviZo = 2,
        Vento = 3,
        Libero = 4,
        Confero = 5,
    }
}
