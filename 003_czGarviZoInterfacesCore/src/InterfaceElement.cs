using System.Configuration;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Module entry of the configuration: class name of the module (with its assembly) and its
    /// instance number.
    /// </summary>
    public class InterfaceElement : ConfigurationElement
    {
        [ConfigurationProperty("className", IsRequired = true)]
        public string className
        {
            get { return (string)this["className"]; }
            set { this["className"] = value; }
        }

        [ConfigurationProperty("currentInstanceOrd", IsRequired = true, IsKey = true)]
        public int currentInstanceOrd
        {
            get { return (int)this["currentInstanceOrd"]; }
            set { this["currentInstanceOrd"] = value; }
        }
    }
}
