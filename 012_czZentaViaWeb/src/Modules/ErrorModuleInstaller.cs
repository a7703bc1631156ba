/*
 * Provides one process-wide holder for an ErrorModuleConfiguration, which code can set instead of
 * using the config section. The configuration can be set only once, and a second Configure call of
 * either form throws InvalidOperationException. ErrorModule reads Instance.Configuration in its
 * static constructor, so Configure must run before ErrorModule is first used.
 */
using System;

namespace cz.ZentaVia.Web.Modules
{
    /// <summary>
    /// Alternative to web.config section configuration
    /// </summary>
    public class ErrorModuleInstaller
    {
        public ErrorModuleConfiguration Configuration { get { return _configuration; } }

        private ErrorModuleConfiguration _configuration;
        private static ErrorModuleInstaller _instance;

        /// <summary>
        /// Configure mail settings
        /// </summary>
        /// <exception cref="InvalidOperationException">Configuration is already set.</exception>
        public void Configure(ErrorModuleConfiguration config)
        {
            CheckState();
            _configuration = config;
        }

        /// <summary>
        /// Configure mail settings
        /// </summary>
        /// <exception cref="InvalidOperationException">Configuration is already set.</exception>
        public void Configure(string subject, string sender, string recipient)
        {
            // This short form turns mail on and keeps the ErrorModuleConfiguration defaults for
            // content and format.
            CheckState();
            ErrorModuleConfiguration config = new ErrorModuleConfiguration();
            config.MailSend = true;
            config.MailSubject = subject;
            config.MailSender = sender;
            config.MailRecipient = recipient;
            _configuration = config;
        }

        private void CheckState() {
            if (_configuration != null) {
                throw new InvalidOperationException("Configuration already set!");
            }
        }

        /// <summary>
        /// The private constructor, with the static initializer below, makes Instance the only
        /// instance.
        /// </summary>
        private ErrorModuleInstaller() { }

        static ErrorModuleInstaller() {
            _instance = new ErrorModuleInstaller();
        }

        public static ErrorModuleInstaller Instance { get { return _instance; } }
    }
}
