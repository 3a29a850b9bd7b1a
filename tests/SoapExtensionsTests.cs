/*
 * Checks the extension methods that read JSON and XML replies into the Soap object types and write
 * those objects back as XML. It also covers the error text returned for an object the serialiser
 * rejects and what null, empty and truncated input produce.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Extensions;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.JSON.Preset;
using Xunit;

namespace Watchdog.Tests
{
    public class SoapExtensionsTests
    {
        [Fact]
        public void FromJson_ReadsAPresetReply()
        {
            Presets presets = "{\"error\":\"0\",\"errorString\":\"\",\"reply\":[{\"id\":\"1\",\"name\":\"Door\"},{\"id\":\"2\",\"name\":\"Gate\"}]}".FromJSON<Presets>();

            Assert.Equal("0", presets.error);
            // Ids and names are joined so that one comparison checks both fields and their order.
            Assert.Equal(new[] { "1:Door", "2:Gate" }, presets.reply.Select(p => p.id + ":" + p.name));
        }

        [Fact]
        public void FromXml_ReadsACameraReplyWithQuotedNames()
        {
            // The &quot; entities must come back as plain quote characters, and the second element
            // has no status element at all.
            reply cameras = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<reply note=\"say &quot;hi&quot;\">\n<element><id>{a}</id><name>Cam &quot;1&quot;</name><status>Online</status></element>\n<element><id>{b}</id><name>Yard</name></element>\n</reply>".FromXml<reply>();

            // The missing status reads as null, which the concatenation turns into nothing, so the
            // second entry ends in a bare colon.
            Assert.Equal(new[] { "{a}:Cam \"1\":Online", "{b}:Yard:" }, cameras.element.Select(c => c.id + ":" + c.name + ":" + c.status));
        }

        [Fact]
        public void ToXml_WritesFullEndElementsWithoutNamespacesThatReadBack()
        {
            string xml = new reply { element = new[] { new replyElement { id = "{a}", name = "Cam", status = string.Empty } } }.ToXml(true, true);

            Assert.DoesNotContain("xmlns", xml);
            // With both flags set, an empty status must be written as an open and a close tag, not
            // as a self-closing element.
            Assert.Matches(@"<status>\s*</status>", xml);
            Assert.Equal("{a}:Cam", xml.FromXml<reply>().element.Select(c => c.id + ":" + c.name).Single());
        }

        [Fact]
        public void ToXml_ReportsAnObjectItCannotSerialise()
        {
            // Hidden is a private nested type, and ToXml is expected to return an error string for
            // it instead of throwing.
            Assert.StartsWith("Unable to serialise object: <ErrorMessage>", new Hidden().ToXml());
        }

        [Fact]
        public void NullOrEmptyInput_GivesTheDefault()
        {
            // Null JSON and empty XML both give null, the default of these reference types.
            Assert.Null(((string)null).FromJSON<Presets>());
            Assert.Null(string.Empty.FromXml<reply>());
        }

        [Fact]
        public void MalformedInput_Throws()
        {
            Assert.Throws<XmlException>(() => "<reply><element>".FromXml<reply>());
            Assert.Throws<SerializationException>(() => "{\"error\":".FromJSON<Presets>());
        }

        private class Hidden
        {
        }
    }
}
