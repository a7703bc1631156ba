using System;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Extra operation a module offers in its context menu entry.
    /// </summary>
    public class ModuleExtOperation
    {
        public string Name { get; set; }

        public EventHandler Operation { get; set; }
    }
}
