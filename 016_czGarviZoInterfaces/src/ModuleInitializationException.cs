using System;

namespace cz.GarviZo.Interfaces
{
    /// <summary>
    /// A configured module could not be created.
    /// </summary>
    public class ModuleInitializationException : ApplicationException
    {
        public string ClassName { get; private set; }

        public ModuleInitializationException(string className, string message)
            : base(message)
        {
            ClassName = className;
        }
    }
}
