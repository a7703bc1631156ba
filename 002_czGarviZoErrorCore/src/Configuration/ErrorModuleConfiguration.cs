/*
 * Holds the process-wide error module settings as one instance that can be assigned only once. The
 * instance is built either from explicit arguments through ManualConfig or from the application's
 * config section through FromAppConfig. Each path builds a complete object first and then
 * publishes it through the Instance setter, so readers of Instance get either an exception or a
 * fully built configuration. FromAppConfig also passes the section's mail settings on. It then
 * chooses how client data (client app id, node id, time zone offset) is produced: from fixed
 * section values or from a delegate the caller supplies. Reading Instance before either call
 * throws, so configuration must run first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.FallbackHandlers;
using cz.GarviZo.Error.Core.Interfaces;

namespace cz.GarviZo.Error.Core.Configuration
{
    #region ErrorModuleConfiguration

    public class ErrorModuleConfiguration
    {
        /// <summary>
        /// Backing field where null means not configured; IsInitialized reads it so callers can
        /// test the state without catching the getter's exception.
        /// </summary>
        private static ErrorModuleConfiguration _instance = null;

        public static ErrorModuleConfiguration Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new InvalidOperationException("ErrorModuleConfiguration hasn't been initialized yet");
                }
                return _instance;
            }
            // Write-once: the first assignment sticks and any later one throws, so the module
            // cannot be reconfigured at runtime through this property.
            set
            {
                if (_instance != null)
                {
                    throw new InvalidOperationException("ErrorModuleConfiguration has been initialized already");
                }
                _instance = value;
            }
        }

        public static bool IsInitialized
        {
            get { return _instance != null; }
        }

        #region Public Properties

        public bool MailOnly { get; private set; }
        public short AppType { get; private set; }
        public string AppName { get; private set; }

        public eProductType ProductType { get; private set; }

        public IConnector Connector { get; private set; }
        public List<IFallbackHandler> FallbackHandlers { get; private set; }

        /// <summary>
        /// Unlike the other settings this has a public setter, so the client data source can be
        /// replaced after initialization.
        /// </summary>
        public Func<ClientAppBag> GetClientDataFunc { get; set; }

        /// <summary>
        /// Builds a new one-element array on every read, so changing a returned array does not
        /// affect later reads.
        /// </summary>
        public Type[] WhiteListedExceptions
        {
            get
            {
                return new[]{
                    typeof(System.Web.UI.ViewStateException)
                };
            }
        }

        public ErrorModuleConfiguration() { }

        #endregion

        #region Public Methods

        public static void ManualConfig(
            short appType,
            string appName,
            eProductType productType,
            IConnector connector,
            List<IFallbackHandler> fallbackHandlers,
            Func<ClientAppBag> getClientDataFunc,
            bool mailOnly = false
        )
        {
            // FallbackHandlers may be null and is replaced by an empty list below; the name, the
            // connector and the client data delegate are required.
            if (string.IsNullOrWhiteSpace(appName) || connector == null || getClientDataFunc == null)
            {
                throw new ConfigurationErrorsException($"Manual configuration has no been set because input is invalid");
            }

            Instance = new ErrorModuleConfiguration()
            {
                AppType = appType,
                AppName = appName,
                ProductType = productType,
                Connector = connector,
                FallbackHandlers = fallbackHandlers ?? new List<IFallbackHandler>(),
                GetClientDataFunc = getClientDataFunc,
                MailOnly = mailOnly
            };
        }


        #endregion

        public static void FromAppConfig(string timeZoneAppSettingsKey = null, Func<ClientAppBag> getClientDataFunc = null)
        {
            var moduleConfig = ((ErrorModuleConfigSection)ConfigurationManager.GetSection(ErrorModuleConfigSection.ConfigSectionName));

            var config = new ErrorModuleConfiguration
            {
                AppType = moduleConfig.AppType,
                AppName = moduleConfig.AppName,
                Connector = moduleConfig.Connector,
                FallbackHandlers = moduleConfig.FallbackHandlerQueue,
                ProductType = moduleConfig.ProductType,
                MailOnly = moduleConfig.MailOnly
            };
            // Runs before the mode switch, so the mail settings are applied even when the switch
            // throws and Instance stays unset.
            moduleConfig.Mail.ApplyToMailSenderTool();

            // AppSettings mode fixes the client data from the section, Dynamic mode requires the
            // caller's delegate, and any other mode value throws.
            switch (moduleConfig.IDClusterNodeMode)
            {
                case eIDClusterNodeMode.AppSettings:
                    config.GetClientDataFunc = getClientDataFuncFromSection(moduleConfig, timeZoneAppSettingsKey);
                    break;
                case eIDClusterNodeMode.Dynamic:
                    config.GetClientDataFunc = getClientDataFunc
                        ?? throw new ArgumentNullException("Mode is set as dynamic, Delegate function must be always defined and cannot be null");
                    break;
                default:
                    throw new NotImplementedException($"Unsupported IDClusterNodeMode: {moduleConfig.IDClusterNodeMode}");
            }

            // Assigned last, so a throw anywhere above leaves the module unconfigured rather than
            // half set.
            Instance = config;
        }

        static Func<ClientAppBag> getClientDataFuncFromSection(ErrorModuleConfigSection section, string timeZoneAppSettingsKey)
        {
            // The offset stays 0 when no key is given; with a key, an appSettings value of "120"
            // gives 120, while a missing or non-numeric value throws.
            int tzOffset = 0;
            if (!string.IsNullOrWhiteSpace(timeZoneAppSettingsKey) &&
                    !int.TryParse(ConfigurationManager.AppSettings[timeZoneAppSettingsKey], out tzOffset))
            {
                throw new ConfigurationErrorsException("Unable to parse TimeZone data from appSettings/" + timeZoneAppSettingsKey);
            }

            // The offset is parsed once here and captured; each call of the delegate returns a new
            // ClientAppBag with the section's ids and that fixed offset.
            return () => new ClientAppBag
            {
                IDClientApp = section.IDClusterClientApp,
                IDNode = section.IDClusterNode,
                TimeZoneOffset = tzOffset
            };
        }
    }

    #endregion
}
