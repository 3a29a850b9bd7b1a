/*
 * VmsFixture starts the replacement VMS on a loopback port for a test class and stops it on
 * disposal. Store saves servers, cameras and camera links into the host's store so that a test can
 * point the plug-in at that VMS. Each Save connects first, so callers need no setup order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Xunit;

// One in-memory store and one set of WinForms threads serve every test, so the tests run one at a
// time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Watchdog.Tests
{
    /// <summary>
    /// The replacement VMS on a free loopback port, serving the shipped cameras file.
    /// </summary>
    public sealed class VmsFixture : IDisposable
    {
        /// <summary>
        /// The VMS reports this as its server id, since it is handed to VmsHttpServer below.
        /// </summary>
        public const string ServerId = "{11111111-1111-1111-1111-111111111111}";
        /// <summary>
        /// The tests expect to find these camera ids in the cameras file: a PTZ camera, a recording
        /// one and an offline one.
        /// </summary>
        public const string PtzCamera = "{2b1c4d5e-0000-4000-8000-000000000004}";
        public const string RecordingCamera = "{f293c25e-6acd-e6d1-7d8c-e79f28f39e72}";
        public const string OfflineCamera = "{2b1c4d5e-0000-4000-8000-000000000005}";

        public VmsFixture()
            : this(VmsServer.Camera.Load("cameras.txt"))
        {
        }

        internal VmsFixture(System.Collections.Generic.IList<VmsServer.Camera> cameras)
        {
            // Port 0 lets the system pick a free port; this listener is only a probe and is
            // stopped at once so the VMS can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The VMS accepts the admin name and password, which Store.Server and the service
            // tests use by default.
            Server = new VmsServer.VmsHttpServer(Port, "admin", "admin", ServerId, cameras);
            Server.Start();
        }

        public int Port { get; private set; }

        public VmsServer.VmsHttpServer Server { get; private set; }

        public Uri Url
        {
            get { return new Uri("http://127.0.0.1:" + Port); }
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Puts objects in the stand-in host's store the way the host's editors would save them.
    /// </summary>
    public static class Store
    {
        public static void Connect()
        {
            ClientServerConnection.Instance.ConnectToServer();
        }

        public static T Save<T>(T item) where T : SoftwareHouse.CrossFire.Common.DataServiceLayer.DataServiceObject
        {
            Connect();
            // The item is returned as given, so callers can use its ObjectID straight away.
            ClientServerConnection.Instance.PersistObject(item, null);
            return item;
        }

        public static VideoServerObject Server(int port, string password = "admin", bool enabled = true, bool online = true)
        {
            // A random six-character suffix keeps server names apart in the shared store, and the
            // one port serves as both the remote and the live port.
            return Save(new VideoServerObject { Name = "Server " + Guid.NewGuid().ToString("N").Substring(0, 6), IPAddress = "127.0.0.1", RemotePort = port, LivePort = port, UserID = "admin", DecodedPassword = password, Enabled = enabled, Online = online, IsSecureConnection = false });
        }

        public static VideoCameraObject Camera(VideoServerObject server, int number, string name = "Camera", bool enabled = true)
        {
            return Save(new VideoCameraObject { Name = name, Number = number, ServerID = server.ObjectID, ParentObjectID = server.ObjectID, Enabled = enabled });
        }

        public static WatchdogVideoCameraObjectEx Link(VideoServerObject server, int number, string externalId)
        {
            // Ties a camera number on the server to a VMS id, such as the fixture's camera
            // constants.
            return Save(new WatchdogVideoCameraObjectEx { CameraID = number, ParentID = server.ObjectID, ParentObjectType = typeof(VideoServerObject), ExternalObjectID = externalId });
        }
    }
}
