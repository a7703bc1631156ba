/*
 * Turns objects into XML strings or byte arrays and back, using XmlSerializer for XML and
 * BinaryFormatter for binary. Every XML serialize overload funnels into
 * SerializeXmlNonGeneric(object, string, string). That method serializes by the object's runtime
 * type rather than the generic argument, and it writes UTF-8 without a byte order mark or XML
 * declaration. Empty input to any deserializer yields null or default(T) instead of an exception.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace cz.ZentaVia.Core
{
    public static class Serializer
    {
        /// <summary>
        /// The same instance encodes the writer output and decodes the buffer, so the two steps
        /// agree on the encoding.
        /// </summary>
        private static readonly Encoding UTF8EncodingWithoutBOM = new UTF8Encoding(false); // Avoid Emitting Encoding Preambles

        public static T DeserializeXml<T>(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return default(T);

            return (T) DeserializeXml(xml, typeof(T));
        }

        public static object DeserializeXml(string xml, Type t)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            StringReader sr = new StringReader(xml);
            // The serializer is built for the requested type, so the XML root must match what that
            // type serializes to.
            XmlSerializer xs = new XmlSerializer(t);
            return xs.Deserialize(sr);
        }

        public static string SerializeXmlNonGeneric(object obj)
        {
            // Passing obj typed as object still serializes by its runtime type, because the target
            // overload calls GetType.
            return SerializeXml<object>(obj, null, null);
        }

        public static string SerializeXml<T>(T obj)
        {
            return SerializeXml<T>(obj, null, null);
        }

        public static string SerializeXml<T>(T obj, string nsPrefix, string nsUri)
        {
            return SerializeXmlNonGeneric(obj, nsPrefix, nsUri);
        }

        public static string SerializeXmlNonGeneric(object obj, string nsPrefix, string nsUri)
        {
            // Null is rejected here because GetType below needs an instance.
            if (obj == null)
                throw new ArgumentNullException("obj");

            using (MemoryStream msXml = new MemoryStream())
            {
                // CloseOutput false leaves msXml open, so its bytes can still be read after the
                // serializer writes.
                var xsSettings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = UTF8EncodingWithoutBOM, CloseOutput = false };
                XmlWriter xWriter = XmlWriter.Create(msXml, xsSettings);

                var xs = new XmlSerializer(obj.GetType());

                XmlSerializerNamespaces ns = null;
                // Without a prefix, ns stays null and XmlSerializer writes its default namespace
                // declarations. With a prefix, the supplied prefix and URI are used.
                if (!string.IsNullOrEmpty(nsPrefix))
                {
                    ns = new XmlSerializerNamespaces();
                    ns.Add(nsPrefix, nsUri);
                }

                xs.Serialize(xWriter, obj, ns);

                return UTF8EncodingWithoutBOM.GetString(msXml.ToArray());
            }
        }

        /// <summary>
        /// The binder, when given, decides which types the stream may resolve to. TypesWhenNeeded
        /// writes type information only where it is required.
        /// </summary>
        public static T DeserializeBin<T>(Byte[] data, SerializationBinder binder)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.TypeFormat = FormatterTypeStyle.TypesWhenNeeded;
            bf.Binder = binder;

            if (data == null || data.Length == 0)
                return default(T);
            using (MemoryStream ms = new MemoryStream(data))
            {
                // The cast throws InvalidCastException when the stream holds an object not
                // assignable to T.
                return (T) bf.Deserialize(ms);
            }
        }

        public static object DeserializeBinNonGeneric(Byte[] data, SerializationBinder binder)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.TypeFormat = FormatterTypeStyle.TypesWhenNeeded;
            bf.Binder = binder;

            if (data == null || data.Length == 0)
                return null;
            using (MemoryStream ms = new MemoryStream(data))
            {
                return bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// Null returns null rather than an empty array, matching the null result the deserializers
        /// give for empty data.
        /// </summary>
        public static Byte[] SerializeBin(object o)
        {
            if (o == null)
                return null;
            BinaryFormatter bf = new BinaryFormatter();
            bf.TypeFormat = FormatterTypeStyle.TypesWhenNeeded;
            // 512 is only the starting capacity, and the stream grows as needed.
            using (MemoryStream ms = new MemoryStream(512))
            {
                bf.Serialize(ms, o);
                return ms.ToArray();
            }
        }
    }
}
