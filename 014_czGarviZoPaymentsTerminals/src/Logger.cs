/*
 * Appends tab-separated log lines to one file when app settings turn logging on. The static
 * constructor reads the configuration once, so logging stays on or off for the whole life of the
 * process. Each Write call first makes sure the log directory exists, then serializes the optional
 * data object, and finally appends a timestamped UTF-8 line.
 */
using System;
using System.IO;
using System.Configuration;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace cz.GarviZo.Payments.Terminals
{
  public static class Logger
  {
   #region fields

   private static bool _loggingEnabled;
   private static string _logFilePath;
   private static string _logDir;

   #endregion

   #region ctor

   static Logger()
   {
    string loggingEnabledStr = ConfigurationManager.AppSettings["HTPaymentTerminals:Logging"];
    if (String.IsNullOrWhiteSpace(loggingEnabledStr))
    {
     _loggingEnabled = false;
     return;
    }
    // If the text cannot be parsed, or it reads "false", logging stays disabled and the file path
    // is never set.
    if (!Boolean.TryParse(loggingEnabledStr, out _loggingEnabled) || !_loggingEnabled)
     return;

    _logFilePath = ConfigurationManager.AppSettings["HTPaymentTerminals:LogFileName"];
    if (String.IsNullOrWhiteSpace(_logFilePath))
     _logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "PaymentTerminal.log");
    _logDir = Path.GetDirectoryName(_logFilePath);
   }

   #endregion

   #region public methods

   public static void Write(string source, eLogSeverity severity, string text,
    object data, eDataSerialization dataSerialization, Func<object, string> customSerializer)
   {
    // This return must come first, because _logFilePath is null whenever logging is off.
    if (!_loggingEnabled)
     return;
    EnsureLogTarget();
    object serializedData = SerializeData(data, dataSerialization, customSerializer);
    // The fields are timestamp, source, severity name, text and data; with the None mode the
    // object goes through String.Format as it is, so a null prints nothing.
    string line = String.Format("{0}\t{1}\t{2}\t{3}\t{4}{5}",
     DateTime.Now.ToString("yyyyMMdd-HHmmss.ffff"), source, severity, text, serializedData, Environment.NewLine);
    File.AppendAllText(_logFilePath, line, Encoding.UTF8);
   }

   #endregion

   #region private helper methods

   private static object SerializeData(object data, eDataSerialization dataSerialization, Func<object, string> customSerializer = null)
   {
    switch (dataSerialization)
    {
     case eDataSerialization.None:
      return data;
     case eDataSerialization.JSON:
      if (data == null)
       return "null";
      return JsonConvert.SerializeObject(data, Formatting.None);
     case eDataSerialization.Custom:
      // The Custom mode fails loudly when no serializer function is supplied.
      if (customSerializer == null)
       throw new ArgumentNullException("customSerializer");
      return customSerializer(data);
     case eDataSerialization.InXml:
      if (data == null)
       return "null";
      using (var writer = new StringWriter())
      {
       new XmlSerializer(data.GetType()).Serialize(writer, data);
       // Line breaks are stripped so the XML stays on its single log line.
       return writer.ToString().Replace(Environment.NewLine, "");
      }
     default:
      throw new NotImplementedException("Data serialization: " + dataSerialization);
    }
   }

   private static void EnsureLogTarget()
   {
    if (File.Exists(_logFilePath))
     return;
    // Nothing is created when the path has no directory part or the directory already exists.
    if (String.IsNullOrEmpty(_logDir) || Directory.Exists(_logDir))
     return;
    Directory.CreateDirectory(_logDir);
   }

   #endregion
  }
}
