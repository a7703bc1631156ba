/*
 * Kind of environment a captured context came from; WebContext uses Web.
 */
namespace cz.GarviZo.Error.Core.Enums {
    public enum eContextType : byte {
        WinForms = 1,
        Web = 2,
        WinConsole = 3,
        WPF = 4,
    }
}
