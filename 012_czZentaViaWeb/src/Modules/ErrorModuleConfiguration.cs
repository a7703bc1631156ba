/*
 * Holds the module settings as a mutable object, built either in code or from the application
 * config section by FromSection. New instances default to mail off, ViewState exceptions ignored,
 * eErrorContent.AllWithoutCache content and Html format. FromSection overwrites all seven settings
 * from the section. ErrorModule keeps the single instance it resolves and reads its properties for
 * each error, so later changes to that same object take effect for subsequent errors.
 */
using System.Configuration;

namespace cz.ZentaVia.Web.Modules
{
    public class ErrorModuleConfiguration
    {
        public bool MailSend { get { return _mailSend; } set { _mailSend = value; } }
        /// <summary>
        /// Status of processing ViewState Exceptions
        /// </summary>
        public bool ProcessViewStateExceptions { get { return _processViewStateExceptions; } set { _processViewStateExceptions = value; } }
        public string MailSender { get { return _mailSender; } set { _mailSender = value; } }
        public string MailSubject { get { return _mailSubject; } set { _mailSubject = value; } }
        public string MailRecipient { get { return _mailRecipient; } set { _mailRecipient = value; } }
        public eErrorContent MailContent { get { return _content; } set { _content = value; } }
        public eErrorFormat MailFormat { get { return _format; } set { _format = value; } }

        private bool _mailSend;
        private bool _processViewStateExceptions;
        private string _mailSender;
        private string _mailSubject;
        private string _mailRecipient;
        private eErrorContent _content = eErrorContent.AllWithoutCache;
        private eErrorFormat _format = eErrorFormat.Html;

        internal static ErrorModuleConfiguration FromSection()
        {
            // The cast expects the section to be registered as ErrorModuleConfigSection. Only the
            // values are copied; the section object itself is not kept.
            var config = (ErrorModuleConfigSection)ConfigurationManager.GetSection(ErrorModuleConfigSection.ConfigSectionName);
            return new ErrorModuleConfiguration
            {
                MailSend = config.MailSend,
                MailSubject = config.MailSubject,
                MailSender = config.MailSender,
                MailRecipient = config.MailRecipient,
                MailContent = config.MailContent,
                MailFormat = config.MailFormat,
                ProcessViewStateExceptions = config.ProcessViewStateExceptions
            };
        }
    }
}
