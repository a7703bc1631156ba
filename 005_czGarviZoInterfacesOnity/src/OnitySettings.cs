/*
 * Settings read from Onity.config through ModuleSettingsBase: encoder host and port, log level,
 * default coder, demo switch, room-code trimming, track flags and certificate options for a secure
 * WebSocket. A Coders list maps client IP addresses to coder IDs.
 */
using System;
using cz.GarviZo.Interfaces.Core;
using System.Xml.Serialization;


namespace cz.GarviZo.Interfaces.Onity
{
    [Serializable]
    [XmlRoot(ElementName = "OnitySettings")]
    public class OnitySettings : ModuleSettingsBase
    {
        public string Host { get { return (string)_settings["Host"]; } set { this["Host"] = value; } }

        public int Port { get { return (int)_settings["Port"]; } set { this["Port"] = value; } }

        public int LoggingLevel { get { return (int)_settings["LoggingLevel"]; } set { this["LoggingLevel"] = value; } }

        public int CoderID { get { return (int)this["CoderID"]; } set { this["CoderID"] = value; } }

        public bool Demo { get { return (bool)_settings["Demo"]; } set { this["Demo"] = value; } }

        /// <summary>
        /// Each character of this string is trimmed on its own from the start of the room name, not
        /// as a whole prefix, so "0A" turns A0012 into 12.
        /// </summary>
        public string RoomCodeTrimLeft { get { return (string)_settings["RoomCodeTrimLeft"]; } set { _settings["RoomCodeTrimLeft"] = value; } }

        public bool WriteRoomCodeToTrack1 { get { return (bool)_settings["WriteRoomCodeToTrack1"]; } set { this["WriteRoomCodeToTrack1"] = value; } }

        public bool WriteRoomCodeToTrack2 { get { return (bool)_settings["WriteRoomCodeToTrack2"]; } set { this["WriteRoomCodeToTrack2"] = value; } }
        
        public string CertificatePath { get { return (string)_settings["CertificatePath"]; } set { this["CertificatePath"] = value; } }
        
        public string CertificatePassword { get { return (string)_settings["CertificatePassword"]; } set { this["CertificatePassword"] = value; } }
        
        public bool UseSecure { get { return (bool)_settings["UseSecure"]; } set { this["UseSecure"] = value; } }

        /// <summary>
        /// Serialized as a Coders element that holds repeated Coder elements;
        /// OnityModule.GetCoderByClient compares their RemoteEndpoint with the caller's address.
        /// </summary>
        [XmlElement(ElementName = "Coders")]
        public OnitySettingsCoders Coders { get { return (OnitySettingsCoders)this["Coders"]; } set { this["Coders"] = value; } }

    }

    [Serializable]
    public class OnitySettingsCoders
    {
        [XmlElement(ElementName = "Coder")]
        public OnitySettingsCoder[] Coder { get; set; }
    }

    [Serializable]
    public class OnitySettingsCoder
    {
        /// <summary>
        /// Coder ID that GetCoderByClient returns when a client's IP address text equals
        /// RemoteEndpoint.
        /// </summary>
        public int CoderID { get; set; }

        public string RemoteEndpoint { get; set; }
    }
}
