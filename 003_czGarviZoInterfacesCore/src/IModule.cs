/*
 * Contract between a module and its host: the lifecycle calls Initialize, Start and Stop, the
 * module's identity, state, view and log, and events for updates, errors and warnings.
 */
using System;
using System.Collections.Generic;
using cz.GarviZo.Interfaces.Core.Forms;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Module hosted by the Interface Manager, with its own view in the main window.
    /// </summary>
    public interface IModule
    {
        IModuleHost Host { get; set; }

        ModuleContainer View { get; }

        ILogger Log { get; }

        eModuleState State { get; set; }

        Guid ModuleGuid { get; }

        string ModuleName { get; }

        string ModuleLanguage { get; set; }

        bool Initialize();

        bool Start();

        void Stop();

        Dictionary<string, object> getModuleState();

        List<ModuleExtOperation> GetExtOperations();

        /// <summary>
        /// ModuleContainer subscribes here to refresh its state and counter labels.
        /// </summary>
        event EventHandler<InfoUpdateEventArgs> onInfoUpdate;

        event EventHandler<ModuleErrorEventArgs> onError;

        event EventHandler<ModuleWarningEventArgs> onWarning;
    }
}
