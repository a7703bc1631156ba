/*
 * Maps the configuration section read as GarviZo/InterfaceManager. Modules is the module
 * collection. LockSystems wraps a second collection, also named Modules, whose entries pair a lock
 * module class name with its "ip:port" text. Values come from the configuration system through the
 * base indexer.
 */
using System.Configuration;
using cz.GarviZo.Interfaces.Core;

namespace cz.GarviZo.Interfaces
{
    /// <summary>
    /// Section GarviZo/InterfaceManager: the modules and the lock systems served by lock servers.
    /// </summary>
    public class ModuleConfigSection : ConfigurationSection
    {
        /// <summary>
        /// An absent Modules element still gives an empty collection, not null.
        /// </summary>
        [ConfigurationProperty("Modules")]
        public InterfaceElementCollection Modules
        {
            get { return (InterfaceElementCollection)this["Modules"]; }
        }

        [ConfigurationProperty("LockSystems")]
        public LockSystemsElement LockSystems
        {
            get { return (LockSystemsElement)this["LockSystems"]; }
        }
    }

    /// <summary>
    /// In the file this nests as LockSystems, then Modules, then its entries.
    /// </summary>
    public class LockSystemsElement : ConfigurationElement
    {
        [ConfigurationProperty("Modules")]
        public LockSystemElementCollection Modules
        {
            get { return (LockSystemElementCollection)this["Modules"]; }
        }
    }

    public class LockSystemElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new LockSystemElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((LockSystemElement)element).IPAddress;
        }
    }

    /// <summary>
    /// Lock system: class name of its ILockModule (with its assembly) and the "ip:port" its
    /// lock server listens on.
    /// </summary>
    public class LockSystemElement : ConfigurationElement
    {
        /// <summary>
        /// IsRequired makes loading fail when the attribute is missing.
        /// </summary>
        [ConfigurationProperty("ClassName", IsRequired = true)]
        public string ClassName
        {
            get { return (string)this["ClassName"]; }
            set { this["ClassName"] = value; }
        }

        /// <summary>
        /// Despite its name this is the whole "ip:port" text, not an IPAddress.
        /// </summary>
        [ConfigurationProperty("IPAddress", IsRequired = true, IsKey = true)]
        public string IPAddress
        {
            get { return (string)this["IPAddress"]; }
            set { this["IPAddress"] = value; }
        }
    }
}
