using Newtonsoft.Json;

namespace cz.GarviZo.Payments.Terminals
{
  /// <summary>
  /// None writes data as-is, JSON uses Newtonsoft, InXml uses XmlSerializer, Custom requires a caller-supplied function.
  /// </summary>
  public enum eDataSerialization
  {
   None,
   JSON,
   Custom,
   InXml
  }
}
