/*
 * Carries a module's WarningContext to the listeners of IModule.onWarning.
 */
using System;

namespace cz.GarviZo.Interfaces.Core
{
    public class ModuleWarningEventArgs : EventArgs
    {
        public WarningContext Context { get; private set; }

        public ModuleWarningEventArgs(WarningContext context)
        {
            Context = context;
        }
    }
}
