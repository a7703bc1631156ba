namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Application that shows the modules; a module registers itself when its Host is set.
    /// </summary>
    public interface IModuleHost
    {
        void RegisterModule(IModule module);

        IModule getModule(int index);
    }
}
