using System.Configuration;

namespace cz.ZentaVia.Web.Settings
{
  public class AuthModuleSettings : ConfigurationSection
  {
    /// <summary>Section name in the source web.config</summary>
    public const string ConfigSectionName = "ZentaVia.AuthModule";

    /// <summary>Specifies the way of storage for registered users (for example: xml file, SQL database, ...)</summary>
    [ConfigurationProperty("storageType", IsRequired = true, DefaultValue = eStorageType.Xml)]
    public eStorageType StorageType { get { return ((eStorageType?)this["storageType"]) ?? eStorageType.Xml; } }

    /// <summary>Unified configuration - file path (for XML type storage)</summary>
    [ConfigurationProperty("filePath", DefaultValue = @"~\App_Data\users.xml")]
    public string FilePath { get { return (string)this["filePath"]; } }

    /// <summary>Unified configuration - connection string (for SQL type storage)</summary>
    [ConfigurationProperty("connectionString", DefaultValue = null)]
    public string ConnectionString { get { return (string)this["connectionString"]; } }

    /// <summary>Domain name of an application for which authorization is valid</summary>
    [ConfigurationProperty("realm", IsRequired = true)]
    public string Realm { get { return (string)this["realm"]; } }

    /// <summary>
    /// The byte values go in declaration order: Xml is 0 and Sql is 1.
    /// </summary>
    public enum eStorageType : byte
    {
      /// <summary>Storage type XML</summary>
      Xml,

      /// <summary>Storage type Database</summary>
      Sql
    }
  }
}
