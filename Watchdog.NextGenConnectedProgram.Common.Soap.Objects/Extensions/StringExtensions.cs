/*
 * Converts between strings and objects: FromJSON reads JSON through DataContractJsonSerializer,
 * FromXml reads XML through XmlSerializer, and ToXml writes any object as XML text. ToXml either
 * serializes straight into a memory stream or, when full end elements are requested, goes through
 * XmlTextWriterFull, which skips the XML declaration and closes every element with its own end
 * tag. FromJSON returns a default value for null input and FromXml for null or empty input, while
 * ToXml reports failures as a message string instead of throwing.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Extensions
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public static class StringExtensions
    {

        /// <summary>
        /// A null string gives default(T); any other text, an empty one included, is encoded as
        /// UTF-8 and handed to the serializer, so malformed JSON surfaces as the serializer's
        /// exception.
        /// </summary>
        public static T FromJSON<T>(this string response)
        {
            if (response == null)
            {
                return default(T);
            }

            byte[] binData = Encoding.UTF8.GetBytes(response);

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

            return (T)serializer.ReadObject(new MemoryStream(binData));
        }

        /// <summary>
        /// Returns the XML trimmed of surrounding whitespace. A null object fails at GetType and,
        /// like any serializer error, is caught and returned as text beginning with "Unable to
        /// serialise object" plus the exception message, so callers have to check the returned
        /// content rather than catch.
        /// </summary>
        public static string ToXml(this object objectToSerialize, bool writeFullEndElement = false, bool removeNamespaces = false)
        {
            try
            {
                var serializer = new XmlSerializer(objectToSerialize.GetType(), string.Empty);

                if (serializer != null)
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        if (writeFullEndElement)
                        {
                            // On this path writeFullEndElement is true, and it is passed as the
                            // writer's third argument, so the writer also drops the prefix and
                            // namespace URI from every start element.
                            XmlTextWriterFull writer = new XmlTextWriterFull(memStream, new UTF8Encoding(false), writeFullEndElement);

                            if (!removeNamespaces)
                            {
                                serializer.Serialize(writer, objectToSerialize);
                            }
                            else
                            {
                                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                                // Mapping an empty prefix to an empty namespace keeps
                                // XmlSerializer from adding its default xsi and xsd declarations
                                // to the root element.
                                namespaces.Add("", "");

                                serializer.Serialize(writer, objectToSerialize, namespaces);
                            }
                        }
                        else 
                        {
                            if (!removeNamespaces)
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
                            var xmlData = memStream.ToArray();

                            return Encoding.UTF8.GetString(xmlData).Trim();
                        }
                    }
                }
            }
            catch(Exception e)
            {
                     return "Unable to serialise object: <ErrorMessage>" + e.Message + "</ErrorMessage>";
            }

            return null;
        }

        public class XmlTextWriterFull : XmlTextWriter
        {
            private bool removeNamespaces;

            public XmlTextWriterFull(TextWriter sink)
                : base(sink) {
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
            /// Writing nothing here leaves out the XML declaration, so the output starts directly
            /// with the root element.
            /// </summary>
            public override void WriteStartDocument()
            {
            }

            /// <summary>
            /// This will remove the namespace from the object being serialized  
            /// </summary>
            public override void WriteStartElement(string prefix, string localName, string ns)
            {
                if (removeNamespaces)
                {
                    base.WriteStartElement("", localName, "");
                }
                else
                {
                    base.WriteStartElement(prefix, localName, ns);
                }
                
            }

            /// <summary>
            /// Every end element is written in full, so an empty element gets a separate closing
            /// tag instead of the self-closing form; indented formatting is switched on as well on
            /// each call.
            /// </summary>
            public override void WriteEndElement()
            {
                this.Formatting = Formatting.Indented;
                base.WriteFullEndElement();
            }
        }
 
        /// <summary>
        /// Null or empty input gives null. Otherwise the text is first parsed by XmlDocument, so
        /// malformed XML throws XmlException before XmlSerializer sees it, and is then deserialized
        /// from its UTF-8 bytes.
        /// </summary>
        public static T FromXml<T>(this string xmlData) where T : class,new()
        {
            if (String.IsNullOrEmpty(xmlData))
            {
                return default(T);
                    
            }

            var xmlDocument = new XmlDocument();

            xmlDocument.LoadXml(xmlData);

            using (MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlData)))
            {

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                return xmlSerializer.Deserialize(memStream) as T;
            }
        }
    }

    public enum MatchWith
    {
        WholeWord = 0,
    }
}
