/*
 * Configuration section for the error module, read under "ZentaVia/ErrorModule", with settings for
 * mailing error reports. Each property reads its attribute through the ConfigurationSection
 * indexer and casts it to the declared type. MailContent and MailFormat are parsed from the
 * attribute text into their enums and default to All and Html. mailSend is required, and
 * processViewStateExceptions defaults to false.
 */
using System.Configuration;

namespace cz.ZentaVia.Web.Modules {
  internal class ErrorModuleConfigSection: ConfigurationSection {
    public static string ConfigSectionName = "ZentaVia/ErrorModule";

    [ConfigurationProperty("mailSend", DefaultValue = "true", IsRequired = true)]
    public bool MailSend {
      get { return (bool)this["mailSend"]; }
    }

    [ConfigurationProperty("processViewStateExceptions", DefaultValue = "false", IsRequired = false)]
    public bool ProcessViewStateExceptions {
      get { return (bool)this["processViewStateExceptions"]; }
    }    
    
    [ConfigurationProperty("mailSender", DefaultValue = "true", IsRequired = false)]
    public string MailSender {
      get { return (string)this["mailSender"]; }
    }

    [ConfigurationProperty("mailSubject", DefaultValue = "true", IsRequired = false)]
    public string MailSubject {
      get { return (string)this["mailSubject"]; }
    }

    [ConfigurationProperty("mailRecipient", DefaultValue = "true", IsRequired = false)]
    public string MailRecipient {
      get { return (string)this["mailRecipient"]; }
    }

    [ConfigurationProperty("mailContent", DefaultValue = "All", IsRequired = false)]
    public eErrorContent MailContent {
      get { return (eErrorContent)this["mailContent"]; }
    }

    [ConfigurationProperty("mailFormat", DefaultValue = "Html", IsRequired = false)]
    public eErrorFormat MailFormat {
      get { return (eErrorFormat)this["mailFormat"]; }
    }
  }
}
