/*
 * Base configuration element for fallback handlers, holding the required type name, an ordering
 * priority and a processing flags value. Subclasses add their own attributes, and Proxy fills them
 * through ProxyDeserializeElement.
 */
using System;
using System.Configuration;
using System.Xml;

namespace cz.GarviZo.Error.Core
{
    public class FallbackHandlerElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get { return (string)base["type"]; }
        }

        /// <summary>
        /// Handlers are tried by ascending priority.
        /// </summary>
        [ConfigurationProperty("priority", IsRequired = false, DefaultValue = (uint)0)]
        public uint Priority
        {
            get { return (uint)base["priority"]; }
        }

        /// <summary>
        /// The default combines the SoftError, HardError and InternalError flags of eSaveResponse.
        /// </summary>
        [ConfigurationProperty("processing", IsRequired=false, DefaultValue=Enums.eSaveResponse.SoftError | Enums.eSaveResponse.HardError | Enums.eSaveResponse.InternalError)]
        public Enums.eSaveResponse Processing
        {
            get { return (Enums.eSaveResponse)base["processing"]; }
        }

        /// <summary>
        /// Makes the protected DeserializeElement callable from Proxy, which creates the subclass
        /// instance and lets it read the element.
        /// </summary>
        public void ProxyDeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            this.DeserializeElement(reader, serializeCollectionKey);
        }
    }
}
