/*
 * Runs the single-instance Windows Forms application: Main takes a machine-wide named mutex, then
 * uses the singleton context to load, register, start and finally stop the configured modules
 * inside the main window's message loop. The singleton is built by a static field initializer,
 * which runs the private constructor (language, resources, main window) before the static
 * constructor attaches the log. Modules register themselves when LoadModules sets their Host,
 * which stacks each module's view vertically in the main window. Module errors and warnings arrive
 * as events, are moved onto the UI thread, and open child windows that stay in _childWnds until
 * they close.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using System.Globalization;
using cz.GarviZo.Interfaces;
using cz.GarviZo.Interfaces.Core;

namespace cz.GarviZo.Interfaces
{
    class AppClass : ApplicationContext, IModuleHost
    {
        /// <summary>
        /// Field initializers run before the static constructor body, so the private constructor
        /// executes while _log is still null and must not write to the log.
        /// </summary>
        private static AppClass _instance = new AppClass();
        
        private MainWnd _mainWnd;
        private List<IModule> _modules = new List<IModule>();
        /// <summary>
        /// Error and warning windows that are currently open; ChildWindowClosed removes each one
        /// when it closes.
        /// </summary>
        private List<Form> _childWnds = new List<Form>();
        
        private LogBase _log;
        public LogBase Log
        {
            get
            {
                return _log;
            }
        }


        /// <summary>
        /// Y coordinate, in pixels, where the next module view is placed; it starts at a 4-pixel
        /// top margin and grows in RegisterModule.
        /// </summary>
        private int _lastModuleY = 4;

        private ResourceManager res;
        private CultureInfo cul;

        private AppClass()
        {
            // Language switching:

            // Get selected language:
            try
            {
                // Change used resources:
                res = new ResourceManager("cz.GarviZo.Interfaces.Res",
                    System.Reflection.Assembly.GetAssembly(typeof(MainWnd)));

                // The setting "en" or "cz" is mapped to a full culture name; any other value goes
                // to CreateSpecificCulture unchanged, and a missing or invalid one lands in the
                // catch below.
                string lang = System.Configuration.ConfigurationManager.AppSettings["language"];
                switch (lang)
                {
                    case "en":
                        lang = "en-US";
                        break;
                    case "cz":
                        lang = "cs-CZ";
                        break;
                }

                cul = CultureInfo.CreateSpecificCulture(lang);
            }
            catch (Exception ex)
            {
                // After the message the constructor returns without creating the main window or
                // setting MainForm.
                MessageBox.Show("Unable to load selected language version.\n\n" + ex.ToString());
                return;
            }

            _mainWnd = new MainWnd(res, cul);
            // Closing the main window is routed to ApplicationClosing, which shuts the modules
            // down before the application exits.
            _mainWnd.ApplicationClose += new EventHandler(ApplicationClosing);
            MainForm = _mainWnd;
        }

        public static AppClass Instance
        {
            get
            {
                return _instance;
            }
        }

        static AppClass()
        {
            // The log folder sits beside the executable and is created on first run; loggingLevel
            // must be an integer setting, or Int32.Parse throws during type initialization.
            string logFolder = Application.StartupPath + "\\log";
            if (!System.IO.Directory.Exists(logFolder))
            {
                System.IO.Directory.CreateDirectory(logFolder);
            }
            _instance._log = new LogBase(logFolder + "\\application.log.htm", Int32.Parse(ConfigurationManager.AppSettings["loggingLevel"]));
        }

        public void ApplicationClosing(object sender, EventArgs e)
        {
            // Closing a child window raises FormClosed, whose handler ChildWindowClosed removes it
            // from _childWnds; that removal is what lets this loop advance and end.
            while (_childWnds.Count > 0)
            {
                Form f = _childWnds[0];
                f.Close();
                f.Dispose();
            }
            // Modules are stopped while the main window still exists, because stop errors are
            // shown through ProcessModuleError, which uses it.
            EndModules();
            _log.Write(LogPriority.Info, "Ending application");
            _mainWnd.Dispose();
            _mainWnd = null;

            Application.Exit();
        }

        public Boolean LoadModules()
        {
            _log.Write(LogPriority.Info, "Loading modules");
            try
            {
                ModuleFactory mf = new ModuleFactory();
                List<IModule> modules = new List<IModule>();
                // Configured modules come first, then one LockServer per configured lock system; a
                // factory failure or the ModuleInitializationException thrown below is caught here
                // and reported as false.
                modules.AddRange(mf.getModulesFromConfig());
                modules.AddRange(LoadLockModulesFromConfig());

                _mainWnd.SuspendLayout();
                for (int i = 0; i < modules.Count; i++)
                {
                    _log.Write(LogPriority.Debug, "Loading module: {0} ({1})", modules[i].ModuleName, modules[i].ModuleGuid);
                    modules[i].ModuleLanguage = cul.Name;
                    // For a LockServer this setter calls RegisterModule, which adds the module to
                    // _modules, places its view and subscribes to its events; StartModules later
                    // starts only what is in _modules.
                    modules[i].Host = this;
                }
                if (_modules.Count > 0)
                {
                    // Moves the control at index 0 of the main window's collection to the index
                    // equal to the number of registered modules, which changes its z-order among
                    // the stacked views.
                    _mainWnd.Controls.SetChildIndex(_mainWnd.Controls[0], _modules.Count);
                }
                _mainWnd.ResumeLayout();

                int borderHeight = _mainWnd.Height - _mainWnd.ClientRectangle.Height;
                // Fits the window to the stacked views: two 50-pixel modules leave _lastModuleY at
                // 4 + 54 + 54 = 112, so the client area becomes 112 + 63 = 175 pixels, plus the
                // border height.
                _mainWnd.Height = _lastModuleY + 63 + borderHeight;
                _mainWnd.DockWindow();

            }
            catch (Exception ex)
            {
                _log.Write(LogPriority.Error, "Unable to load defined modules");
                _log.Write(LogPriority.Critical, ex.Message);
                return false;
            }
            return true;
        }

        private IModule[] LoadLockModulesFromConfig()
        {
            List<IModule> lockModules = new List<IModule>();
            ModuleConfigSection section = ModuleFactory.GetConfigSection();

            foreach (LockSystemElement element in section.LockSystems.Modules)
            {
                // The lock module class is created from the class name in configuration; a null
                // result aborts the whole load.
                ILockModule lockModule = ModuleFactory.CreateInstance<ILockModule>(element.ClassName);
                if (lockModule == null)
                {
                    throw new ModuleInitializationException(element.ClassName, "Unable to initialize LockModule: " + element.ClassName);
                }

                // Each lock module is wrapped in a LockServer that serves it on the configured
                // address and shares the application log, resources and culture.
                LockServer lockServer = new LockServer(lockModule, new IPAddressPort(element.IPAddress), Log, res, cul);
                lockModules.Add(lockServer);
            }

            return lockModules.ToArray();
        }

        public void StartModules()
        {
            _log.Write(LogPriority.Info, "Starting modules");
            for (int i = 0; i < _modules.Count; i++)
            {
                // StartModule catches each failure, so one module failing to start does not keep
                // the others from starting.
                StartModule(_modules[i]);
            }
        }

        public void EndModules()
        {
            _log.Write(LogPriority.Info, "Ending modules");
            for (int i = 0; i < _modules.Count; i++)
            {
                StopModule(_modules[i]);
            }
        }

        
        /// <summary>
        /// A failure becomes a module error and is shown through ProcessModuleError instead of
        /// propagating; StopModule below handles stop failures the same way.
        /// </summary>
        private void StartModule(IModule module)
        {
            try
            {
                _log.Write(LogPriority.Debug, "Starting module: {0}", module.ModuleName);
                module.Start();
            }
            catch (Exception ex)
            {
                ErrorContext cntx = new ErrorContext(module, "Unable to start module", ex);
                ModuleErrorEventArgs eve = new ModuleErrorEventArgs(cntx);
                ProcessModuleError(this, eve);
            }
        }
        private void StopModule(IModule module)
        {
            try
            {
                _log.Write(LogPriority.Debug, "Ending module: {0}", module.ModuleName);
                module.Stop();
            }
            catch (Exception ex)
            {
                ErrorContext cntx = new ErrorContext(module, "Unable to stop module", ex);
                ModuleErrorEventArgs eve = new ModuleErrorEventArgs(cntx);
                ProcessModuleError(this, eve);
            }
        }

        private void ProcessModuleError(object sender, ModuleErrorEventArgs e)
        {
            // An error raised on another thread, e.g. while serving a request, is shown through the
            // UI thread.
            if (_mainWnd.InvokeRequired)
            {
                // BeginInvoke queues this same handler on the UI thread and returns at once, so
                // the raising thread is not blocked; on the second pass InvokeRequired is false.
                _mainWnd.BeginInvoke(new EventHandler<ModuleErrorEventArgs>(ProcessModuleError), sender, e);
                return;
            }
            _log.Write(LogPriority.Error, "Error occured in module: {0}", e.Context.Module.ModuleName);
            Error err = Error.Show(_mainWnd, e.Context, res, cul);
            // The window is tracked so ApplicationClosing can close it; its FormClosed handler
            // removes it again.
            _childWnds.Add(err);
            err.FormClosed += new FormClosedEventHandler(ChildWindowClosed);
        }

        private void ProcessModuleWarning(object sender, ModuleWarningEventArgs e)
        {
            if (_mainWnd.InvokeRequired)
            {
                _mainWnd.BeginInvoke(new EventHandler<ModuleWarningEventArgs>(ProcessModuleWarning), sender, e);
                return;
            }
            Warning warn = Warning.Show(_mainWnd, e.Context, res, cul);
            _childWnds.Add(warn);
            warn.FormClosed += new FormClosedEventHandler(ChildWindowClosed);
        }

        private void ChildWindowClosed(object sender, EventArgs e)
        {
            Form window = (Form)sender;
            _childWnds.Remove(window);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Dispose runs when Main's using block ends after the message loop; each field is
            // checked for null because ApplicationClosing may already have disposed and cleared
            // the main window.
            if (_mainWnd != null)
            {
                _mainWnd.Dispose();
                _mainWnd = null;
            }

            if (_modules != null)
            {
                _modules.Clear();
                _modules = null;
            }

            _childWnds = null;

            if (_log != null)
            {
                _log.Dispose();
                _log = null;
            }
        }

        [STAThread]
        static void Main()
        {
            // Configuration distinguishes between different deployments on same OS
            string mutexName = System.Configuration.ConfigurationManager.AppSettings["mutex"];
            // The Global prefix makes the mutex visible to all sessions on the machine, and a
            // configured suffix lets separate deployments run side by side.
            if (string.IsNullOrWhiteSpace(mutexName))
            {
                // No additional identification from configuration file, add generic global prefix
                mutexName = @"Global\HTInterfaces3";
            }
            else
            {
                // Concat global prefix with configuration provided value
                mutexName = @"Global\HTInterfaces3-" + mutexName;
            }
            Boolean createdNew;
            // The mutex is created owned by this thread only when the name did not exist yet;
            // createdNew false means another instance holds the name, so a message is shown and
            // the program ends.
            Mutex m = new Mutex(true, mutexName, out createdNew);
            if (createdNew == false)
            {
                MessageBox.Show("Program Intarface Manager je již jednou spuštěn", "Nelze sputit program", MessageBoxButtons.OK);
                return;
            }
            // Finalization of the mutex object is suppressed; m stays referenced until the finally
            // block releases it on this same owning thread.
            System.GC.SuppressFinalize(m);

            try
            {
                Application.EnableVisualStyles();

                // Reading Instance triggers the static initialization, so the window and log exist
                // here; leaving the using block disposes the context after the message loop
                // returns.
                using (AppClass cntx = AppClass.Instance)
                {
                    cntx.Log.WriteDivider();
                    cntx.Log.Write(LogPriority.Info, "Starting application");
                    if (!cntx.LoadModules())
                    {
                        MessageBox.Show("Unable to load defined modules, check log for details", "Critical error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // Modules are started only after all of them have loaded, and the message loop
                    // then runs until Application.Exit.
                    cntx.StartModules();
                    Application.Run(cntx);
                }
            }
            finally
            {
                // release and delete m
                m.ReleaseMutex();
                m = null;
            }
        }

        #region IModuleHost Members

        public void RegisterModule(IModule module)
        {
            // A module registered twice is ignored, so its view is not stacked twice.
            if (_modules.Contains(module))
                return;

            _modules.Add(module);
            Core.Forms.ModuleContainer container = module.View;
            container.Location = new System.Drawing.Point(4, _lastModuleY);
            _mainWnd.Controls.Add(container);

            // The context menu entry gets the module's zero-based position in _modules, the same
            // index that getModule accepts.
            _mainWnd.AddModuleToCntxMenu(module, _modules.Count - 1);

            // Advances the layout cursor by the view height plus a 4-pixel gap: a 50-pixel view at
            // y 4 puts the next view at y 58.
            _lastModuleY += container.Height + 4;

            // suscribe to errors and warnings
            module.onError += new EventHandler<ModuleErrorEventArgs>(ProcessModuleError);
            module.onWarning += new EventHandler<ModuleWarningEventArgs>(ProcessModuleWarning);
        }

        public IModule getModule(int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            return _modules[index];
        }

        #endregion
    }
}
