/*
 * Holds the Sonet module's settings in XML under the SonetSettings root. Each property reads and
 * writes a named entry of the ModuleSettingsBase store, which SonetModule loads from Sonet.config
 * and reads by the same names.
 */
namespace cz.GarviZo.Interfaces.Sonet
{
    using cz.GarviZo.Interfaces.Core;
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlRoot(ElementName = "SonetSettings")]
    public class SonetSettings : ModuleSettingsBase
    {
        /// <summary>
        /// Must hold text that IPAddress.Parse accepts, because SonetModule parses it as the
        /// listening address.
        /// </summary>
        public string HTTPHost
        {
            get
            {
                return (string)this[nameof(HTTPHost)];
            }
            set
            {
                this[nameof(HTTPHost)] = value;
            }
        }

        public int HTTPPort
        {
            get
            {
                // The value-typed getters cast directly, so a missing entry throws on read instead
                // of giving a default.
                return (int)this[nameof(HTTPPort)];
            }
            set
            {
                this[nameof(HTTPPort)] = value;
            }
        }

        public int LoggingLevel
        {
            get
            {
                return (int)this[nameof(LoggingLevel)];
            }
            set
            {
                this[nameof(LoggingLevel)] = value;
            }
        }
        /// <summary>
        /// SonetModule reads this entry by the literal key "Demo", so the key must stay equal to
        /// the property name.
        /// </summary>
        public bool Demo
        {
            get
            {
                return (bool)this[nameof(Demo)];
            }
            set
            {
                this[nameof(Demo)] = value;
            }
        }

        public string CertificatePath
        {
            get
            {
                // This getter reads the _settings store directly, while the setter goes through
                // the indexer.
                return (string)_settings["CertificatePath"];
            }
            set
            {
                this["CertificatePath"] = value;
            }
        }

        public string CertificatePassword
        {
            get
            {
                return (string)_settings["CertificatePassword"];
            }
            set
            {
                this["CertificatePassword"] = value;
            }
        }

        public bool UseSecure
        {
            get
            {
                return (bool)this["UseSecure"];
            }
            set
            {
                this["UseSecure"] = value;
            }
        }
    }
}
