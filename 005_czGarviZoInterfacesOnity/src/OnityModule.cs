/*
 * Plugs the Onity encoder into the lock-module host. The constructor loads Onity.config, and
 * ProcessRequest creates a new Onity object for each request, encodes the card and disposes the
 * connection. The other members give the module's identity, an optional secure WebSocket
 * configuration and the coder lookup by client address.
 */
using cz.GarviZo.Interfaces.Core;
using cz.ZentaVia.Web.WebSockets;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace cz.GarviZo.Interfaces.Onity
{
    public class OnityModule : ILockModule
    {
        private int _defaultCoderID;
        private OnitySettingsCoders _coders;
        private OnitySettings _settings;
        /// <summary>
        /// Characters trimmed from the start of the room name before sending; null when the setting
        /// is empty, so no trimming happens.
        /// </summary>
        private char[] _roomCodeTrimLeft = null;
        private LogBase mLog;

        /// <summary>
        /// Creates the log on first access. Its file name holds the date of that first access in
        /// the form log/Onity-yyyy-MM-dd.log.html, and the same instance is reused afterwards.
        /// </summary>
        private LogBase Log
        {
            get
            {
                if (mLog != null)
                    return mLog;

                MakeLogInstance();
                if (mLog == null)
                    throw new System.ApplicationException("Nepodařilo se vytvořit instanci logu.");

                return mLog;
            }
        }
        /// <summary>
        /// Returns the CoderID of the first configured coder whose RemoteEndpoint equals the
        /// client's IP address text, compared exactly and without the port; if none matches, the
        /// default CoderID from the settings.
        /// </summary>
        public string GetCoderByClient(IPEndPoint client)
        {
            int coderId = -1;
            if (_coders != null && _coders.Coder != null)
            {
                foreach (var coder in _coders.Coder)
                {
                    if (coder.RemoteEndpoint == client.Address.ToString())
                    {
                        coderId = coder.CoderID;
                        break;
                    }
                }
            }

            if (coderId < 0)
                coderId = _defaultCoderID;

            return coderId.ToString();
        }

        private string getLogFilePattern()
        {
            return Name + "-{0:yyyy-MM-dd}.log.html";
        }

        private void MakeLogInstance()
        {
            string logFile = String.Format("log/" + getLogFilePattern(), DateTime.Now);

            if (!Directory.Exists("log"))
            {
                Directory.CreateDirectory("log");
            }

            mLog = new LogBase(logFile, _settings.LoggingLevel);
        }

        public List<ModuleExtOperation> GetExtOperations()
        {
            return null;
        }

        public Bitmap Icon
        {
            get { return cz.GarviZo.Interfaces.Onity.Icon.Lock_Icon; }
        }

        public Guid ModuleGuid
        {
            get { return new Guid("{E3F93284-C674-42F5-91EB-53494985C69B}"); }
        }

        public String Name
        {
            get { return "Onity"; }
        }

        public OnityModule()
        {
            this._settings = ModuleSettingsBase.GetConfiguration<OnitySettings>("Onity.config");
            this._coders = _settings.Coders;
            this._defaultCoderID = _settings.CoderID;
            string trim = _settings.RoomCodeTrimLeft;
            if (!String.IsNullOrEmpty(trim))
                this._roomCodeTrimLeft = trim.ToCharArray();
        }

        public bool IsKnownResource(LockRequest request)
        {
            // Only the CN and CC operations are handled by this module.
            return (request.Operation == "CN" || request.Operation == "CC");
        }

        public WssConfig GetWssConfig()
        {
            WssConfig wssConfig = null;

            if (_settings.UseSecure)
            {
                wssConfig = new WssConfig(_settings.CertificatePath, _settings.CertificatePassword);
            }

            return wssConfig;
        }

        public LockResponse ProcessRequest(LockRequest req)
        {
            // The frame is built and logged even in Demo mode, which then reports success without
            // connecting to the encoder.
            using (var d = new Onity(this._settings.Host, this._settings.Port, this._settings.WriteRoomCodeToTrack1, this._settings.WriteRoomCodeToTrack2, Log))
            {
                byte[] messageData = d.getRequest(req, _roomCodeTrimLeft);
                return (this._settings.Demo) ? new LockResponse { Success = true } : d.CodeCard(messageData);
            }
        }
    }
}
