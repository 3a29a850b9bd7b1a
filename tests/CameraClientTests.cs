using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Renvenor.UI.Controls.WinForms.StreamPlayerControl;
using SyteRio;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Xunit;

namespace Watchdog.Tests
{
    /// <summary>
    /// Jobs 18, 19 and 20: the video camera client component, its editor's live preview and the
    /// camera viewer against the VMS.
    /// </summary>
    public class CameraClientTests : IClassFixture<VmsFixture>
    {
        private const string Framework = "SoftwareHouse.CrossFire.Client.ClientComponentsFramework.";
        private const string Ptz = "PTZ camera=" + VmsFixture.PtzCamera;
        private static readonly DateTime From = new DateTime(2024, 1, 2, 3, 4, 5);
        private readonly VmsFixture vms;

        public CameraClientTests(VmsFixture vms)
        {
            this.vms = vms;
            Store.Connect();
        }

        [Fact]
        public void ComponentKeepsOpenVerbsAndBuildsANewEditorAndViewerEachTime()
        {
            var component = new VideoCameraClientComponent();
            component.RegisterExecutors();
            Assert.Equal(new[] { "DeleteExecutor", "EditExecutor", "PopupViewExecutor", "ViewCurrentTabExecutor", "ViewExecutor" }, component.Executors.Keys.Select(k => k.Replace(Framework, "")).OrderBy(k => k));
            Assert.Equal(typeof(VideoCameraObject), component.ServerType);
            Ui.Run(dialogs =>
            {
                Assert.IsType<VideoCameraObjectEditor>(component.ClientComponentEditUI);
                Assert.IsType<VideoCameraObjectViewer>(component.ClientComponentViewUI);
                Assert.NotSame(component.ClientComponentViewUI, component.ClientComponentViewUI);
            });
        }

        [Fact]
        public void EditorPreviewPlaysThisCamerasLinkWithEncodedCredentials()
        {
            Ui.Run(dialogs =>
            {
                var editor = (VideoCameraObjectEditor)new VideoCameraClientComponent().ClientComponentEditUI;
                editor.DataObject = Camera(vms.Port, "p@ss:w/rd");
                Ui.Show(editor);
                Label status = Ui.Field<Label>(editor, "VideoConnectionStatus");
                Assert.Equal("Connecting for live video preview...", status.Text);
                Assert.Equal("rtsp://admin:p%40ss%3aw%2frd@127.0.0.1:" + vms.Port + "/2b1c4d5e-0000-4000-8000-000000000004", Address(editor).OriginalString);
                Assert.True(Ui.Until(() => status.Text == ""));
            });
        }

        [Fact]
        public void EditorShowsTheFailureWhenTheServerRefuses()
        {
            Ui.Run(dialogs =>
            {
                var editor = new VideoCameraObjectEditor { DataObject = Camera(ClosedPort()) };
                Ui.Show(editor);
                Label status = Ui.Field<Label>(editor, "VideoConnectionStatus");
                Assert.True(Ui.Until(() => status.Text.StartsWith("Live video")));
                Assert.Matches("^Live video connection failed:.+", status.Text);
            });
        }

        [Fact]
        public void ViewerPlaysTheLiveStreamOnLoad()
        {
            Ui.Run(dialogs =>
            {
                VideoCameraObjectViewer viewer = View();
                Assert.Equal("Live", Text(viewer, "VideoModeLbl"));
                Assert.Equal(LiveUrl, Address(viewer).OriginalString);
                Assert.Empty(dialogs.Texts);
            });
        }

        [Fact]
        public void ViewerFailureIsShownAndMarked()
        {
            Ui.Run(dialogs =>
            {
                var viewer = new VideoCameraObjectViewer { DataObject = Camera(ClosedPort()) };
                Ui.Show(viewer);
                Assert.True(Ui.Until(() => Text(viewer, "VideoStatusLbl") == "Failed"));
                Assert.Single(dialogs.Texts);
            });
        }

        [Fact]
        public void PtzButtonsMoveWhilePressedAndPresetsGoToTheChosenOne()
        {
            Ui.Run(dialogs =>
            {
                VideoCameraObjectViewer viewer = View();
                ToolStripItem[] items = Ui.Field<ToolStrip>(viewer, "toolStrip").Items.Cast<ToolStripItem>().ToArray();
                var moves = new[] { "Left x=-1 y=0 z=0", "Right x=1 y=0 z=0", "Up x=0 y=1 z=0", "Down x=0 y=-1 z=0", "Zoom In x=0 y=0 z=1", "Zoom Out x=0 y=0 z=-1" };
                foreach (string move in moves)
                {
                    int split = move.IndexOf(" x=");
                    ToolStripItem button = items.Single(i => i.Text == move.Substring(0, split));
                    Ui.Raise(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                    Assert.Equal(Ptz + move.Substring(split), vms.Server.Records.Last());
                    Ui.Raise(button, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                    Assert.Equal(Ptz + " x=0 y=0 z=0", vms.Server.Records.Last());
                }
                var presets = Ui.Field<ToolStripComboBox>(viewer, "presetsComboBox");
                Assert.Equal(new[] { "Door", "Gate" }, presets.Items.Cast<object>().Select(p => p.ToString()));
                presets.SelectedIndex = 1;
                Assert.Equal("PRESET camera=" + VmsFixture.PtzCamera + " preset=2", vms.Server.Records.Last());
            });
        }

        [Fact]
        public void RetrievePlaysTheRangeAndLiveReturnsToTheLiveStream()
        {
            Ui.Run(dialogs =>
            {
                VideoCameraObjectViewer viewer = Retrieve(View());
                Assert.Empty(dialogs.Texts);
                Assert.Equal("Playback", Text(viewer, "VideoModeLbl"));
                Assert.Equal(LiveUrl + "?pos=2024-01-02T03:04:05.000&speed=1", Address(viewer).OriginalString);
                Assert.Equal(90, Ui.Field<TrackBar>(viewer, "recordedVideoTrack").Maximum);
                Assert.Equal("00:01:30", Text(viewer, "recordedVideoTotalTime"));
                Assert.True(Ui.Field<Button>(viewer, "exportBtn").Enabled);

                Verb(viewer, "Live");
                Assert.True(Ui.Until(() => Text(viewer, "VideoStatusLbl") == "Playing"));
                Assert.Equal("Live", Text(viewer, "VideoModeLbl"));
                Assert.Equal(LiveUrl, Address(viewer).OriginalString);
                ComboBox rate = Ui.Field<ComboBox>(viewer, "rateDropDown");
                Assert.True(rate.SelectedIndex == 1 && !rate.Enabled && !Ui.Field<Button>(viewer, "exportBtn").Enabled);
            });
        }

        [Fact]
        public void ARetrievalStoppedBeforeItStartsReportsTheTimeout()
        {
            Ui.Run(dialogs =>
            {
                VideoCameraObjectViewer viewer = View();
                Ui.Field<Panel>(viewer, "timeRange").Controls.OfType<Button>().Single().PerformClick();
                Click(viewer, "stopBtn");
                Assert.True(Ui.Until(() => dialogs.Texts.Count == 1));
                Assert.Equal("Video retrieval timed out, please try clicking Play again.", dialogs.Texts[0]);
            });
        }

        [Fact]
        public void ARangeOfAFractionalLengthStopsAtItsEnd()
        {
            Ui.Run(dialogs =>
            {
                VideoCameraObjectViewer viewer = Retrieve(View(), 1.5);
                Assert.Equal(1, Ui.Field<TrackBar>(viewer, "recordedVideoTrack").Maximum);
                Assert.True(Ui.Until(() => Text(viewer, "VideoStatusLbl") == "Stopped", 5000));
            });
        }

        [Fact]
        public void PauseResumesInPlaceAndStopThenPlayReconnectsAtTheRangeStart()
        {
            Ui.Run(dialogs =>
            {
                VideoCameraObjectViewer viewer = Retrieve(View());
                StreamPlayerControl player = Ui.Field<StreamPlayerControl>(viewer, "streamPlayerControl1");
                Uri playing = Address(viewer);
                Click(viewer, "pauseBtn");
                Assert.False(player.IsPlaying);
                Assert.Equal("pauseBtn=False playBtn=True stopBtn=True", Buttons(viewer));
                Click(viewer, "playBtn");
                Assert.True(player.IsPlaying && Text(viewer, "VideoStatusLbl") == "Playing");

                Ui.Field<TrackBar>(viewer, "recordedVideoTrack").Value = 20;
                Click(viewer, "stopBtn");
                Assert.Equal("Stopped", Text(viewer, "VideoStatusLbl"));
                Assert.Equal("pauseBtn=False playBtn=True stopBtn=False", Buttons(viewer));
                Assert.Equal(0, Ui.Field<TrackBar>(viewer, "recordedVideoTrack").Value);
                Click(viewer, "playBtn");
                Assert.Equal("Connecting", Text(viewer, "VideoStatusLbl"));
                Assert.True(Ui.Until(() => Text(viewer, "VideoStatusLbl") == "Playing"));
                Assert.Equal(playing.OriginalString, Address(viewer).OriginalString);
            });
        }

        [Fact]
        public void SeekAndRateRestartThePlaybackAtTheTrackPosition()
        {
            Ui.Run(dialogs =>
            {
                VideoCameraObjectViewer viewer = Retrieve(View());
                TrackBar track = Ui.Field<TrackBar>(viewer, "recordedVideoTrack");
                track.Value = 30;
                Ui.Raise(track, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                Assert.Equal(LiveUrl + "?pos=2024-01-02T03:04:35.000&speed=1", Address(viewer).OriginalString);
                Assert.True(Ui.Until(() => Text(viewer, "VideoStatusLbl") == "Playing"));

                ComboBox rate = Ui.Field<ComboBox>(viewer, "rateDropDown");
                rate.SelectedIndex = 3;
                track.Value = 40;
                Ui.Raise(rate, "OnSelectionChangeCommitted", EventArgs.Empty);
                Assert.Equal(LiveUrl + "?pos=2024-01-02T03:04:45.000&speed=4", Address(viewer).OriginalString);
                Assert.True(Ui.Until(() => Text(viewer, "VideoStatusLbl") == "Playing"));
                Ui.Pump(300);
                Assert.InRange(track.Value, 40, 48);
            });
        }

        [Fact]
        public void SnapshotAndExportWriteTheChosenFiles()
        {
            Ui.Run(dialogs =>
            {
                VideoCameraObjectViewer viewer = Retrieve(View());
                dialogs.Texts.Clear();
                string snapshot = dialogs.SaveAs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpeg");
                Verb(viewer, "Snapshot");
                using (Image image = Image.FromFile(snapshot))
                {
                    Assert.Equal(Ui.Field<StreamPlayerControl>(viewer, "streamPlayerControl1").Size, image.Size);
                }
                string clip = dialogs.SaveAs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mkv");
                Click(viewer, "exportBtn");
                Assert.True(Ui.Until(() => dialogs.Texts.Count == 2));
                Assert.Equal(new[] { "Video snapshot was successfully saved.", "Video was successfully exported." }, dialogs.Texts);
                Assert.Equal("placeholder clip: camera=" + VmsFixture.PtzCamera + " format=mkv pos=2024-01-02T03:04:05.000 duration=90", File.ReadAllText(clip));
                File.Delete(snapshot);
                File.Delete(clip);
            });
        }

        private string LiveUrl
        {
            get { return "rtsp://admin:admin@127.0.0.1:" + vms.Port + "/2b1c4d5e-0000-4000-8000-000000000004"; }
        }

        /// <summary>
        /// A camera linked to the VMS's PTZ camera, beside links of the same number on another
        /// server and of another number on this server, which must not be taken.
        /// </summary>
        private static VideoCameraObject Camera(int port, string password = "admin")
        {
            VideoServerObject server = Store.Server(port, password);
            Store.Link(Store.Server(port), 3, VmsFixture.RecordingCamera);
            Store.Link(server, 4, VmsFixture.OfflineCamera);
            Store.Link(server, 3, VmsFixture.PtzCamera);
            return Store.Camera(server, 3);
        }

        private VideoCameraObjectViewer View()
        {
            var viewer = (VideoCameraObjectViewer)new VideoCameraClientComponent().ClientComponentViewUI;
            viewer.DataObject = Camera(vms.Port);
            Ui.Show(viewer);
            Assert.True(Ui.Until(() => Text(viewer, "VideoStatusLbl") == "Playing"));
            return viewer;
        }

        /// <summary>
        /// Retrieves 90 seconds, or the given length, from From with the time-range panel's Retrieve
        /// button.
        /// </summary>
        private static VideoCameraObjectViewer Retrieve(VideoCameraObjectViewer viewer, double seconds = 90)
        {
            Ui.Field<DateTimePicker>(viewer, "fromPicker").Value = From;
            Ui.Field<DateTimePicker>(viewer, "toPicker").Value = From.AddSeconds(seconds);
            Ui.Field<Panel>(viewer, "timeRange").Controls.OfType<Button>().Single().PerformClick();
            Assert.True(Ui.Until(() => Text(viewer, "VideoStatusLbl") == "Playing"));
            return viewer;
        }

        private static void Verb(VideoCameraObjectViewer viewer, string text)
        {
            Ui.Field<ToolStrip>(viewer, "toolStrip").Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();
        }

        private static void Click(Control owner, string button)
        {
            Ui.Field<Button>(owner, button).PerformClick();
        }

        private static string Text(Control owner, string label)
        {
            return Ui.Field<Label>(owner, label).Text;
        }

        private static string Buttons(Control viewer)
        {
            return string.Join(" ", new[] { "pauseBtn", "playBtn", "stopBtn" }.Select(b => b + "=" + Ui.Field<Button>(viewer, b).Enabled));
        }

        private static Uri Address(Control owner)
        {
            return Ui.Field<Uri>(Ui.Field<StreamPlayerControl>(owner, "streamPlayerControl1"), "address");
        }

        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
