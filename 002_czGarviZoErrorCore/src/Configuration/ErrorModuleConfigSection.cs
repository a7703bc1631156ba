/*
 * Maps the GarviZo/ErrorModule configuration section onto typed properties and turns its elements
 * into working objects. ConnectorElement.CreateConnector picks the connector class from the type
 * attribute. MailElement.ApplyToMailSenderTool copies the mail settings into MailSenderTool's
 * static settings. FallbackHandlerCollection reads each fallback entry through a Proxy, and
 * FallbackHandlerQueue turns those entries into handlers sorted by priority. Reading Connector or
 * FallbackHandlerQueue builds new objects each time, and nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.FallbackHandlers;
using cz.GarviZo.Error.Core.Interfaces;
using cz.GarviZo.Error.Core.Tools;

namespace cz.GarviZo.Error.Core.Configuration
{
    /// <summary>
    /// Section GarviZo/ErrorModule read by ErrorModuleConfiguration.FromAppConfig: the application,
    /// the connector, the mail settings of MailSenderTool and the fallback handlers.
    /// </summary>
    public class ErrorModuleConfigSection : ConfigurationSection
    {
        /// <summary>
        /// Path handed to the configuration system: the section ErrorModule inside the section
        /// group GarviZo.
        /// </summary>
        public static string ConfigSectionName = "GarviZo/ErrorModule";

        /// <summary>
        /// A required attribute makes loading the section fail with a configuration error when it
        /// is absent, so appType, appName and connector must always be present.
        /// </summary>
        [ConfigurationProperty("appType", IsRequired = true)]
        public short AppType
        {
            get { return (short)this["appType"]; }
        }

        [ConfigurationProperty("appName", IsRequired = true)]
        public string AppName
        {
            get { return (string)this["appName"]; }
        }

        /// <summary>
        /// When the attribute is left out, the product is eProductType.Global.
        /// </summary>
        [ConfigurationProperty("productType", DefaultValue = eProductType.Global, IsRequired = false)]
        public eProductType ProductType
        {
            get { return (eProductType)this["productType"]; }
        }

        [ConfigurationProperty("mailOnly", DefaultValue = false, IsRequired = false)]
        public bool MailOnly
        {
            get { return (bool)this["mailOnly"]; }
        }

        /// <summary>
        /// Unless configured, the cluster node mode is AppSettings, and both cluster numbers below
        /// default to 0.
        /// </summary>
        [ConfigurationProperty("idClusterNodeMode", DefaultValue = eIDClusterNodeMode.AppSettings, IsRequired = false)]
        public eIDClusterNodeMode IDClusterNodeMode
        {
            get { return (eIDClusterNodeMode)this["idClusterNodeMode"]; }
        }

        [ConfigurationProperty("idClusterClientApp", DefaultValue = 0, IsRequired = false)]
        public int IDClusterClientApp
        {
            get { return (int)this["idClusterClientApp"]; }
        }

        [ConfigurationProperty("idClusterNode", DefaultValue = 0, IsRequired = false)]
        public int IDClusterNode
        {
            get { return (int)this["idClusterNode"]; }
        }

        [ConfigurationProperty("connector", IsRequired = true)]
        public ConnectorElement ConnectorSettings
        {
            get { return (ConnectorElement)this["connector"]; }
        }

        /// <summary>
        /// Optional: when the element is absent the configuration system still returns a
        /// MailElement, whose properties then hold their defaults.
        /// </summary>
        [ConfigurationProperty("mail", IsRequired = false)]
        public MailElement Mail
        {
            get { return (MailElement)this["mail"]; }
        }

        /// <summary>
        /// When absent, the collection is empty, so FallbackHandlerQueue returns an empty list.
        /// </summary>
        [ConfigurationProperty("fallbackHandlers", IsRequired = false)]
        public FallbackHandlerCollection FallbackHandlers
        {
            get { return (FallbackHandlerCollection)this["fallbackHandlers"]; }
        }

        public IConnector Connector
        {
            // Each read creates a new connector, and an unknown type throws
            // ConfigurationErrorsException at that point, not when the section loads.
            get { return ConnectorSettings.CreateConnector(); }
        }

        /// <summary>
        /// The fallback handlers in the order they are tried: by ascending priority.
        /// </summary>
        public List<IFallbackHandler> FallbackHandlerQueue
        {
            get
            {
                // Every entry is a Proxy because CreateNewElement returns one, and Instance is the
                // concrete element behind it. OrderBy is stable, so handlers of equal priority
                // keep the file order. For example, priorities 2, 1, 2 give the order second,
                // first, third.
                return FallbackHandlers.Cast<Proxy>().Select(x => CreateFallbackHandler(x.Instance)).OrderBy(x => x.Priority).ToList();
            }
        }

        /// <summary>
        /// Builds the handler that matches the element class, then copies the settings shared by
        /// all entries.
        /// </summary>
        static IFallbackHandler CreateFallbackHandler(FallbackHandlerElement element)
        {
            IFallbackHandler handler;
            switch (element)
            {
                case EmailFallbackElement email:
                    handler = new EmailFallback { MailSender = email.MailSender, MailSubject = email.MailSubject, MailRecipient = email.MailRecipient, MailFormat = email.MailFormat };
                    break;
                case FileSystemFallbackElement fileSystem:
                    handler = new FileSystemFallback { PrintFormat = fileSystem.PrintFormat, PathFormat = fileSystem.PathFormat, PathRoot = fileSystem.PathRoot };
                    break;
                default:
                    // Any element that is neither the email nor the file system kind is taken as
                    // the event log kind.
                    var eventLog = (EventLogFallbackElement)element;
                    var eventLogFallback = new EventLogFallback();
                    // An empty name or a zero entry type leaves the EventLogFallback's own default
                    // in place instead of overwriting it.
                    if (!string.IsNullOrEmpty(eventLog.EventLog)) eventLogFallback.EventLog = eventLog.EventLog;
                    if (!string.IsNullOrEmpty(eventLog.Source)) eventLogFallback.Source = eventLog.Source;
                    if (eventLog.EntryType != 0) eventLogFallback.EntryType = eventLog.EntryType;
                    handler = eventLogFallback;
                    break;
            }
            // Priority and processing response come from the common element base, so they are set
            // once after whichever branch ran.
            handler.Priority = element.Priority;
            handler.ProcessingResponse = element.Processing;
            return handler;
        }
    }

    /// <summary>
    /// The connector the reports are saved through: type "Rest" (url, token) or "FileSystem"
    /// (printFormat, pathFormat, pathRoot).
    /// </summary>
    public class ConnectorElement : ConfigurationElement
    {
        /// <summary>
        /// Compared with case sensitivity in CreateConnector: only "Rest" and "FileSystem" are
        /// accepted.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get { return (string)this["type"]; }
        }

        [ConfigurationProperty("url", IsRequired = false)]
        public string Url
        {
            get { return (string)this["url"]; }
        }

        [ConfigurationProperty("token", IsRequired = false)]
        public string Token
        {
            get { return (string)this["token"]; }
        }

        /// <summary>
        /// Used only by the FileSystem connector; Binary is the format when the attribute is
        /// absent.
        /// </summary>
        [ConfigurationProperty("printFormat", DefaultValue = "Binary", IsRequired = false)]
        public eErrorFormat PrintFormat
        {
            get { return (eErrorFormat)this["printFormat"]; }
        }

        [ConfigurationProperty("pathFormat", IsRequired = false)]
        public string PathFormat
        {
            get { return (string)this["pathFormat"]; }
        }

        [ConfigurationProperty("pathRoot", IsRequired = false)]
        public string PathRoot
        {
            get { return (string)this["pathRoot"]; }
        }

        /// <summary>
        /// Each connector takes only its own attributes. url and token are ignored for FileSystem,
        /// and the path settings are ignored for Rest.
        /// </summary>
        public IConnector CreateConnector()
        {
            switch (Type)
            {
                case "Rest":
                    return new RestConnector { Url = Url, Token = Token };
                case "FileSystem":
                    return new FileSystemConnector { PrintFormat = PrintFormat, PathFormat = PathFormat, PathRoot = PathRoot };
                default:
                    throw new ConfigurationErrorsException("Invalid connector type: " + Type);
            }
        }
    }

    /// <summary>
    /// The settings of MailSenderTool.
    /// </summary>
    public class MailElement : ConfigurationElement
    {
        [ConfigurationProperty("useLegacyMailer", DefaultValue = false, IsRequired = false)]
        public bool UseLegacyMailer
        {
            get { return (bool)this["useLegacyMailer"]; }
        }

        [ConfigurationProperty("mailSender", IsRequired = false)]
        public string MailSender
        {
            get { return (string)this["mailSender"]; }
        }

        [ConfigurationProperty("mailSubject", IsRequired = false)]
        public string MailSubject
        {
            get { return (string)this["mailSubject"]; }
        }

        [ConfigurationProperty("mailRecipient", IsRequired = false)]
        public string MailRecipient
        {
            get { return (string)this["mailRecipient"]; }
        }

        [ConfigurationProperty("smtpServer", DefaultValue = "127.0.0.1", IsRequired = false)]
        public string SmtpServer
        {
            get { return (string)this["smtpServer"]; }
        }

        [ConfigurationProperty("smtpPort", DefaultValue = 25, IsRequired = false)]
        public int SmtpPort
        {
            get { return (int)this["smtpPort"]; }
        }

        [ConfigurationProperty("smtpUser", IsRequired = false)]
        public string SmtpUser
        {
            get { return (string)this["smtpUser"]; }
        }

        [ConfigurationProperty("smtpPassword", IsRequired = false)]
        public string SmtpPassword
        {
            get { return (string)this["smtpPassword"]; }
        }

        [ConfigurationProperty("smtpTimeout", DefaultValue = 100000, IsRequired = false)]
        public int SmtpTimeout
        {
            get { return (int)this["smtpTimeout"]; }
        }

        [ConfigurationProperty("enableSsl", DefaultValue = false, IsRequired = false)]
        public bool EnableSsl
        {
            get { return (bool)this["enableSsl"]; }
        }

        /// <summary>
        /// Overwrites every static setting of MailSenderTool, so a string attribute left out here
        /// replaces any earlier value with what the element returns. EmailFallback falls back to
        /// these values for empty fields, so this must run before errors are mailed for those
        /// fallbacks to apply.
        /// </summary>
        public void ApplyToMailSenderTool()
        {
            MailSenderTool.UseLegacyMailer = UseLegacyMailer;
            MailSenderTool.MailSender = MailSender;
            MailSenderTool.MailSubject = MailSubject;
            MailSenderTool.MailRecipient = MailRecipient;
            MailSenderTool.SmtpServer = SmtpServer;
            MailSenderTool.SmtpPort = SmtpPort;
            MailSenderTool.SmtpUser = SmtpUser;
            MailSenderTool.SmtpPassword = SmtpPassword;
            MailSenderTool.SmtpTimeout = SmtpTimeout;
            MailSenderTool.EnableSsl = EnableSsl;
        }
    }

    /// <summary>
    /// The &lt;add type="email|fileSystem|eventLog" .../&gt; entries; each is read by a Proxy that
    /// picks its element class by the type.
    /// </summary>
    public class FallbackHandlerCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            // Every add entry starts as a Proxy, which decides the concrete element class once it
            // reads the type.
            return new Proxy();
        }

        /// <summary>
        /// An entry is known by its settings (a Proxy holds none itself), so only an exact repeat
        /// counts once.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is the concrete element itself, so that element's equality decides which
            // entries count as the same.
            return ((Proxy)element).Instance;
        }
    }
}
