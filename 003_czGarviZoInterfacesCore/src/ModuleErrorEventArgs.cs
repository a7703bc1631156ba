/*
 * Carries a module's ErrorContext to the listeners of IModule.onError.
 */
using System;

namespace cz.GarviZo.Interfaces.Core
{
    public class ModuleErrorEventArgs : EventArgs
    {
        public ErrorContext Context { get; private set; }

        public ModuleErrorEventArgs(ErrorContext context)
        {
            Context = context;
        }
    }
}
