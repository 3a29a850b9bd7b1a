/*
 * Converts objects to XML strings, and XML strings back to objects, with XmlSerializer. ToXml
 * serializes into a memory stream, either directly or through the nested XmlTextWriterFull, and
 * then decodes the bytes as UTF-8. If serialization fails, ToXml returns a text message instead of
 * throwing. FromXml parses the text with an XmlDocument before deserializing it, so malformed
 * input fails early. XmlTextWriterFull writes no XML declaration, can strip element namespaces,
 * and gives every element an explicit closing tag.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Watchdog.NextGenConnectedProgram.Common.Objects.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// A null objectToSerialize fails at GetType. That exception is caught below, so the method
        /// returns the error text instead of throwing.
        /// </summary>
        public static string ToXml(this object objectToSerialize, bool writeFullEndElement = false, bool removeNamespaces = false)
        {
            try
            {
                // The empty string is passed as the default namespace, so elements get no default
                // namespace from the serializer.
                var serializer = new XmlSerializer(objectToSerialize.GetType(), string.Empty);

                if (serializer != null)
                {
                    using (var memStream = new MemoryStream())
                    {
                        if (writeFullEndElement == true)
                        {
                            // writeFullEndElement is also passed as the writer's removeNamespaces
                            // argument, so on this path element prefixes and namespaces are
                            // stripped too. UTF8Encoding(false) leaves out the byte-order mark.
                            XmlTextWriterFull writer = new XmlTextWriterFull(memStream, new UTF8Encoding(false), writeFullEndElement);

                            if (removeNamespaces == false)
                            {
                                serializer.Serialize(writer, objectToSerialize);
                            }
                            else
                            {
                                // Mapping the empty prefix to the empty namespace stops the
                                // serializer from adding its usual xsi and xsd declarations to the
                                // root element.
                                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                                namespaces.Add("", "");
                                serializer.Serialize(writer, objectToSerialize, namespaces);
                            }

                        }
                        else
                        {
                            if (removeNamespaces == false)
                            {
                                serializer.Serialize(memStream, objectToSerialize);
                            }
                            else
                            {
                                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                                namespaces.Add("", "");
                                serializer.Serialize(memStream, objectToSerialize, namespaces);
                            }
                        }

                        if (memStream != null)
                        {
                            var outputByteArray = memStream.ToArray();
                            return Encoding.UTF8.GetString(outputByteArray).Trim();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The message is embedded in an ErrorMessage element inside ordinary text. A
                // failure therefore comes back as a normal string and is never signalled by an
                // exception.
                return string.Format( "Unable to serialise object: <ErrorMessage>{0}</ErrorMessage>", ex.Message);
            }

            return null;
        }

        public static T FromXml<T>(this string xmlData) where T : class, new()
        {
            if (string.IsNullOrEmpty(xmlData))
                return null;

            // Load the XmlDocument with the XML.
            var xmlDocument = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the input
            // refers to.
            xmlDocument.XmlResolver = null;

            // Parsing happens first, so malformed input throws XmlException here, before the
            // serializer runs. The exception is not caught.
            xmlDocument.LoadXml(xmlData);

            using (var memStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlData)))
            {
                var deserializer = new XmlSerializer(typeof(T));

                // Exceptions from Deserialize also propagate to the caller.
                return deserializer.Deserialize(memStream) as T;
            }
        }

        /// <summary>
        /// XmlTextWriter variant used by ToXml. It omits the XML declaration, can drop prefixes and
        /// namespaces from elements, and always emits explicit end tags.
        /// </summary>
        public class XmlTextWriterFull : XmlTextWriter
        {
            /// <summary>
            /// Only the Stream and file-name constructors set this field; the TextWriter
            /// constructor leaves it false.
            /// </summary>
            private bool removeNamespaces;

            public XmlTextWriterFull(TextWriter sink)
                : base(sink)
            {
            }

            /// <summary>
            /// Because this is empty, output starts directly with the root element and carries no
            /// declaration.
            /// </summary>
            public override void WriteStartDocument()
            {
                /*
                 * Stop the WriteStartDocument from happening
                 */
            }

            public override void WriteStartElement(string prefix, string localName, string ns)
            {
                if (removeNamespaces == true)
                {
                    // An empty prefix and namespace leave only the local name. For example, a:Item
                    // in some namespace is written as Item.
                    base.WriteStartElement("", localName, "");
                }
                else
                {
                    base.WriteStartElement(prefix, localName, ns);
                }
            }

            public XmlTextWriterFull(Stream stream, Encoding enc, bool removeNamespaces = false)
                : base(stream, enc)
            {
                this.removeNamespaces = removeNamespaces;
            }

            public XmlTextWriterFull(string str, Encoding enc, bool removeNamespaces = false)
                : base(str, enc)
            {
                this.removeNamespaces = removeNamespaces;
            }

            /// <summary>
            /// Empty elements are written as &lt;Item&gt;&lt;/Item&gt; rather than &lt;Item /&gt;.
            /// </summary>
            public override void WriteEndElement()
            {
                // Indentation is switched on here, when an end element is written, rather than
                // when the writer is constructed.
                this.Formatting = Formatting.Indented;

                /*
                 * Replace the inbuilt WriteEndElement with a call that always uses FullEndElement.
                 */
                base.WriteFullEndElement();
            }
        }
    }
}
