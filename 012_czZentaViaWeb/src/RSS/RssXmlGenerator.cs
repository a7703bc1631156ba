/*
 * Serializes any object to an XML string with XmlSerializer. The output is buffered in memory and
 * decoded as UTF-8.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace cz.ZentaVia.Web.RSS
{
/// <summary>
/// Serialize RSS, Atom any other object to XML.
/// </summary>
public static class RssXmlGenerator
{
    public static string Generate(object o)
    {
        if (o == null)
        {
            // A null object has no runtime type to serialize, so it is rejected up front.
            throw new ArgumentNullException();
        }

        XmlWriterSettings _setting = new XmlWriterSettings();

        _setting.OmitXmlDeclaration = false;
        _setting.Encoding = Encoding.UTF8;
        _setting.CloseOutput = false;

        using (MemoryStream outStream = new MemoryStream())
        {
            XmlWriter xmlOut = XmlWriter.Create(outStream, _setting);
            // The serializer is built for the runtime type, so a derived object is written with
            // its own members and root element.
            XmlSerializer serializer = new XmlSerializer(o.GetType());
            serializer.Serialize(outStream, o);
            return Encoding.UTF8.GetString(outStream.ToArray());
        }
    }
}
}
