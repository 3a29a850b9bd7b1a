/*
 * Drives the video server client component and its editor form against the VmsFixture, whose
 * cameras the editor imports. Each UI test runs inside Ui.Run and compares the passed-in dialogs'
 * Texts with the messages expected. Each editor is opened on either a new unsaved server or one
 * from Store. Private controls are reached by field name through Ui.Field and clicked or set as a
 * user would. Save runs the editor's Saving and Saved handlers around persisting the server and
 * its imported cameras. Links then reads back, ordered by camera number, the links the editor
 * wrote.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Client.Core;
using SoftwareHouse.CrossFire.Client.VideoClientComponents;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;
using SyteRio;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Xunit;

namespace Watchdog.Tests
{
    /// <summary>
    /// Jobs 16 and 17: the video server client component and its editor against the VMS.
    /// </summary>
    public class ServerEditorTests : IClassFixture<VmsFixture>
    {
        /// <summary>
        /// This prefix is stripped from executor keys, so the assertion compares only the bare
        /// executor names.
        /// </summary>
        private const string Framework = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.";
        private const string Entrance2 = "{2b1c4d5e-0000-4000-8000-000000000002}", Entrance3 = "{2b1c4d5e-0000-4000-8000-000000000003}";
        private const string Yard = "{2b1c4d5e-0000-4000-8000-000000000007}";
        /// <summary>
        /// Expected links as camera number = VMS camera identifier, in the camera number order that
        /// Links returns, for a full import of the fixture's six cameras.
        /// </summary>
        private static readonly string[] AllLinks = { "0=" + Entrance2, "1=" + Entrance3, "2=" + VmsFixture.RecordingCamera, "3=" + VmsFixture.PtzCamera, "4=" + Yard, "5=" + VmsFixture.OfflineCamera };
        private readonly VmsFixture vms;

        public ServerEditorTests(VmsFixture vms)
        {
            this.vms = vms;
            // Each test instance calls Store.Connect first, so it starts connected whatever an
            // earlier test left behind.
            Store.Connect();
        }

        [Fact]
        public void ComponentKeepsEditAndCreationVerbsAndBuildsANewEditorEachTime()
        {
            var component = new VideoServerClientComponent();
            component.RegisterExecutors();
            // Expects exactly the delete, edit, new and new-from-template executors, sorted so
            // that registration order does not matter.
            Assert.Equal(new[] { "DeleteExecutor", "EditExecutor", "NewExecutor", "NewFromTemplateExecutor" }, component.Executors.Keys.Select(k => k.Replace(Framework, "")).OrderBy(k => k));
            Assert.Equal(typeof(VideoCameraObject), component.CameraType);
            Ui.Run(dialogs =>
            {
                Control first = component.ClientComponentEditUI;
                Assert.IsType<VideoServerObjectEditor>(first);
                // Each read of ClientComponentEditUI is expected to build a new editor.
                Assert.NotSame(first, component.ClientComponentEditUI);
            });
        }

        [Fact]
        public void ImportThenSaveLinksEachVmsCameraUnderItsNumber()
        {
            Ui.Run(dialogs =>
            {
                VideoServerObject server = NewServer();
                VideoServerObjectEditor editor = Open(server);
                Ui.Field<Button>(editor, "importCameraBtn").PerformClick();
                // Each entry is number, name and camera type; the six fixture cameras are numbered
                // 0 to 5.
                Assert.Equal(new[] { "0 Entrance Fixed", "1 Entrance. Fixed", "2 Lobby Fixed", "3 Parking PTZ Ptz", "4 Remote Yard Fixed", "5 Storage Fixed" }, Imported(editor));
                Save(editor);
                Assert.Equal(AllLinks, Links(server));
                // Once saved, the server-only box is expected to be locked.
                Assert.False(Ui.Field<CheckBox>(editor, "checkBoxServerOnly").Enabled);
                Assert.Empty(dialogs.Texts);
            });
        }

        [Fact]
        public void ImportFromAVmsWithoutCamerasListsNone()
        {
            using (var empty = new VmsFixture(new VmsServer.Camera[0]))
            {
                Ui.Run(dialogs =>
                {
                    VideoServerObjectEditor editor = Show(NewServer());
                    // Points the editor at the empty fixture's port, so the import reaches the VMS
                    // that has no cameras.
                    Ui.Field<NumericUpDown>(editor, "remotePortNUpdn").Value = empty.Port;
                    Ui.Field<Button>(editor, "importCameraBtn").PerformClick();
                    Assert.Empty(Imported(editor));
                    Assert.Empty(dialogs.Texts);
                });
            }
        }

        [Fact]
        public void LoadShowsTheObjectsChoicesWithPortsAt7011AndServerOnlyOpenForANewServer()
        {
            Ui.Run(dialogs =>
            {
                VideoServerObject fresh = NewServer();
                fresh.IsSecureConnection = true;
                fresh.ServerCamerasOnly = true;
                VideoServerObjectEditor editor = Show(fresh);
                // A new server gets 7011 in all three port boxes, and the remote port is also
                // written back to the object.
                Assert.Equal(new[] { 7011m, 7011m, 7011m }, new[] { "remotePortNUpdn", "livePortNUpdn", "alarmPortNUpdn" }.Select(f => Ui.Field<NumericUpDown>(editor, f).Value));
                Assert.Equal(7011, fresh.RemotePort);
                Assert.True(Ui.Field<CheckBox>(editor, "SecureConnectionCheckBox").Checked);
                CheckBox serverOnly = Ui.Field<CheckBox>(editor, "checkBoxServerOnly");
                Assert.True(serverOnly.Checked && serverOnly.Enabled);

                // For a server taken from Store, the server-only box is expected to be neither
                // checked nor enabled.
                editor = Show(Store.Server(vms.Port));
                Assert.False(Ui.Field<CheckBox>(editor, "SecureConnectionCheckBox").Checked);
                serverOnly = Ui.Field<CheckBox>(editor, "checkBoxServerOnly");
                Assert.False(serverOnly.Checked || serverOnly.Enabled);
            });
        }

        [Fact]
        public void ConnectSetsOnlineAndReportsSuccessOrTheError()
        {
            Ui.Run(dialogs =>
            {
                VideoServerObject server = NewServer();
                VideoServerObjectEditor editor = Open(server);
                Ui.Field<Button>(editor, "connectServerBtn").PerformClick();
                Assert.True(server.Online && server.CommRestore && !server.Commloss);
                Assert.True(Ui.Field<CheckBox>(editor, "onlineCheckBox").Checked);
                // A successful connect sets Online and CommRestore, clears Commloss, ticks the
                // online box and shows exactly one success message.
                Assert.Equal(new[] { "Connection was successfully established." }, dialogs.Texts);

                dialogs.Texts.Clear();
                server.DecodedPassword = "wrong";
                Ui.Field<Button>(editor, "connectServerBtn").PerformClick();
                // With a wrong password the server goes offline with Commloss set and the Commloss
                // alarm raised, and exactly one error message is shown.
                Assert.True(!server.Online && server.Commloss && server.VideoServerAlarm == VideoServerAlarm.Commloss);
                Assert.False(Ui.Field<CheckBox>(editor, "onlineCheckBox").Checked);
                Assert.StartsWith("Connection error occurred. ", Assert.Single(dialogs.Texts));
            });
        }

        [Fact]
        public void SecureBoxSwitchesToHttpsAndSavingCopiesTheBoxesToTheServer()
        {
            Ui.Run(dialogs =>
            {
                VideoServerObject server = NewServer();
                VideoServerObjectEditor editor = Open(server);
                CheckBox secure = Ui.Field<CheckBox>(editor, "SecureConnectionCheckBox");
                // Checking the box sets IsSecureConnection straight away; with it set, the connect
                // to the fixture is expected to fail with one error message.
                secure.Checked = true;
                Assert.True(server.IsSecureConnection);
                Ui.Field<Button>(editor, "connectServerBtn").PerformClick();
                Assert.False(server.Online);
                Assert.StartsWith("Connection error occurred.", Assert.Single(dialogs.Texts));

                secure.Checked = false;
                Assert.False(server.IsSecureConnection);
                server.IsSecureConnection = true;
                server.ServerCamerasOnly = true;
                // Saving copies the unchecked boxes back onto the object, so the values set
                // directly on the server just above are overwritten with false.
                editor.Saving(editor, new SaveObjectEventArgs());
                Assert.False(server.IsSecureConnection || server.ServerCamerasOnly);
            });
        }

        [Fact]
        public void ServerOnlyImportKeepsTheCamerasWhoseParentIsThisVms()
        {
            Ui.Run(dialogs =>
            {
                VideoServerObject server = NewServer();
                VideoServerObjectEditor editor = Open(server);
                Ui.Field<CheckBox>(editor, "checkBoxServerOnly").Checked = true;
                Assert.True(server.ServerCamerasOnly);
                Ui.Field<Button>(editor, "importCameraBtn").PerformClick();
                // With server-only on, the remote yard camera drops out and the Storage camera
                // takes number 4 instead of 5.
                Assert.Equal(new[] { "0 Entrance Fixed", "1 Entrance. Fixed", "2 Lobby Fixed", "3 Parking PTZ Ptz", "4 Storage Fixed" }, Imported(editor));
                Save(editor);
                // The first four links match a full import, and the offline camera is linked under
                // 4 instead of 5.
                Assert.Equal(AllLinks.Take(4).Concat(new[] { "4=" + VmsFixture.OfflineCamera }), Links(server));
            });
        }

        [Fact]
        public void ReimportLeavesLinkedCamerasOutKeepsNumbersAndASecondSaveRepairsAChangedLink()
        {
            Ui.Run(dialogs =>
            {
                VideoServerObject server = Store.Server(vms.Port);
                // Camera 2 is linked before the editor opens, so the import leaves out the Lobby
                // camera and the rest keep their numbers, leaving a gap at 2.
                Store.Link(server, 2, VmsFixture.RecordingCamera);
                VideoServerObjectEditor editor = Open(server);
                Ui.Field<Button>(editor, "importCameraBtn").PerformClick();
                Assert.Equal(new[] { "0 Entrance Fixed", "1 Entrance. Fixed", "3 Parking PTZ Ptz", "4 Remote Yard Fixed", "5 Storage Fixed" }, Imported(editor));
                Save(editor);
                Assert.Equal(AllLinks, Links(server));

                // Overwrites the stored link of camera 4 with another identifier; the second save
                // is expected to put back the VMS camera's identifier.
                var yard = WatchdogVideoCameraObjectEx.FindObjectByAddress(4, server.ObjectID);
                ClientServerConnection.Instance.UpdateObject(yard.ObjectKey, new[] { "ExternalObjectID" }, new object[] { "{replaced}" });
                Save(editor);
                Assert.Equal(AllLinks, Links(server));
            });
        }

        private VideoServerObjectEditor Open(VideoServerObject server)
        {
            VideoServerObjectEditor editor = Show(server);
            // Sets the fixture's port after Show, when the form already shows the default 7011.
            Ui.Field<NumericUpDown>(editor, "remotePortNUpdn").Value = vms.Port;
            return editor;
        }

        private static VideoServerObjectEditor Show(VideoServerObject server)
        {
            var editor = (VideoServerObjectEditor)new VideoServerClientComponent().ClientComponentEditUI;
            // DataObject is set before the form is shown, so the form's load can fill its controls
            // from this object.
            editor.DataObject = server;
            Ui.Show(editor);
            return editor;
        }

        private static VideoServerObject NewServer(string password = "admin")
        {
            // A unique name per call keeps servers from different tests apart in the shared store,
            // and the default password is the one the connect test expects to succeed.
            return new VideoServerObject { Name = "New " + Guid.NewGuid().ToString("N"), IPAddress = "127.0.0.1", UserID = "admin", DecodedPassword = password, IsSecureConnection = false };
        }

        /// <summary>
        /// The example host's save: Saving, persist the server and the imported cameras, Saved.
        /// </summary>
        private static void Save(VideoServerObjectEditor editor)
        {
            editor.Saving(editor, new SaveObjectEventArgs());
            // Persists the server and expects no fault; OperationResult holds the saved object's
            // key, which is passed on to Saved.
            ServerResult result = ClientServerConnection.Instance.PersistObject(editor.DataObject, null);
            Assert.Null(result.Fault);
            foreach (SharedVideoCamera shared in editor.ImportedCameras)
            {
                // Each imported camera is stored under the server with its number, name and type.
                Store.Save(new VideoCameraObject { Name = shared.Name, Number = shared.Number, VideoCameraType = shared.VideoCameraType, ServerID = editor.DataObject.ObjectID, ParentObjectID = editor.DataObject.ObjectID });
            }
            // Clears the list so that a later Save does not store the same cameras again.
            editor.ImportedCameras.Clear();
            editor.Saved(editor, new SavedObjectEventArgs((ObjectKey)result.OperationResult));
        }

        private static string[] Imported(VideoServerObjectEditor editor)
        {
            return editor.ImportedCameras.Select(c => c.Number + " " + c.Name + " " + c.VideoCameraType).ToArray();
        }

        private static string[] Links(VideoServerObject server)
        {
            var links = (DataServiceCollection)ClientServerConnection.Instance.FindCollection(typeof(WatchdogVideoCameraObjectEx), "ParentID = ?", server.ObjectID);
            // Ordered by CameraID, so the result compares with AllLinks whatever order the store
            // returns.
            return links.Cast<WatchdogVideoCameraObjectEx>().OrderBy(l => l.CameraID).Select(l => l.CameraID + "=" + l.ExternalObjectID).ToArray();
        }
    }
}
