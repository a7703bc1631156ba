using System;
using System.Collections.Generic;
using System.Configuration;

namespace cz.ZentaVia.Web.Settings
{
  public class GAModuleSettings : ConfigurationSection
  {
    /// <summary>Section name in the source web.config</summary>
    public const string ConfigSectionName = "ZentaVia/GoogleAnalytics";

    /// <summary>GA tracker code (example: UA-XXXXX-Y)</summary>
    [ConfigurationProperty("trackerCode", IsRequired = true)]
    public string TrackerCode { get { return (string)this["trackerCode"]; } }

    /// <summary>Extensions to inject analytics code to (separated by comma or semicolon)</summary>
    [ConfigurationProperty("extensions", IsRequired = false, DefaultValue = "aspx")]
    public string Extensions { get { return (string)this["extensions"]; } }

    /// <summary>
    /// Default is the string "false", which the configuration system converts to a bool.
    /// </summary>
    [ConfigurationProperty("disableCompression", IsRequired = false, DefaultValue = "false")]
    public bool DisableCompression { get { return (bool)this["disableCompression"]; } }

    /// <summary>Individual URL patterns which are excluded/included from analytics injection (see GAModuleUrlElement documentation)</summary>
    [ConfigurationProperty("urls", IsDefaultCollection = false, IsRequired = false)]
    internal GAModuleUrlCollection Urls { get { return (GAModuleUrlCollection)this["urls"]; } }

    /// <summary>List of supported extensions parsed from the Extensions property</summary>
    public List<string> extensionsArray;

    protected override void PostDeserialize()
    {
      base.PostDeserialize();
      // Split runs once after loading; "aspx;htm,,html" gives aspx, htm and html.
      this.extensionsArray = new List<string>(Extensions.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
    }
  }

  /// <summary>GA module individual URL definition (used to exclude or include additional URLs for analytics injection)</summary>
  public class GAModuleUrlElement : ConfigurationElement
  {
    /// <summary>Regular expression matching the URL ("file:" for local file names, ".htm" for extension, "://" for full path, etc.)</summary>
    [ConfigurationProperty("pattern", IsRequired = true, IsKey = false)]
    public string Pattern { get { return (string)this["pattern"]; } }

    /// <summary>GA tracker code (example: UA-XXXXX-Y), if specified, this will used rather than the one specified in GAModuleSettings</summary>
    [ConfigurationProperty("trackerCode", IsRequired = false, IsKey = false)]
    public string TrackerCode { get { return (string)this["trackerCode"]; } }

    /// <summary>When false, this url pattern will be excluded from analytics injection (default: true)</summary>
    [ConfigurationProperty("enabled", IsRequired = false, IsKey = false, DefaultValue = "true")]
    public bool Enabled { get { return (bool)this["enabled"]; } }
  }

  /// <summary>Supported extension pattern (used to whitelist supported extensions by GA module)</summary>
  public class GAModuleExtensionElement : ConfigurationElement
  {
    /// <summary>Regular definition defining the extension type (example: .htm)</summary>
    [ConfigurationProperty("extension", IsRequired = true, IsKey = false)]
    public string Pattern { get { return (string)this["extension"]; } }
  }

  /// <summary>GA module individual URL collection</summary>
  [ConfigurationCollection(typeof(GAModuleUrlElement))]
  internal class GAModuleUrlCollection : ConfigurationElementCollection
  {
    protected override ConfigurationElement CreateNewElement()
    {
      return new GAModuleUrlElement();
    }

    protected override object GetElementKey(ConfigurationElement element)
    {
      return ((GAModuleUrlElement)element).Pattern;
    }

    public new GAModuleUrlElement this[int index]
    {
      get { return (GAModuleUrlElement)this.BaseGet(index); }
    }
  }
}
