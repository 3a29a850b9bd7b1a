using System;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Xunit;

// One in-memory store and one set of WinForms threads serve every test, so the tests run one at a
// time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Watchdog.Tests
{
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
            ClientServerConnection.Instance.PersistObject(item, null);
            return item;
        }

        public static VideoServerObject Server(int port, string password = "admin", bool enabled = true, bool online = true)
        {
            return Save(new VideoServerObject { Name = "Server " + Guid.NewGuid().ToString("N").Substring(0, 6), IPAddress = "127.0.0.1", RemotePort = port, LivePort = port, UserID = "admin", DecodedPassword = password, Enabled = enabled, Online = online, IsSecureConnection = false });
        }

        public static VideoCameraObject Camera(VideoServerObject server, int number, string name = "Camera", bool enabled = true)
        {
            return Save(new VideoCameraObject { Name = name, Number = number, ServerID = server.ObjectID, ParentObjectID = server.ObjectID, Enabled = enabled });
        }

        public static WatchdogVideoCameraObjectEx Link(VideoServerObject server, int number, string externalId)
        {
            return Save(new WatchdogVideoCameraObjectEx { CameraID = number, ParentID = server.ObjectID, ParentObjectType = typeof(VideoServerObject), ExternalObjectID = externalId });
        }
    }
}
