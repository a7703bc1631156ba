using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Settings of a module read from its XML settings file. The properties of a derived class
    /// keep their values in the store under their own names, so a value missing in the file
    /// throws when it is read.
    /// </summary>
    [Serializable]
    public abstract class ModuleSettingsBase
    {
        protected Dictionary<string, object> _settings = new Dictionary<string, object>();

        public object this[string key]
        {
            get { return _settings[key]; }
            set { _settings[key] = value; }
        }

        /// <summary>
        /// Reads the settings file; its root element is the one named by the class's XmlRoot.
        /// </summary>
        public static T GetConfiguration<T>(string file) where T : ModuleSettingsBase
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
