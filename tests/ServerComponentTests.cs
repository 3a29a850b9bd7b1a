/*
 * Runs the server component and its service host against a shared data store and the VmsFixture,
 * and checks the status each writes back. Every test first disables the other enabled servers, so
 * that only its own server is polled, and enables them again in finally. The host tests also
 * dispose the store connection and call Store.Connect afterwards, so later tests find it
 * connected. Private members of the host Service are reached by reflection. Status changes are
 * awaited by polling with a ten second limit, and fixed sleeps are used only where a test must
 * show that nothing changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Watchdog.NextGenConnectedProgram.ServerComponent.Host;
using Watchdog.NextGenConnectedProgram.ServerComponent.Server;
using Xunit;

namespace Watchdog.Tests
{
    public class ServerComponentTests : IClassFixture<VmsFixture>
    {
        readonly VmsFixture vms;

        public ServerComponentTests(VmsFixture vms)
        {
            this.vms = vms;
        }

        /// <summary>
        /// Every helper and test goes through this one shared connection, so disposing it in a host
        /// test affects everything after it until Store.Connect runs.
        /// </summary>
        static ClientServerConnection Connection => ClientServerConnection.Instance;

        /// <summary>
        /// Looks the object up again by its key, so assertions see what the store now holds and not
        /// the values left on the local object.
        /// </summary>
        static T Read<T>(T item) where T : DataServiceObject
        {
            return (T)Connection.FindObject(item.ObjectKey);
        }

        static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked once more after the loop, so a change landing during the
            // last sleep still counts; after ten seconds the result is false.
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// Disables every other enabled server in the shared store, so the component polls only
        /// this test's servers; the returned keys are enabled again afterwards.
        /// </summary>
        static List<ObjectKey> DisableOthers(params VideoServerObject[] mine)
        {
            // Only enabled servers other than the test's own are collected; a server that was
            // already off is left out, so EnableAgain never switches it on.
            var others = ((DataServiceCollection)Connection.FindCollection(typeof(VideoServerObject), null)).OfType<VideoServerObject>()
                .Where(s => s.Enabled && !mine.Contains(s)).Select(s => s.ObjectKey).ToList();
            others.ForEach(k => Connection.UpdateObject(k, new[] { "Enabled" }, new object[] { false }));
            return others;
        }

        static void EnableAgain(List<ObjectKey> others)
        {
            others.ForEach(k => Connection.UpdateObject(k, new[] { "Enabled" }, new object[] { true }));
        }

        VideoServerObject PolledEachSecond()
        {
            var server = Store.Server(vms.Port, online: false);
            // A poll period of 1 makes the component poll this server often enough for WaitFor and
            // AssertPollingStopped to see its writes.
            Connection.UpdateObject(server.ObjectKey, new[] { "PollPeriod" }, new object[] { 1 });
            return server;
        }

        static void AssertPollingStopped(VideoServerObject server)
        {
            // Waits half a second, writes Online false, then waits 2.5 seconds; a component still
            // polling at period 1 would have written Online back to true by the check.
            Thread.Sleep(500);
            Connection.UpdateObject(server.ObjectKey, new[] { "Online" }, new object[] { false });
            Thread.Sleep(2500);
            Assert.False(Read(server).Online, "still polled after shutdown");
        }

        static object Call(Service service, string method, params object[] args)
        {
            return typeof(Service).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
        }

        static object Field(Service service, string name)
        {
            return typeof(Service).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
        }

        [Fact]
        public void Connect_WritesServerAndLinkedCameraStatus_UntilShutdown()
        {
            var server = PolledEachSecond();
            // Videoloss starts true, so seeing it cleared proves the component wrote it and did
            // not just leave a default.
            var recording = Store.Save(new VideoCameraObject { Name = "Lobby", Number = 1, ServerID = server.ObjectID, ParentObjectID = server.ObjectID, Enabled = true, Videoloss = true });
            var offline = Store.Camera(server, 2, "Storage");
            // Camera numbers 1 and 2 are linked to the fixture's recording and offline cameras;
            // the camera statuses asserted below follow from these links.
            Store.Link(server, 1, VmsFixture.RecordingCamera);
            Store.Link(server, 2, VmsFixture.OfflineCamera);
            var others = DisableOthers(server);
            var component = new ServerComponent();
            try
            {
                component.Connect();

                // Waits until the server is online and each camera matches its linked VMS camera:
                // the recording one recording without video loss, the offline one with video loss.
                Assert.True(WaitFor(() => Read(server).Online && Read(recording).Recording && !Read(recording).Videoloss && Read(offline).Videoloss), "status not written");
                Assert.False(Read(offline).Recording);
                var written = Read(server);
                Assert.False(written.Commloss);
                Assert.True(written.CommRestore);
                Assert.Equal(VideoServerAlarm.CommRestore, written.VideoServerAlarm);

                // Shutdown is called here so that polling can be checked as stopped; finally calls
                // it again so that a failed assertion still stops polling.
                component.Shutdown();
                AssertPollingStopped(server);
            }
            finally
            {
                component.Shutdown();
                EnableAgain(others);
            }
        }

        [Fact]
        public void Connect_MarksARefusingServerOffline_AndLeavesADisabledOneAlone()
        {
            var refusing = Store.Server(vms.Port, password: "wrong");
            // Created disabled and also with a wrong password, so it is expected to keep its saved
            // Online and Commloss values untouched.
            var disabled = Store.Server(vms.Port, password: "wrong", enabled: false);
            var others = DisableOthers(refusing);
            var component = new ServerComponent();
            try
            {
                component.Connect();

                Assert.True(WaitFor(() => !Read(refusing).Online && Read(refusing).Commloss), "refusing server not marked offline");
                Assert.Equal(VideoServerAlarm.Commloss, Read(refusing).VideoServerAlarm);
                // The extra half second gives the component time to reach the disabled server if
                // it were polling it, before its status is checked as unchanged.
                Thread.Sleep(500);
                Assert.True(Read(disabled).Online);
                Assert.False(Read(disabled).Commloss);
            }
            finally
            {
                component.Shutdown();
                EnableAgain(others);
            }
        }

        [Fact]
        public void ServiceHost_ModuleThatFailsToStart_StopsTheServiceAndSuspendsTheStore()
        {
            var server = Store.Server(vms.Port);
            // The server gets a poll period of -1 before ConnectToServer runs; after that the host
            // is expected to keep no driver instance and to leave the store suspended.
            Connection.UpdateObject(server.ObjectKey, new[] { "PollPeriod" }, new object[] { -1 });
            var others = DisableOthers(server);
            var service = new Service();
            try
            {
                // Disposes the shared connection so the test can see which connectivity state
                // ConnectToServer leaves behind.
                Connection.Dispose();
                // The argument array is built explicitly so that the single null is passed as the
                // method's one argument, not taken as the whole argument list.
                Call(service, "ConnectToServer", new object[] { null });

                Assert.Null(Field(service, "_driverInstance"));
                Assert.Equal(ClientConnectivityState.ClientBridgingSuspended, Connection.CurrentConnectivityState);
            }
            finally
            {
                Store.Connect();
                EnableAgain(others);
            }
        }

        [Fact]
        public void ServiceHost_OnStartUnderMono_StopsAtTheHostServiceCheck()
        {
            var service = new Service();
            var output = new StringWriter();
            var original = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            ClientConnectivityState state;
            try
            {
                // OnStart is expected to log a not-implemented error, mark the service started,
                // create neither timer nor component, and leave the connection connected.
                Call(service, "OnStart", new object[] { new string[0] });
                state = Connection.CurrentConnectivityState;
            }
            finally
            {
                Console.SetOut(original);
                Store.Connect();
            }

            Assert.Contains("Error: Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.OnStart().  Exception Details: The method or operation is not implemented.", output.ToString());
            Assert.True((bool)Field(service, "_started"));
            Assert.Null(Field(service, "_commTimer"));
            Assert.Null(Field(service, "_driverInstance"));
            Assert.Equal(ClientConnectivityState.Connected, state);
        }

        [Fact]
        public void ServiceHost_ConnectToServerStartsTheComponent_OnStopShutsItDownAndSuspendsTheStore()
        {
            var server = PolledEachSecond();
            var others = DisableOthers(server);
            var service = new Service();
            try
            {
                Connection.Dispose();
                Call(service, "ConnectToServer", new object[] { null });
                var component = Field(service, "_driverInstance");

                Assert.Equal(ClientConnectivityState.Connected, Connection.CurrentConnectivityState);
                Assert.IsType<ServerComponent>(component);
                Assert.True(WaitFor(() => Read(server).Online), "component did not poll");
                // A second ConnectToServer while a component is running must keep the same
                // instance instead of starting another.
                Call(service, "ConnectToServer", new object[] { null });
                Assert.Same(component, Field(service, "_driverInstance"));

                // OnStop is expected to clear the component, suspend the store and stop polling,
                // which the next three checks confirm.
                Call(service, "OnStop");

                Assert.Null(Field(service, "_driverInstance"));
                Assert.Equal(ClientConnectivityState.ClientBridgingSuspended, Connection.CurrentConnectivityState);
                AssertPollingStopped(server);
            }
            finally
            {
                Store.Connect();
                EnableAgain(others);
            }
        }
    }
}
