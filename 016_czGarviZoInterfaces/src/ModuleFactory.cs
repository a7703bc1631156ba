using System;
using System.Collections.Generic;
using cz.GarviZo.Interfaces.Core;

namespace cz.GarviZo.Interfaces
{
    /// <summary>
    /// Creates the modules named in the configuration by their class names.
    /// </summary>
    public class ModuleFactory
    {
        public IModule[] getModulesFromConfig()
        {
            List<IModule> modules = new List<IModule>();
            ModuleConfigSection section = GetConfigSection();

            for (int i = 0; i < section.Modules.Count; i++)
            {
                string className = section.Modules[i].className;
                IModule module = CreateInstance<IModule>(className);
                if (module == null)
                {
                    throw new ModuleInitializationException(className, "Unable to initialize module: " + className);
                }
                modules.Add(module);
            }
            return modules.ToArray();
        }

        /// <summary>
        /// The section GarviZo/InterfaceManager; its absence stops the load with an exception.
        /// </summary>
        internal static ModuleConfigSection GetConfigSection()
        {
            ModuleConfigSection section = (ModuleConfigSection)System.Configuration.ConfigurationManager.GetSection("GarviZo/InterfaceManager");
            if (section == null)
            {
                throw new ApplicationException("Unable to initialize settings for modules");
            }
            return section;
        }

        /// <summary>
        /// Creates an instance of the class given by its assembly qualified name; null when the
        /// class is not found or is not a T.
        /// </summary>
        public static T CreateInstance<T>(string className) where T : class
        {
            Type type = Type.GetType(className);
            if (type == null)
            {
                return null;
            }
            return Activator.CreateInstance(type, true) as T;
        }
    }
}
