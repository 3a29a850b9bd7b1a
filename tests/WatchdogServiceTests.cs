/*
 * Drives WatchdogService against the shared replacement VMS and checks both the answers it gives
 * and the records the VMS keeps of calls that act on a camera. All tests in the class share the
 * fixture, so each test notes the record count first and compares only the records added after it.
 * The upload test uses its own loopback peer instead, to see the raw HTTP requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service;
using Xunit;

namespace Watchdog.Tests
{
    public class WatchdogServiceTests : IClassFixture<VmsFixture>
    {
        const string Rec = VmsFixture.RecordingCamera;
        const string Ptz = VmsFixture.PtzCamera;
        readonly VmsFixture vms;

        public WatchdogServiceTests(VmsFixture vms)
        {
            this.vms = vms;
        }

        /// <summary>
        /// Each test gets a fresh service, and any password other than admin makes the VMS refuse
        /// it.
        /// </summary>
        WatchdogService Service(string password = "admin")
        {
            return new WatchdogService(vms.Url, "admin", password);
        }

        List<string> RecordsSince(int before)
        {
            // Skipping the count taken earlier leaves just the records this test caused, which
            // holds because the assembly setting stops tests from running at once.
            return vms.Server.Records.Skip(before).ToList();
        }

        [Fact]
        public void ServerAndCameraQueries_ReadTheVms()
        {
            var service = Service();

            Assert.Equal(VmsFixture.ServerId, service.GetServerInfo().id);
            var cameras = service.GetCameras().element;
            // Seven is the number of cameras in the shipped cameras file.
            Assert.Equal(7, cameras.Length);
            Assert.Contains(cameras, c => c.id == Ptz && c.name == "Parking PTZ" && c.parentId == VmsFixture.ServerId);
            Assert.True(service.Ping());
            Assert.True(service.IsCameraOnline(Rec));
            Assert.False(service.IsCameraOnline(VmsFixture.OfflineCamera));
            Assert.True(service.IsCameraRecording(Rec));
            // Recording is per camera: the recording camera reports true and the PTZ camera
            // reports false.
            Assert.False(service.IsCameraRecording(Ptz));
        }

        [Fact]
        public void PtzMovesAndStop_SendTheirAxisSpeeds()
        {
            var service = Service();
            var before = vms.Server.Records.Count;

            Assert.True(service.PTZCameraContinuesMoveRight(Ptz));
            Assert.True(service.PTZCameraContinuesMoveLeft(Ptz));
            Assert.True(service.PTZCameraContinuesMoveUp(Ptz));
            Assert.True(service.PTZCameraContinuesMoveDown(Ptz));
            Assert.True(service.PTZCameraContinuesMoveStop(Ptz));
            Assert.True(service.PTZCameraContinuesZoomIn(Ptz));
            Assert.True(service.PTZCameraContinuesZoomOut(Ptz));

            var speeds = new[] { "x=1 y=0 z=0", "x=-1 y=0 z=0", "x=0 y=1 z=0", "x=0 y=-1 z=0", "x=0 y=0 z=0", "x=0 y=0 z=1", "x=0 y=0 z=-1" };
            // Each move sets one axis to plus or minus one and leaves the others at zero, stop
            // sends all three at zero, and the records must follow the call order.
            Assert.Equal(speeds.Select(s => "PTZ camera=" + Ptz + " " + s), RecordsSince(before));
        }

        [Fact]
        public void Presets_AreListedAndOnlyAKnownOneIsActivated()
        {
            var service = Service();
            var before = vms.Server.Records.Count;

            Assert.Equal(new[] { "1=Door", "2=Gate" }, service.PTZCameraGetPresets(Ptz).reply.Select(p => p.id + "=" + p.name));
            Assert.True(service.PTZCameraGotoPreset(Ptz, "2"));
            // An id not among the listed presets gives false and leaves no record, so only preset
            // 2 appears below.
            Assert.False(service.PTZCameraGotoPreset(Ptz, "9"));

            Assert.Equal(new[] { "PRESET camera=" + Ptz + " preset=2" }, RecordsSince(before));
        }

        [Fact]
        public void BookmarkAndGenericEvent_ReachTheVmsWithTheirTimes()
        {
            var service = Service();
            var before = vms.Server.Records.Count;

            // The UTC time reaches the VMS as milliseconds since the Unix epoch with its 180
            // milliseconds kept, and the duration of 5000 passes through unchanged.
            Assert.True(service.AddBookmark(Rec, "Door forced", new DateTime(2020, 3, 10, 18, 39, 9, 180, DateTimeKind.Utc), 5000, "Door 3"));
            // This bookmark fails and, as the two-record check below shows, adds no record.
            Assert.False(service.AddBookmark("{00000000-0000-0000-0000-000000000000}", "Door forced", DateTime.UtcNow, 5000, "Door 3"));
            // The time has no kind set, and the record shows it as written, with milliseconds and
            // no zone.
            Assert.True(service.SendGenericEvent(Rec, "Reader 3", "Forced", "Door 3 forced", new DateTime(2020, 3, 10, 18, 39, 9, 180)));

            Assert.Equal(new[]
            {
                "BOOKMARK camera=" + Rec + " name=Door forced description=Door 3 startTime=1583865549180 duration=5000",
                "EVENT timestamp=2020-03-10T18:39:09.180 source=Reader 3 caption=Forced description=Door 3 forced cameras=" + Rec + "," + Rec,
            }, RecordsSince(before));
        }

        [Fact]
        public async Task GetVideoFromFileAsync_WritesTheClipToTheFile()
        {
            var file = Path.GetTempFileName();
            try
            {
                // The format, the position text and the 0.5 duration all reach the VMS, whose
                // placeholder clip echoes them into the file.
                await Service().GetVideoFromFileAsync(file, Rec, "mkv", "2020-03-10T18:39:09.180Z", 0.5);

                Assert.Equal("placeholder clip: camera=" + Rec + " format=mkv pos=2020-03-10T18:39:09.180Z duration=0.5", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void WrongCredentialsAndNonPtzCamera_EndInWebException()
        {
            var refused = Assert.Throws<WebException>(() => Service("wrong").Ping());
            var notPtz = Assert.Throws<WebException>(() => Service().PTZCameraContinuesMoveRight(Rec));

            // The refused ping and the move on a camera without PTZ both surface as WebException
            // and are told apart by the status of the response each carries.
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)notPtz.Response).StatusCode);
        }

        [Fact]
        public void UploadFile_AnswersTheBasicChallengeAndPutsTheFileBytes()
        {
            var content = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, content);
            var basic = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:secret"));
            try
            {
                // The peer refuses any request without the expected Basic header and sends a Basic
                // challenge, so the client must retry with credentials to get "stored".
                using (var peer = new LoopbackPeer((hit, response) =>
                {
                    if (hit.Headers["Authorization"] == basic)
                    {
                        return "stored";
                    }
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"upload\"");
                    return "unauthorized";
                }))
                {
                    var result = new WatchdogService(peer.Url).UploadFile(new Uri(peer.Url, "files/clip.bin").AbsoluteUri, "user", "secret", file);

                    var hits = peer.Hits;
                    Assert.Equal("stored", result);
                    // The first request goes out without credentials, and the upload succeeds only
                    // after the challenge is answered.
                    Assert.Null(hits[0].Headers["Authorization"]);
                    Assert.Equal("PUT /files/clip.bin", hits.Last().Method + " " + hits.Last().Path);
                    // The last request is the PUT, and its body must equal all 256 byte values
                    // written to the file.
                    Assert.Equal(content, hits.Last().Body);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
