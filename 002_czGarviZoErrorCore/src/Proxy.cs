/*
 * Configuration element that picks the fallback handler subclass from the element's type attribute
 * and lets that instance read the rest. This lets one configuration collection hold email,
 * fileSystem and eventLog handlers; both properties return the same chosen instance.
 */
using cz.GarviZo.Error.Core.Enums;
using System;
using System.Xml;
using cz.GarviZo.Error.Core.Interfaces;
using cz.GarviZo.Error.Core.DataBags;
using System.Configuration;
using cz.GarviZo.Error.Core.Tools;

namespace cz.GarviZo.Error.Core
{
    public class Proxy : ConfigurationElement
    {
        FallbackHandlerElement _FallbackHandlerElement;
        public FallbackHandlerElement FallbackHandlerElement {
            get { return _FallbackHandlerElement; }
        }

        public FallbackHandlerElement Instance
        {
            get { return _FallbackHandlerElement; }
        }

        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            // GetAttribute does not move the reader, so the chosen element then reads the whole
            // element, type attribute included. A missing or unknown type throws
            // ArgumentException.
            string type = reader.GetAttribute("type");  
            switch (type)
            {
                case "email":
                    _FallbackHandlerElement = new EmailFallbackElement();
                    break;
                case "fileSystem":
                    _FallbackHandlerElement = new FileSystemFallbackElement();
                    break;
                case "eventLog":
                    _FallbackHandlerElement = new EventLogFallbackElement();
                    break;
                default:
                    throw new ArgumentException(string.Format("Invalid type: {0}", type));
            }
            _FallbackHandlerElement.ProxyDeserializeElement(reader, serializeCollectionKey);           
        }
    }
}
