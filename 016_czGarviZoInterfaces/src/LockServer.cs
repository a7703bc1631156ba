/*
 * Exposes a configured lock system as a hosted module that serves lock requests over a WebSocket
 * server. The constructor wraps the ILockModule, builds the server configuration from the given
 * address and the lock system's WSS settings, and creates the status view; setting Host then
 * registers the module with its host. Start runs Initialize, which attaches the shared application
 * log and resets the coded-card counter, before it starts the base server. Each request is
 * forwarded to the lock system, and state changes, counts and errors are raised as events, moved
 * to the UI thread where needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using cz.GarviZo.Interfaces.Core;
using cz.GarviZo.Interfaces.Core.Forms;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using static cz.GarviZo.Interfaces.Core.WebSocketServerBase<cz.GarviZo.Interfaces.Core.LockRequest, cz.GarviZo.Interfaces.Core.LockResponse>;

namespace cz.GarviZo.Interfaces
{
    public class LockServer : WebSocketServerBase<LockRequest, LockResponse>, IModule
    {
        /// <summary>
        /// Assigned only in Initialize, so Log, AppLog, Stop and CriticalError see null until Start
        /// has run Initialize.
        /// </summary>
        private LogBase log;
        protected override LogBase AppLog => log;
        private ConfigurationBag _config;
        protected override ConfigurationBag Configuration => _config;
        protected IModuleHost _parent;
        protected ModuleContainer _view;

        private LogBase _applicationLog;
        protected Boolean _initialized = false;
        protected string _logPath;
        protected int _loggingLevel;
        /// <summary>
        /// Number of successful requests since the last Initialize; it is sent with every status
        /// update.
        /// </summary>
        protected int _cardCoded;
        private ILockModule _lockSystem;
        private ResourceManager _res;
        private CultureInfo _cul;
        private eModuleState _state;

        #region IModule Members
        public IModuleHost Host
        {
            get { return _parent; }
            set
            {
                _parent = value;
                // The value must not be null, because assigning the host is what registers this
                // module and adds its view to the host window.
                _parent.RegisterModule(this);
            }
        }

        public ModuleContainer View
        {
            get { return _view; }
        }

        public ILogger Log
        {
            get { return log; }
        }

        #endregion

        public LockServer(ILockModule lockSystem, IPAddressPort ipAddressServer, LogBase log, ResourceManager res, CultureInfo cul)
        {
            _applicationLog = log;
            if (_applicationLog == null)
            {
                throw new ApplicationException("Logger is null.");
            }
            
            if (lockSystem == null)
            {
                throw new ApplicationException(@"ILockModule was not loaded properly. Its value is null.");
            }
            _lockSystem = lockSystem;

            _parent = null;
            // The listening address comes from the configuration element, and the WSS settings
            // come from the lock system itself.
            _config = new ConfigurationBag
            {
                HttpIP =  ipAddressServer.IPAddress,
                HttpPort = ipAddressServer.Port,
                wssConfig = lockSystem.GetWssConfig()
            };
            _res = res;
            _cul = cul;

            // The view is built last because it needs the lock system icon and the localized
            // resources assigned above.
            _view = getUIContainerInstance();
        }

        public override Boolean Start()
        {
            // A server that is already running is not restarted; false is returned instead.
            if (_running) return false;

            Initialize();
            if (!_initialized) return false;
            // If Initialize failed, it has already reported the error and set the Error state, so
            // only false is returned here.
            if (!base.Start()) return false;
            this.State = eModuleState.Running;
            return true;
        }

        public override void Stop()
        {
            // Stopping is shown while the base server shuts down, then Stopped.
            this.State = eModuleState.Stopping;
            log.Write(LogPriority.Info, @"Ending server");

            base.Stop();

            this.State = eModuleState.Stopped;
        }

        

        /// <summary>
        /// Subclasses can add entries, but their keys must differ from these, since Dictionary.Add
        /// throws on a duplicate key.
        /// </summary>
        protected virtual void AddStateToDictionary(Dictionary<string, object> dict)
        {
            dict.Add("_running", this._running);
            dict.Add("_initialized", this._initialized);
            dict.Add("_state", this._state);
            dict.Add("httpIP", this._config?.HttpIP);
            dict.Add("httpPort", this._config?.HttpPort);
            dict.Add("_cardCoded", this._cardCoded);
            dict.Add("_logPath", this._logPath);
            dict.Add("_loggingLevel", this._loggingLevel);
        }

        protected override LogBase NewLog()
        {
            // Returns the application log passed to the constructor, so the server writes to the
            // same log as the host.
            return _applicationLog;
        }

        public override void Dispose()
        {
            _parent = null;
            _view.Dispose();
            _view = null;

            // Clearing the events drops the references to the host's handlers before the base
            // server is disposed.
            onError = null;
            onWarning = null;
            onInfoUpdate = null;

            base.Dispose();
        }

        public ModuleContainer getUIContainerInstance()
        {
            return new LockSystemsContainer(this, _lockSystem.Icon, _res.GetString(@"Cards_coded", _cul));
        }
        #region LockModule members

        #region IModule Members

        public eModuleState State
        {
            get { return _state; }
            set { UpdateState(value); }
        }

        public Guid ModuleGuid
        {
            get { return _lockSystem.ModuleGuid; }
        }


        public string ModuleName
        {
            get { return _lockSystem.Name; }
        }

        public string ModuleLanguage
        {
            get
            {
                return _cul.Name;
            }
            // The assigned value is discarded; the culture passed to the constructor always
            // decides the language.
            set
            {
            }
        }

        public Dictionary<string, object> getModuleState()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            AddStateToDictionary(dict);
            return dict;
        }

        #endregion
        #endregion

        #region ILockModule Members

        public Boolean Initialize()
        {
            try
            {
                _logPath = Application.StartupPath + @"\log\application.log";
                // The counter restarts at zero on every Initialize, so each start counts from
                // zero.
                _cardCoded = 0;

                log = NewLog();

                log.WriteDivider();
                log.Write(LogPriority.Info, "Initializing server");
                log.Write(LogPriority.Debug, @"Server running at: {0}:{1}", 
                    _config.HttpIP, _config.HttpPort);

                _initialized = true;
                UpdateState(eModuleState.Initialized);

                return true;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Write(LogPriority.Error, "Unable to initialize server");
                    log.Write(LogPriority.Critical, @"Exception: {0}", ex);
                }
                // CriticalError sets the Error state and raises onError, so the host shows the
                // failure while Start only returns false.
                CriticalError(_res.GetString(@"Error_server", _cul), ex);
                _initialized = false;
                return false;
            }
        }
        #endregion

        #region Events
        public event EventHandler<InfoUpdateEventArgs> onInfoUpdate;
        public event EventHandler<ModuleErrorEventArgs> onError;
        public event EventHandler<ModuleWarningEventArgs> onWarning;
        #endregion

        #region Event wrappers
        protected void UpdateState(eModuleState newState)
        {
            // Setting the current state again raises no event, except for Created, which is always
            // announced again.
            if (newState == _state && newState != eModuleState.Created)
                return;

            _state = newState;
            UpdateState();
        }
        protected void UpdateState()
        {
            // Without subscribers no status text is built.
            if (onInfoUpdate == null)
                return;

            Color statusColor = Color.Gray;
            string status = null;

            switch (_state)
            {
                case eModuleState.Created:
                    status = _res.GetString(@"Created", _cul);
                    break;
                case eModuleState.Initialized:
                    status = _res.GetString(@"Initialized",_cul);
                    break;
                case eModuleState.Stopped:
                    status = _res.GetString(@"Stopped",_cul);
                    break;
                case eModuleState.Stopping:
                    status = _res.GetString(@"Stopping",_cul);
                    break;
                case eModuleState.Error:
                    status = _res.GetString(@"Error",_cul);
                    statusColor = Color.DarkRed;
                    break;
                case eModuleState.Working:
                    status = _res.GetString(@"Working",_cul);
                    statusColor = Color.SteelBlue;
                    break;
                // Running and any other state fall through to here, where the text depends on
                // whether the base server is running: on line in green, off line in red.
                default:
                    if (_running)
                    {
                        status = _res.GetString(@"on_line", _cul);
                        statusColor = Color.DarkGreen;
                    }
                    else
                    {
                        status = _res.GetString(@"off_line", _cul);
                        statusColor = Color.DarkRed;
                    }
                    break;
            }

            // The coded-card count travels as the single extra value of the update.
            InfoUpdateEventArgs ue = new InfoUpdateEventArgs(_state, status, statusColor, new object[] {
                    _cardCoded
            });

            if (this._view.InvokeRequired)
            {
                // Invoke is synchronous, so a request thread waits here until the view's UI thread
                // has handled the update.
                this._view.Invoke(onInfoUpdate, this, ue);
                return;
            }

            onInfoUpdate(this, ue);
        }
        protected void CriticalError(string message, Exception ex)
        {
            this.State = eModuleState.Error;
            log.Write(LogPriority.Error, message);
            log.Write(LogPriority.Critical, ex.ToString());

            if (onError == null) return;
            ModuleErrorEventArgs e = new ModuleErrorEventArgs(new ErrorContext(this, message, ex));

            // With AppClass as host, _parent is not a Control, so the event is raised directly on
            // the calling thread and AppClass.ProcessModuleError moves it to the UI thread itself.
            Control hostControl = _parent as Control;
            if (hostControl != null && hostControl.InvokeRequired)
            {
                hostControl.Invoke(onError, this, e);
                return;
            }
            onError(this, e);
        }

        /// <summary>
        /// Uses the same raising and thread rules as CriticalError, but it changes no state and
        /// writes nothing to the log.
        /// </summary>
        protected void Warning(string message, string helpLink)
        {
            if (onWarning == null) return;
            ModuleWarningEventArgs e = new ModuleWarningEventArgs(new WarningContext(this, message, helpLink));

            Control hostControl = _parent as Control;
            if (hostControl != null && hostControl.InvokeRequired)
            {
                hostControl.Invoke(onWarning, this, e);
                return;
            }
            onWarning(this, e);
        }

        #endregion

        public List<ModuleExtOperation> GetExtOperations()
        {
            return _lockSystem.GetExtOperations();
        }

        #region Event handling

        /// <summary>
        /// Errors reported by the base server are treated as critical: they are logged and shown,
        /// and the state is set to Error.
        /// </summary>
        protected override void ProcessError(string message, System.Exception ex)
        {
            CriticalError(message, ex);
        }

        /// <summary>
        /// Each request raises two status updates, Working and then Running, and each one waits for
        /// the UI thread when it is called from a server thread.
        /// </summary>
        protected override LockResponse ProcessRequest(LockRequest request, IPEndPoint client)
        {
            // state update
            this.UpdateState(eModuleState.Working);

            // associate device name (coder) with the IP of connecting client
            string coder = this._lockSystem.GetCoderByClient(client);
            // When the lock system maps the client's address to a coder device, that coder
            // replaces the request's CoderID; otherwise the request keeps its own.
            if (!string.IsNullOrEmpty(coder))
            {
                request.CoderID = coder;
            }

            // perform action
            LockResponse response = _lockSystem.ProcessRequest(request);

            // increment card coded count
            if (response.Success)
            {
                // Only successful responses count as coded cards.
                _cardCoded++;
            }

            // state update
            this.UpdateState(eModuleState.Running);

            return response;
        }
        #endregion
    }
}
