using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.Objects;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Watchdog.NextGenConnectedProgram.Common.Objects.Extensions;
using Watchdog.NextGenConnectedProgram.Common.Objects.Licensing;
using Xunit;

namespace Watchdog.Tests
{
    public class CommonObjectsTests
    {
        private readonly LicenseManager licenses = new LicenseManager(new MD5HashProvider());

        [Fact]
        public void Generate_GivesFortyTwoUpperHexCharactersFromAllInputs()
        {
            string key = licenses.Generate(251231, "P1", "Customer", "02-FC-00-00-00-01");

            Assert.Matches("^[0-9A-F]{42}$", key);
            Assert.NotEqual(key.Substring(0, 32), licenses.Generate(251231, "P1", "Customer", "02-FC-00-00-00-02").Substring(0, 32));
            Assert.NotEqual(key.Substring(32), licenses.Generate(251230, "P1", "Customer", "02-FC-00-00-00-01").Substring(32));
        }

        [Fact]
        public void Generate_RefusesAnExpiryThatIsNotSixDigits()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => licenses.Generate(12345, "P1", "Customer", "mac"));
        }

        [Fact]
        public void Verify_RefusesAWrongHashOnceDashesAreRemoved()
        {
            string key = string.Join("-", Enumerable.Repeat("0000000", 6));
            int expiry;

            Assert.Throws<ApplicationException>(() => licenses.Verify(key, "P1", "Customer", "mac", out expiry));
        }

        [Theory]
        [InlineData("", typeof(ArgumentNullException))]
        [InlineData("0123456789ABCDEF", typeof(ArgumentOutOfRangeException))]
        public void Verify_RefusesAnEmptyOrWrongLengthKey(string key, Type refusal)
        {
            int expiry;

            Assert.Throws(refusal, () => licenses.Verify(key, "P1", "Customer", "mac", out expiry));
        }

        [Fact]
        public void PhysicalAddresses_ListEveryInterfaceOfThisMachine()
        {
            var expected = NetworkInterface.GetAllNetworkInterfaces().Select(n => BitConverter.ToString(n.GetPhysicalAddress().GetAddressBytes()));

            Assert.Equal(expected, licenses.GetLocalPhysicallAddresses("-"));
        }

        [Fact]
        public void Camera_IsFoundByNumberOnItsServer()
        {
            VideoServerObject first = Store.Server(1), second = Store.Server(1);
            VideoCameraObject camera = Store.Camera(first, 3), twin = Store.Camera(second, 3);

            Assert.Equal(camera.ObjectKey, VideoCameraObject.FindObjectByAddress(3, first.ObjectID).ObjectKey);
            Assert.Equal(twin.ObjectKey, VideoCameraObject.FindObjectByAddress(3, second.ObjectID).ObjectKey);
            Assert.Null(VideoCameraObject.FindObjectByAddress(4, first.ObjectID));
        }

        [Fact]
        public void Camera_SetObjectValueWritesTheStoreOrReportsFailure()
        {
            VideoServerObject server = Store.Server(1);
            VideoCameraObject camera = Store.Camera(server, 1);

            Assert.True(VideoCameraObject.SetObjectValue(camera.ObjectID, "Recording", true));
            Assert.True(VideoCameraObject.FindObjectByAddress(1, server.ObjectID).Recording);
            Assert.False(VideoCameraObject.SetObjectValue(int.MaxValue, "Recording", true));
        }

        [Fact]
        public void Camera_DeletedFromTheStoreTakesOnlyItsLinks()
        {
            VideoServerObject server = Store.Server(1);
            VideoCameraObject camera = Store.Camera(server, 1);
            Store.Link(server, 1, "{a}");
            Store.Link(server, 2, "{b}");

            ClientServerConnection.Instance.DeleteObject(camera.ObjectKey);

            Assert.Null(WatchdogVideoCameraObjectEx.FindObjectByAddress(1, server.ObjectID));
            Assert.NotNull(WatchdogVideoCameraObjectEx.FindObjectByAddress(2, server.ObjectID));
        }

        [Fact]
        public void Link_AddNewStoresACopyOfTheTemplate()
        {
            VideoServerObject server = Store.Server(1);
            var template = new WatchdogVideoCameraObjectEx { CameraID = 9, ParentID = server.ObjectID, ParentClassType = typeof(VideoServerObject), ExternalObjectID = "{c}", Name = "Gate", Description = "East", Status = "1002", PartitionID = 3, Enabled = false };

            Assert.True(WatchdogVideoCameraObjectEx.AddNew(template));

            WatchdogVideoCameraObjectEx stored = WatchdogVideoCameraObjectEx.FindObjectByAddress(9, server.ObjectID);
            Assert.Null(template.ObjectKey);
            Assert.Equal(new object[] { "{c}", "Gate", "East", "1002", 3, false, typeof(VideoServerObject) }, new object[] { stored.ExternalObjectID, stored.Name, stored.Description, stored.Status, stored.PartitionID, stored.Enabled, stored.ParentClassType });
        }

        [Fact]
        public void Link_AddNewOfATemplateWithoutParentTypeStoresItWithNone()
        {
            VideoServerObject server = Store.Server(1);

            Assert.True(WatchdogVideoCameraObjectEx.AddNew(new WatchdogVideoCameraObjectEx { CameraID = 9, ParentID = server.ObjectID }));
            Assert.Null(WatchdogVideoCameraObjectEx.FindObjectByAddress(9, server.ObjectID).ParentClassType);
        }

        [Fact]
        public void Link_IsFoundByCameraUnderItsParent()
        {
            VideoServerObject first = Store.Server(1), second = Store.Server(1);
            WatchdogVideoCameraObjectEx link = Store.Link(first, 5, "{a}"), twin = Store.Link(second, 5, "{b}");

            Assert.Equal(link.ObjectKey, WatchdogVideoCameraObjectEx.FindObjectByAddress(5, first.ObjectID).ObjectKey);
            Assert.Equal(twin.ObjectKey, WatchdogVideoCameraObjectEx.FindObjectByAddress(5, second.ObjectID).ObjectKey);
            Assert.Null(WatchdogVideoCameraObjectEx.FindObjectByAddress(6, first.ObjectID));
        }

        [Fact]
        public void Link_SetObjectValueWritesTheStoreOrReportsFailure()
        {
            VideoServerObject server = Store.Server(1);
            WatchdogVideoCameraObjectEx link = Store.Link(server, 1, "{a}");

            Assert.True(WatchdogVideoCameraObjectEx.SetObjectValue(link.ObjectID, "Status", "1003"));
            Assert.Equal("1003", WatchdogVideoCameraObjectEx.FindObjectByAddress(1, server.ObjectID).Status);
            Assert.False(WatchdogVideoCameraObjectEx.SetObjectValue(int.MaxValue, "Status", "1003"));
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(0, 0)]
        public void Link_PartitionKeyMapsPartitionId(int partitionId, int keyValue)
        {
            Assert.Equal(new ObjectKey(typeof(Partition), keyValue), new WatchdogVideoCameraObjectEx { PartitionID = partitionId }.PartitionKey);
        }

        [Fact]
        public void Link_LoadedWithContainersHoldsItsActionItems()
        {
            WatchdogVideoCameraObjectEx link = Store.Link(Store.Server(1), 1, "{a}");
            ActionItem mine = Store.Save(new ActionItem { ["SourceID"] = link.ObjectID, ["SourceType"] = typeof(WatchdogVideoCameraObjectEx).FullName });
            Store.Save(new ActionItem { ["SourceID"] = link.ObjectID, ["SourceType"] = typeof(VideoCameraObject).FullName });

            var loaded = (WatchdogVideoCameraObjectEx)ClientServerConnection.Instance.FindObject(link.ObjectKey);

            Assert.Equal(new[] { mine.ObjectKey }, loaded.Container.Select(c => c.ObjectKey));
        }

        [Fact]
        public void Link_ValidatedOnSaveHoldsItsEvents()
        {
            WatchdogVideoCameraObjectEx link = Store.Link(Store.Server(1), 1, "{a}");
            XFEvent evt;
            do
            {
                // An event's ObjectID is its own store id: add events until one matches the link.
                evt = Store.Save(new XFEvent { ["ClassType"] = typeof(WatchdogVideoCameraObjectEx).FullName });
            }
            while (evt.ObjectID < link.ObjectID);
            Assert.Equal(link.ObjectID, evt.ObjectID);

            ClientServerConnection.Instance.PersistObject(link, null);

            Assert.Equal(new[] { evt.ObjectKey }, link.Container.Select(c => c.ObjectKey));
        }

        [Fact]
        public void Xml_RoundTripsWithFullEndElementsAndNoNamespaces()
        {
            string xml = new Sample { Name = "a<b", Number = 3 }.ToXml(true, true);

            Assert.DoesNotContain("xmlns", xml);
            Assert.DoesNotContain("<?xml", xml);
            Assert.Matches(@"<Note>\s*</Note>", xml);
            Sample back = xml.FromXml<Sample>();
            Assert.Equal(new object[] { "a<b", 3, "" }, new object[] { back.Name, back.Number, back.Note });
        }

        [Fact]
        public void XmlTextWriterFull_WithoutRemovingNamespacesKeepsThem()
        {
            var text = new StringWriter();
            var writer = new StringExtensions.XmlTextWriterFull(text);
            writer.WriteStartElement("n", "Note", "urn:a");
            writer.WriteEndElement();
            writer.Flush();

            Assert.Matches(@"^<n:Note xmlns:n=""urn:a"">\s*</n:Note>$", text.ToString());
        }

        [Fact]
        public void FromXml_GivesNullForEmptyAndThrowsOnMalformed()
        {
            Assert.Null(string.Empty.FromXml<Sample>());
            Assert.Throws<XmlException>(() => "<Sample>".FromXml<Sample>());
        }

        [Fact]
        public void DatabaseContext_IsOneContextHoldingTheServers()
        {
            VideoServerObject server = Store.Server(1);
            DatabaseContext context = DatabaseContext.Create();

            Assert.Same(context, DatabaseContext.Create());
            bool held = context.WatchdogVideoServerSet.Contains(server);
            Assert.True(held);
        }

        public class Sample
        {
            public string Name { get; set; }

            public int Number { get; set; }

            public string Note { get; set; } = string.Empty;
        }
    }
}
