/*
 * Settings for the encoder module, loaded from XML through ModuleSettingsBase. Each property reads
 * and writes the base-class store under its own name. Coders lists which encoder ID serves which
 * client IP address; SaltoModule.GetCoderByClient reads this list.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using cz.GarviZo.Interfaces.Core;
using cz.ZentaVia.Web.WebSockets;

namespace cz.GarviZo.Interfaces.Salto
{
	[XmlRoot(ElementName = "SaltoSettings")]
	[Serializable]
	public class SaltoSettings : ModuleSettingsBase
	{
		public string HostAddress
		{
			get { return (string)this["HostAddress"]; }
			set { this["HostAddress"] = value; }
		}

		public int Port
		{
			// Unboxing with (int) requires the stored value to be an int, not a string or long.
			get { return (int)this["Port"]; }
			set { this["Port"] = value; }
		}

		public int LoggingLevel
		{
			get { return (int)this["LoggingLevel"]; }
			set { this["LoggingLevel"] = value; }
		}

		public bool Demo
		{
			get { return (bool)this["Demo"]; }
			set { this["Demo"] = value; }
		}

		public int CoderID
		{
			get { return (int)this["CoderID"]; }
			set { this["CoderID"] = value; }
		}

		public bool WriteRoomCodeOnTrack3
		{
			get { return (bool)this["WriteRoomCodeOnTrack3"]; }
			set { this["WriteRoomCodeOnTrack3"] = value; }
		}
		
		public string RoomCodeDelimiter
		{
			get { return (string)this["RoomCodeDelimiter"]; }
			set { this["RoomCodeDelimiter"] = value; }
		}

		public bool Mobile
		{
			get { return (bool)this["Mobile"]; }
			set { this["Mobile"] = value; }
		}

		public string Prefix
		{
			get { return (string)this["Prefix"]; }
			set { this["Prefix"] = value; }
		}

		public string CertificatePath
		{
			// These three getters read _settings as a Dictionary, so a missing key throws
			// KeyNotFoundException. UseSecure must therefore be present for GetWssConfig to work.
			get { return (string)((Dictionary<string, object>)_settings)["CertificatePath"]; }
			set { this["CertificatePath"] = value; }
		}

		public string CertificatePassword
		{
			get { return (string)((Dictionary<string, object>)_settings)["CertificatePassword"]; }
			set { this["CertificatePassword"] = value; }
		}

		public bool UseSecure
		{
			get { return (bool)((Dictionary<string, object>)_settings)["UseSecure"]; }
			set { this["UseSecure"] = value; }
		}

		[XmlElement(ElementName = "Coders")]
		public SaltoSettingsCoders Coders
		{
			get { return (SaltoSettingsCoders)this["Coders"]; }
			set { this["Coders"] = value; }
		}
	}

	[Serializable]
	public class SaltoSettingsCoders
	{
		/// <summary>
		/// Each repeated &lt;Coder&gt; element becomes one entry; RemoteEndpoint is compared as
		/// plain IP address text, without a port.
		/// </summary>
		[XmlElement(ElementName = "Coder")]
		public SaltoSettingsCoder[] Coder { get; set; }
	}

	[Serializable]
	public class SaltoSettingsCoder
	{
		public int CoderID { get; set; }

		public string RemoteEndpoint { get; set; }
	}
}
