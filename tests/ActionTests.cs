/*
 * Runs the bookmark and generic-event actions against the VMS test server that VmsFixture shares
 * across the class, and checks the record line that each action leaves in the server's Records.
 * Each test builds its server and camera objects through Store, links camera 1 to the fixture's
 * recording camera, executes one action, and reads only the records added after the count taken
 * beforehand. The checks cover the bookmark's name, description, start time and duration, and the
 * event's fields and camera list. They also check that nothing is recorded for a disabled camera,
 * an unlinked camera, a disabled server or an offline server.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SoftwareHouse.CrossFire.Common.Interfaces;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Xunit;

namespace Watchdog.Tests
{
    public class ActionTests : IClassFixture<VmsFixture>
    {
        const string Rec = VmsFixture.RecordingCamera;
        readonly VmsFixture vms;

        public ActionTests(VmsFixture vms)
        {
            this.vms = vms;
        }

        static IActionExecutor Action(bool bookmark, VideoServerObject server, VideoCameraObject camera)
        {
            if (bookmark)
            {
                return new BookmarkAction { CameraObjectKey = camera.ObjectKey, ServerObjectKey = server.ObjectKey, CameraObjectName = "Lobby", ServerObjectName = server.Name };
            }
            return new GenericEventAction { CameraObjectKey = camera.ObjectKey, ServerObjectKey = server.ObjectKey, CameraObjectName = "Lobby", ServerObjectName = server.Name };
        }

        static VideoCameraObject LinkedCamera(VideoServerObject server, bool enabled = true)
        {
            var camera = Store.Camera(server, 1, "Lobby", enabled);
            Store.Link(server, 1, Rec);
            return camera;
        }

        string RunOnce(bool bookmark, VideoServerObject server, VideoCameraObject camera)
        {
            // The fixture's server is shared by every test in the class, so the count is read
            // first and only lines added after it belong to this action.
            var before = vms.Server.Records.Count;
            Action(bookmark, server, camera).Execute();
            // SingleOrDefault gives null when the action recorded nothing, which the negative
            // tests rely on. It throws if the action recorded more than one line.
            return vms.Server.Records.Skip(before).SingleOrDefault();
        }

        [Fact]
        public void BookmarkAction_BookmarksTheLinkedVmsCameraFromTenSecondsAgo()
        {
            var server = Store.Server(vms.Port);
            // The expected start is in milliseconds since the Unix epoch, for ten seconds before
            // now, taken before the action runs. For example, a clock 60 s past the epoch gives
            // 50000. The ±3000 range below absorbs the gap between this reading and the action's
            // own clock.
            var expected = (DateTime.UtcNow.AddSeconds(-10) - new DateTime(1970, 1, 1)).TotalMilliseconds;

            var line = RunOnce(true, server, LinkedCamera(server));

            var match = Regex.Match(line ?? "", "^BOOKMARK camera=(.+) name=CCURE - Lobby description=CCURE - Lobby startTime=(\\d+) duration=20000$");
            Assert.True(match.Success, line);
            Assert.Equal(Rec, match.Groups[1].Value);
            Assert.InRange(double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture), expected - 3000, expected + 3000);
        }

        [Fact]
        public void GenericEventAction_SendsAnEventForTheLinkedVmsCamera()
        {
            var server = Store.Server(vms.Port);

            var line = RunOnce(false, server, LinkedCamera(server));

            var match = Regex.Match(line ?? "", "^EVENT timestamp=(\\S+) source=Lobby caption=Lobby description=Generic event sent by camera: Lobby cameras=(.+)$");
            Assert.True(match.Success, line);
            // The server records one id for each cameraRefs entry it resolves, so this expects the
            // event to name the recording camera in two refs.
            Assert.Equal(Rec + "," + Rec, match.Groups[2].Value);
            // The timestamp is read as local time to the millisecond. It must fall between 1 s
            // ahead of DateTime.Now and 5 s behind it.
            var sent = DateTime.ParseExact(match.Groups[1].Value, "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
            Assert.InRange((DateTime.Now - sent).TotalSeconds, -1, 5);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Actions_SendNothingForADisabledOrUnlinkedCameraOrADisabledOrOfflineServer(bool bookmark)
        {
            var server = Store.Server(vms.Port);
            Assert.Null(RunOnce(bookmark, server, LinkedCamera(server, enabled: false)));

            server = Store.Server(vms.Port);
            var unlinked = Store.Camera(server, 1, "Lobby");
            // Camera 1 is linked under a separate Store.Server result, not under the server that
            // owns this camera, so the camera it passes to the action has no link to the recording
            // camera.
            Store.Link(Store.Server(vms.Port), 1, Rec);
            Assert.Null(RunOnce(bookmark, server, unlinked));

            server = Store.Server(vms.Port, enabled: false);
            Assert.Null(RunOnce(bookmark, server, LinkedCamera(server)));

            server = Store.Server(vms.Port, online: false);
            Assert.Null(RunOnce(bookmark, server, LinkedCamera(server)));
        }
    }
}
