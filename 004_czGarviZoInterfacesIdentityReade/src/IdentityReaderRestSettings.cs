/*
 * Holds the configuration of the REST identity reader module as typed properties over the
 * key-value store inherited from ModuleSettingsBase, with each property reading and writing the
 * entry whose key matches its own name. The class is marked serializable and sets the XML root
 * element name used when the settings are written or read as XML.
 */
using System;
using System.Xml.Serialization;
using cz.GarviZo.Interfaces.Core;

#region Type

namespace cz.GarviZo.Interfaces.IdentityReaderRest
{
    /// <summary>
    /// Nastavení chování modulu
    /// </summary>
    [Serializable()]
    [XmlRoot("IdentityReaderRestSettings")]
    public class IdentityReaderRestSettings : ModuleSettingsBase
    {
        public string ServiceURL
        {
            get { return (string)this["ServiceURL"]; }
            set { this["ServiceURL"] = value; }
        }

        /// <summary>
        /// Kept as text, like the timeout and Demo below; nothing here parses it, so conversion and
        /// its errors happen wherever the value is used.
        /// </summary>
        public string KeepConnectionAlive
        {
            get { return (string)this["KeepConnectionAlive"]; }
            set { this["KeepConnectionAlive"] = value; }
        }

        public string CancelServiceURL
        {
            get { return (string)this["CancelServiceURL"]; }
            set { this["CancelServiceURL"] = value; }
        }

        public string RequestTimeout
        {
            get { return (string)this["RequestTimeout"]; }
            set { this["RequestTimeout"] = value; }
        }

        public string HTTPHost
        {
            get { return (string)this["HTTPHost"]; }
            set { this["HTTPHost"] = value; }
        }

        /// <summary>
        /// The getter unboxes, so the stored entry must be a boxed int; a null or a value of
        /// another type makes the getter throw.
        /// </summary>
        public int HTTPPort
        {
            get { return (int)this["HTTPPort"]; }
            set { this["HTTPPort"] = value; }
        }
        
        public string Demo
        {
            get { return (string)this["Demo"]; }
            set { this["Demo"] = value; }
        }

        public string DateFormat
        {
            get { return (string)this["DateFormat"]; }
            set { this["DateFormat"] = value; }
        }

        public string LoggingLevel
        {
            get { return (string)this["LoggingLevel"]; }
            set { this["LoggingLevel"] = value; }
        }

        /// <summary>
        /// Same unboxing rule as HTTPPort, but the stored entry must be a boxed bool.
        /// </summary>
        public bool UseSecure
        {
            get { return (bool)this["UseSecure"]; }
            set { this["UseSecure"] = value; }
        }

        public string CertificatePath
        {
            get { return (string)_settings["CertificatePath"]; }
            set { this["CertificatePath"] = value; }
        }

        public string CertificatePassword
        {
            get { return (string)_settings["CertificatePassword"]; }
            set { this["CertificatePassword"] = value; }
        }

        public string AddressSplitted
        {
            get { return (string)_settings["AddressSplitted"]; }
            set { this["AddressSplitted"] = value; }
        }
    }
}
#endregion
