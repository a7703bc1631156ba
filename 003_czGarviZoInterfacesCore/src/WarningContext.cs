using System;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Warning of a module, shown by the host in the Warning window.
    /// </summary>
    public class WarningContext
    {
        public IModule Module { get; private set; }

        public string Message { get; private set; }

        public string HelpLink { get; private set; }

        public DateTime Time { get; private set; }

        public WarningContext(IModule module, string message, string helpLink)
        {
            Module = module;
            Message = message;
            HelpLink = helpLink;
            Time = DateTime.Now;
        }
    }
}
