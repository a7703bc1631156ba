/*
 * Runs a WebSocket server that takes payment requests, passes each to a card terminal through
 * TerminalProxy, and answers with success and a VS value or a localized error text. Start first
 * calls Initialize, which loads Sonet.config, opens a dated log and builds the listening
 * configuration. Only then does it start the base listener. Every state change goes through
 * UpdateState, which raises onInfoUpdate on the view's UI thread with a status text, a colour and
 * the count of sent payments. Errors and warnings are raised as events, marshalled to the host's
 * UI thread when the host is a WinForms control.
 */
namespace cz.GarviZo.Interfaces.Sonet
{
    using cz.GarviZo.Interfaces.Core;
    using cz.GarviZo.Interfaces.Core.Forms;
    using cz.GarviZo.Payments.Terminals;
    using cz.GarviZo.Payments.Terminals.DataBag;
    using cz.GarviZo.Payments.Terminals.Enums;
    using cz.GarviZo.Payments.TerminalSonet;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Net;
    using System.Resources;
    using System.Windows.Forms;

    internal class SonetModule : WebSocketServerBase<TerminalPaymentRequest, TerminalPaymentResponse>, IModule
    {
        /// <summary>
        /// Stays null until Initialize runs, so code that can run earlier (CriticalError, getText)
        /// checks it first.
        /// </summary>
        private LogBase log;
        private ConfigurationBag _config;
        protected bool _initialized = false;
        protected int _loggingLevel;
        /// <summary>
        /// Counts completed payments; it is shown in the status event and reset to 0 by each
        /// Initialize, so also by each Start.
        /// </summary>
        protected int _requestNumber = 0;
        protected string _logPath = null;
        protected new IModuleHost _parent = null;
        protected new ModuleContainer _view = null;

        private bool _demo = false;
        //--- Language
        private CultureInfo cul = null;
        private ResourceManager res = null;

        public event EventHandler<ModuleErrorEventArgs> onError;
        public event EventHandler<InfoUpdateEventArgs> onInfoUpdate;
        public event EventHandler<ModuleWarningEventArgs> onWarning;

        protected override LogBase AppLog => log;
        protected override ConfigurationBag Configuration => _config;
        public Guid ModuleGuid => new Guid("0ED0EFB3-1FBF-4B84-802F-C3D2FD82EC2A");
        /// <summary>
        /// Setting the host also registers this module with it, so assigning a host has that side
        /// effect every time.
        /// </summary>
        public IModuleHost Host { get { return _parent; } set { _parent = value; _parent.RegisterModule(this); } }
        public ILogger Log => log;
        /// <summary>
        /// Reading this before LoadLanguage has succeeded dereferences a null culture.
        /// </summary>
        public string ModuleLanguage { get { return cul.Name; } set { LoadLanguage(value); } }
        public string ModuleName => "Sonet";
        public ModuleContainer View => _view;
        public eModuleState State
        {
            get
            {
                return _state;
            }
            set
            {
                UpdateState(value);
            }
        }
        private eModuleState _state = eModuleState.NotInicialized;


        public SonetModule()
        {
            _parent = null;
            // The view is created here, before any settings are read, so it exists even when
            // initialization later fails.
            _view = new SonetContainer(this);
        }

        public List<ModuleExtOperation> GetExtOperations()
        {
            // Returns null rather than an empty list, so callers must handle null.
            return null;
        }

        public Dictionary<string, object> getModuleState()
        {
            // A new dictionary is built on each call, so callers get a snapshot and not a live
            // view.
            Dictionary<string, object> res = new Dictionary<string, object>();
            AddStateToDictionary(res);
            return res;
        }

        /// <summary>
        /// Prepares module for processing
        /// </summary>
        /// <returns>Operation success state</returns>
        public bool Initialize()
        {
            ((SonetContainer)_view).CountText(getText("Sent_payments"));
            // This runs outside the try block, so a failure to load the config file leaves
            // Initialize as an exception instead of returning false.
            var settings = this.getSettings();

            try
            {
                // _logPath and _loggingLevel must be set before NewLog, which builds the log file
                // from both of them.
                _logPath = Application.StartupPath + "/log/";
                _requestNumber = 0;
                // The settings are read by key and cast directly, so a missing or wrongly typed
                // value throws and is handled by the catch below as a critical error.
                _loggingLevel = (int)settings[nameof(SonetSettings.LoggingLevel)];

                this.log = this.NewLog();
                log.WriteDivider();
                log.Write(LogPriority.INFORMATION, "Initializing Sonet module");
                _config = new ConfigurationBag()
                {
                    HttpIP = IPAddress.Parse((string)settings[nameof(SonetSettings.HTTPHost)]),
                    HttpPort = (int)settings[nameof(SonetSettings.HTTPPort)]
                };
                // Only with UseSecure does the server get a certificate config for wss. Otherwise
                // it stays plain ws.
                if ((bool)settings[nameof(SonetSettings.UseSecure)])
                {
                    log.Write(LogPriority.INFORMATION, "Using Secure WebSocket (wss://)");
                    _config.wssConfig = new cz.ZentaVia.Web.WebSockets.WssConfig(
                        (string)settings[nameof(SonetSettings.CertificatePath)],
                        (string)settings[nameof(SonetSettings.CertificatePassword)]);
                }
                else
                {
                    log.Write(LogPriority.INFORMATION, "Using <b>Un</b>secured WebSocket (ws://)");
                }
                log.Write(LogPriority.INFO, "Server running at: {0}:{1}", _config.HttpIP, _config.HttpPort);
                InitializeInternal(settings);
                _demo = (bool)settings["Demo"];
                _initialized = true;
                UpdateState(eModuleState.Initialized);
                return true;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Write(LogPriority.ERROR, "Unable to initialize Sonet module");
                    log.Write(LogPriority.STACKTRACE, "Exception: {0}", ex);
                }
                // CriticalError also moves the state to CriticalError and raises onError, in
                // addition to the log lines above.
                this.CriticalError("Critical error when initializing the Sonet module", ex);
                this._initialized = false;
                return false;
            }
        }

        public override bool Start()
        {
            if (_running) { return false; } //Already running, cannot be started

            // Initialize runs again on every start, so the log is reopened, the config is reread
            // and the request count is reset to 0.
            this.Initialize(); //Initialize all local components, prepare default values
            if (!_initialized) { return false; } //Initialization failed

            if (!base.Start())
            {
                return false;//Starting listening process failed
            }

            // Set only after the base listener started, so Working with _running shows the on-line
            // status in UpdateState.
            State = eModuleState.Working;
            //Sonet module is running, module can be used
            return true;
        }

        public override void Stop()
        {
            // The module passes through BeingStopped, so the host sees two status updates during
            // shutdown.
            State = eModuleState.BeingStopped;
            log.Write(LogPriority.INFORMATION, "Ending Sonet module");
            base.Stop();
            State = eModuleState.Stopped;
        }

        public override void Dispose()
        {
            _parent = null;
            _view.Dispose();
            _view = null;
            // Clearing the events drops all handler references, so no subscriber receives events
            // from a disposed module.
            onError = null;
            onWarning = null;
            onInfoUpdate = null;
            base.Dispose();
        }

        #region Protected Methods

        protected virtual void AddStateToDictionary(Dictionary<string, object> dict)
        {
            // Dictionary.Add throws on a duplicate key, so overrides that add entries must use
            // names not already listed here. Before Initialize, _config is null and both HTTP
            // entries are null.
            dict.Add("_running", _running);
            dict.Add("_initialized", _initialized);
            dict.Add("_state", _state);
            dict.Add("httpIP", _config?.HttpIP);
            dict.Add("httpPort", _config?.HttpPort);
            dict.Add("_requestsSent", _requestNumber);
            dict.Add("_logPath", _logPath);
            dict.Add("_loggingLevel", _loggingLevel);
        }

        /// <summary>
        /// Format pattern filled with the date in NewLog, one file per day, for example
        /// SonetModule-20240115.log.htm.
        /// </summary>
        protected string getLogFilePattern() { return "SonetModule-{0:yyyyMMdd}.log.htm"; }

        protected ModuleSettingsBase getSettings()
        {
            return ModuleSettingsBase.GetConfiguration<SonetSettings>("Sonet.config");
        }

        protected void InitializeInternal(ModuleSettingsBase settings)
        {
        }

        protected override LogBase NewLog()
        {
            string filename = null;

            try
            {
                // CreateDirectory is reached only when the folder is missing, and its failure ends
                // up in the catch below.
                if (!System.IO.Directory.Exists(_logPath))
                {
                    System.IO.Directory.CreateDirectory(_logPath);
                }

                // For example, on 15 January 2024 this gives
                // "<startup>/log/SonetModule-20240115.log.htm", so each day's runs share one file.
                filename = _logPath + string.Format(getLogFilePattern(), DateTime.Now);
                return new LogBase(filename, _loggingLevel);
            }
            catch (Exception ex)
            {
                // The file name is null in the message if the failure came before it was built.
                throw new ApplicationException(string.Format("Unable to initialize log: [{0}]", filename), ex);
            }
        }

        protected void CriticalError(string message, Exception ex)
        {
            // The state is set before logging and raising the event, so handlers already see
            // CriticalError.
            this.State = eModuleState.CriticalError;
            log?.Write(LogPriority.ERROR, message);
            log?.Write(LogPriority.STACKTRACE, ex.ToString());
            if (onError != null)
            {
                var args = new ModuleErrorEventArgs(new ErrorContext(this, message, ex));
                // When the host is a control and this runs off its UI thread, Invoke calls the
                // handlers synchronously on that thread, and the direct call below is skipped.
                if (_parent is Control ctrl && ctrl.InvokeRequired)
                {
                    ctrl.Invoke(onError, this, args);
                    return;
                }
                onError(this, args);
            }
        }

        protected override void ProcessError(string message, Exception ex)
        {
            CriticalError(message, ex);
        }

        protected void UpdateState(eModuleState newState)
        {
            // Repeating the current state raises no event. NotInicialized is the exception and is
            // always raised again.
            if (newState == _state && newState != eModuleState.NotInicialized) //Do not propagate
            {
                return;
            }
            else
            {
                _state = newState;
                if (onInfoUpdate != null)
                {
                    var col = Color.Gray;
                    string txt = null;
                    switch (_state)
                    {
                        case eModuleState.NotInicialized:
                            txt = getText("created");
                            break;

                        case eModuleState.Initialized:
                            txt = getText("inicialization");
                            break;
                        case eModuleState.Stopped:
                            txt = getText("stopped");
                            break;
                        case eModuleState.BeingStopped:
                            txt = getText("stopping");
                            break;

                        case eModuleState.CriticalError:
                            txt = getText("state_error");
                            col = Color.DarkRed;
                            break;

                        case eModuleState.Busy:
                            txt = getText("working");
                            col = Color.SteelBlue;
                            break;

                        // Working and any other state land here. The text depends on _running:
                        // on-line in dark green, or off-line in dark red.
                        default:
                            if (_running)
                            {
                                txt = getText("on_line");
                                col = Color.DarkGreen;
                            }
                            else
                            {
                                txt = getText("off_line");
                                col = Color.DarkRed;
                            }
                            break;
                    }
                    InfoUpdateEventArgs iuea = new InfoUpdateEventArgs(newState, txt, col, _requestNumber);
                    // Unlike the error and warning events, this marshals through the view rather
                    // than the host.
                    if (_view.InvokeRequired)
                    {
                        _view.Invoke(onInfoUpdate, this, iuea);
                    }
                    else
                    {
                        onInfoUpdate(this, iuea);
                    }
                }
            }
        }

        #endregion Protected Methods

        protected void Warning(string message, string helpLink)
        {
            if (onWarning != null)
            {
                var args = new ModuleWarningEventArgs(new WarningContext(this, message, helpLink));
                if (_parent is Control ctrl && ctrl.InvokeRequired)
                {
                    ctrl.Invoke(onWarning, this, args);
                    return;
                }
                onWarning(this, args);
            }
        }

        protected override TerminalPaymentResponse ProcessRequest(TerminalPaymentRequest req, System.Net.IPEndPoint client)
        {
            // Busy is shown for the duration of the request, and each branch that returns sets
            // Working again.
            State = eModuleState.Busy;
            log.Write(LogPriority.DEBUG, "Payment request recieved. Amount:{0}, Currency:{1}", req.Amount, req.Currency);

            if (_demo)
            {
                // In demo mode no terminal is contacted: the count goes up and a fixed successful
                // response is returned.
                log.Write(LogPriority.INFORMATION, "Demo mode active");
                _requestNumber++;
                State = eModuleState.Working;
                return new TerminalPaymentResponse() { Success = true, VS = "123456789" };
            }


            TerminalProxy terminal = new TerminalProxy();

            // The request's currency text must match an eCurrency name. Otherwise the request is
            // logged and rejected with an exception.
            if (!Enum.TryParse(req.Currency, out eCurrency cur))
            {
                string errorMsg = "Unsupported currency: " + req.Currency;
                log.Write(LogPriority.ERROR, errorMsg);
                throw new System.NotImplementedException(errorMsg);
            }

            PaymentRequest pr = new PaymentRequest()
            {
                Amount = req.Amount,
                Currency = cur,
                PaymentCard = null,
                VS = null
            };
            var resp = terminal.Payment(pr);
            // Only successful payments add to the count, before the state update shows it.
            if (resp.IsSuccess) _requestNumber++;
            State = eModuleState.Working;
            if (resp.IsSuccess)
            {
                return new TerminalPaymentResponse()
                {
                    Success = true,
                    VS = resp.Success.DisplayableVSColumn
                };
            }

            log.Write(LogPriority.ERROR, "Payment failed, error: {0}", resp.Error.Error.ToString());
            log.Write(LogPriority.STACKTRACE, "Error metadata: {0}", resp.Error.MetaData);
            string res = string.Empty;
            // Each known terminal error maps to the resource string of the same name, and anything
            // else maps to "UnspecifiedError". The client receives the localized text in
            // ErrorType.
            switch (resp.Error.Error)
            {
                case eTerminalError.ConnectionTimeout:
                    res = getText("ConnectionTimeout");
                    break;

                case eTerminalError.ConnectionError:
                    res = getText("ConnectionError");
                    break;

                case eTerminalError.InvalidCard:
                    res = getText("InvalidCard");
                    break;

                case eTerminalError.RequestRefused:
                    res = getText("RequestRefused");
                    break;

                case eTerminalError.CommunicationError:
                    res = getText("CommunicationError");
                    break;

                case eTerminalError.UnknownError:
                    res = getText("UnknownError");
                    break;

                case eTerminalError.ConfigurationFileError:
                    res = getText("ConfigurationFileError");
                    break;

                case eTerminalError.IncompatibleVersion:
                    res = getText("IncompatibleVersion");
                    break;

                case eTerminalError.ManualResponseRequired:
                    res = getText("ManualResponseRequired");
                    break;

                case eTerminalError.TransactionError:
                    res = getText("TransactionError");
                    break;

                default:
                    res = getText("UnspecifiedError");
                    break;
            }

            return new TerminalPaymentResponse()
            {
                Success = false,
                ErrorType = res
            };
        }

        private string getText(string StringName)
        {
            try
            {
                // If the lookup throws (for example while res is still null because no language
                // was loaded), the catch returns the key itself, so the UI shows the key name
                // instead of failing.
                return res.GetString(StringName, cul);
            }
            catch (Exception)
            {
                if (log != null)
                {
                    log.Write(LogPriority.ERROR, "Missing language string");
                    log.Write(LogPriority.STACKTRACE, "String '{0}' is missing in the source '{1}' for the language {2} [{3}].", StringName, res?.BaseName, cul?.DisplayName, cul?.Name);
                }
                return StringName;
            }
        }

        private void LoadLanguage(string code)
        {
            try
            {
                // The resources are assigned before the culture is created, so a bad culture code
                // leaves the new resources with the previous culture and shows only a message box.
                res = new ResourceManager("cz.GarviZo.Interfaces.Sonet.Res", typeof(SonetModule).Assembly);
                cul = CultureInfo.CreateSpecificCulture(code);
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to load module in selected language version.");
            }
        }
    }
}
