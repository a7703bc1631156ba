/*
 * Configuration element for an email fallback handler. It adds an optional sender, subject and
 * recipient to the shared type, priority and processing settings, plus a mail format that reads as
 * Html when the attribute is absent.
 */
using cz.GarviZo.Error.Core.Enums;
using System.Configuration;

namespace cz.GarviZo.Error.Core
{
    class EmailFallbackElement : FallbackHandlerElement
    {
        [ConfigurationProperty("mailSender", IsRequired = false)]
        public string MailSender
        {
            get { return (string)base["mailSender"]; }
        }

        [ConfigurationProperty("mailSubject", IsRequired = false)]
        public string MailSubject
        {
            get { return (string)base["mailSubject"]; }
        }

        [ConfigurationProperty("mailRecipient", IsRequired = false)]
        public string MailRecipient
        {
            get { return (string)base["mailRecipient"]; }
        }

        [ConfigurationProperty("mailFormat", IsRequired = false, DefaultValue = eErrorFormat.Html)]
        public eErrorFormat MailFormat
        {
            get { return (eErrorFormat)base["mailFormat"]; }
        }
    }
}
