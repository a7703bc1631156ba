/*
 * Implements ILockModule for the encoder: it loads settings from Salto.config, builds and sends
 * requests through Salto, and resolves which encoder serves a client. The constructor must succeed
 * first, since ProcessRequest writes to _log directly. In demo mode no network call is made.
 */
using System;
using System.IO;
using cz.ZentaVia.Web.WebSockets;

namespace cz.GarviZo.Interfaces.Salto
{
	using System.Collections.Generic;
	using System.Net;
	using Core;

	public class SaltoModule : ILockModule
    {
	    #region ILockModule Members

	    public List<ModuleExtOperation> GetExtOperations()
	    {
		     return new List<ModuleExtOperation>();
	    }

        public System.Drawing.Bitmap Icon
        {
            get
            {
                return global::cz.GarviZo.Interfaces.Salto.Icon.Lock_Icon;
            }
        }

        public Guid ModuleGuid
        {
            get
            {
                // A new Guid is built on each call, but always with the same value.
                return new Guid("{2ABB747C-86C6-40B0-9D23-2B8F5A2BC2FA}");
            }
        }

        public string Name
        {
            get
            {
                return "Salto";
            }
        }


		#endregion
        
		SaltoSettings _settings;
		LogBase _log = null;
        bool _mobile = false;
        /// <summary>
        /// Creates the log on first use; the constructor already calls MakeLogInstance, so normally
        /// the existing instance is returned.
        /// </summary>
        LogBase Log
		{
			get
			{
				if (_log != null)
					return _log;

				MakeLogInstance();
				
                if( _log == null)
					throw new ApplicationException("Nepodařilo se vytvořit instanci logu.");
				
                return _log;
			}
		}
		private int _defaultCoderID = 1;
		SaltoSettingsCoders _coders;
        string _configFile = "Salto.config";

        /// <summary>
        /// The config path is relative to the working directory. Settings load before
        /// MakeLogInstance because the log level comes from _settings.
        /// </summary>
        public SaltoModule()
		{
		    if (!File.Exists(_configFile))
		        throw new ApplicationException("Nebyl nalezen konfigurační soubor (" + _configFile + ") k modulu " + Name);
			_settings = ModuleSettingsBase.GetConfiguration<SaltoSettings>(_configFile);
			_coders = _settings.Coders;
			_mobile = _settings.Mobile;
            MakeLogInstance();
			
			Log.Write(LogPriority.BASE, "Module Salto Start");
			Log.Write(LogPriority.VERBOSE, "Module mode: " + (_mobile ? "Check-in for mobile apps enabled" : "Card-based only"));
			_defaultCoderID = _settings.CoderID;			
		}


		public WssConfig GetWssConfig()
		{
			WssConfig cfg = null;
			if(_settings.UseSecure)
				cfg = new WssConfig(_settings.CertificatePath, _settings.CertificatePassword);
			return cfg;
		}

        public LockResponse ProcessRequest(LockRequest req)
		{
			if (!string.IsNullOrEmpty(req.TelephoneNumber))
			{
				// A number that starts with a symbol character such as '+' is rejected and only
				// logged, and goes to the encoder as it came. An accepted number goes with the
				// configured Prefix.
				if(!char.IsSymbol(req.TelephoneNumber[0]))
					req.TelephoneNumber = _settings.Prefix + req.TelephoneNumber;
				else
					_log.Write(LogPriority.DEBUG, "Error: Incorrect phone number format in request");
			}
			var requestString = string.Empty;

            requestString = Salto.getRequestString(req, _settings);

			_log.Write(LogPriority.VERBOSE, "Generated Request Data: {0}", requestString);
			// The command is the first field after STX, e.g. "CN1" or "CNM". Demo mode reports
			// success without contacting the encoder.
			if (!_settings.Demo)
                return Salto.getResponse(requestString, requestString.Split('|')[1], _settings.HostAddress, _settings.Port, _log);
			else
                return new LockResponse() { Success = true };
		}


		/// <summary>
		/// The name is fixed when the log is created, so an instance keeps writing to the file of
		/// its creation day. Month and day are not padded (month 3, day 5 gives "-3-5-"). "log" is
		/// relative to the working directory.
		/// </summary>
		private void MakeLogInstance()
		{
			DateTime now = DateTime.Now;
			string logFileName = string.Format("log/{0}-{1}-{2}-SaltoLog.html", now.Year, now.Month, now.Day);
			
            if (!Directory.Exists("log"))			
	            Directory.CreateDirectory("log");
			
			_log = new LogBase(logFileName,_settings.LoggingLevel);
		}


        /// <summary>
        /// Only these four operations are accepted; anything else, including an empty or null
        /// operation, returns false.
        /// </summary>
        public bool IsKnownResource(LockRequest request)
        {
            switch(request.Operation)
			{
                case "CN":
                    return true;
                case "CC":
                    return true;
                case "CNM":
                    return true;
                case "CCM":
                    return true;
				default:
					return false;
			}
		}


		/// <summary>
		/// Compares the client IP text with each entry's RemoteEndpoint, and the first match wins.
		/// No coders, no match or a matched negative ID falls back to the configured CoderID.
		/// </summary>
		public string GetCoderByClient(IPEndPoint client)
		{
			int retVal = -1;
			
			if (_coders != null && _coders.Coder != null)
			{
				foreach (var entry in _coders.Coder)
				{
					if ( entry.RemoteEndpoint == client.Address.ToString())
					{
						retVal = entry.CoderID;
						break;
					}
				}
			}
			if (retVal < 0)
				retVal = _defaultCoderID;

			return retVal.ToString();
		}
    }
}
