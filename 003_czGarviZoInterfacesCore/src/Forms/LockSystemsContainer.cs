using System.Drawing;

namespace cz.GarviZo.Interfaces.Core.Forms
{
    /// <summary>
    /// View of a lock server: the lock system's icon and its count of coded cards.
    /// </summary>
    public class LockSystemsContainer : ModuleContainer
    {
        public LockSystemsContainer(IModule module, Bitmap icon, string countText)
            : base(module, icon, countText)
        {
        }
    }
}
