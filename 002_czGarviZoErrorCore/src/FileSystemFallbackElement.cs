/*
 * Configuration element for a file system fallback handler: a print format defaulting to Binary,
 * plus a required path format and path root that match the inputs of ErrorFileSaver.SaveError.
 */
using cz.GarviZo.Error.Core.Enums;
using System.Configuration;

namespace cz.GarviZo.Error.Core
{
    class FileSystemFallbackElement : FallbackHandlerElement
    {
        [ConfigurationProperty("printFormat", DefaultValue="Binary", IsRequired=false)]
        public eErrorFormat PrintFormat
        {
            get { return (eErrorFormat)base["printFormat"]; }
        }

        [ConfigurationProperty("pathFormat", IsRequired = true)]
        public string PathFormat
        {
            get { return (string)base["pathFormat"]; }
        }

        [ConfigurationProperty("pathRoot", IsRequired=true)]
        public string PathRoot
        {
            get { return (string)base["pathRoot"]; }
        }
    }
}
