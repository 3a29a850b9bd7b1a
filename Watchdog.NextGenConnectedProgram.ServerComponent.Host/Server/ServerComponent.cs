/*
 * Polls video servers on timers and writes what it finds into the CrossFire objects. Connect reads
 * the enabled servers once and starts one timer per server. On each tick PollServer pings the
 * server and stores its online and comm-loss state. When the server is online, it also stores the
 * video-loss and recording state of each linked camera. The timer callbacks run on thread-pool
 * threads, and two polls of one server can overlap when a poll takes longer than the period.
 * Shutdown disposes the timers that Connect created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Web;

using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;

using Watchdog.NextGenConnectedProgram.Common.Objects;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service;

namespace Watchdog.NextGenConnectedProgram.ServerComponent.Server
{
    /// <summary>
    /// Server module started by the service host. It polls every enabled video server and the
    /// cameras linked to it, and writes their status into the CrossFire objects.
    /// </summary>
    public class ServerComponent
    {
        /// <summary>
        /// The timers are held here so they stay referenced while polling goes on, and so that
        /// Shutdown can dispose them.
        /// </summary>
        private List<Timer> _pollTimers = new List<Timer>();

        /// <summary>
        /// Starts one timer per enabled server, first poll at once, then every PollPeriod seconds.
        /// </summary>
        public void Connect()
        {
            DatabaseContext context = DatabaseContext.Create();

            foreach (VideoServerObject server in context.WatchdogVideoServerSet)
            {
                if (server.Enabled)
                {
                    // PollPeriod is in seconds. For example, 30 gives a period of 30000 ms, and
                    // the due time of 0 starts the first poll at once. A PollPeriod of 0 turns off
                    // repeating, so that server is polled only once.
                    _pollTimers.Add(new Timer(PollServer, server, 0, server.PollPeriod * 1000));
                }
            }
        }

        public void Shutdown()
        {
            _pollTimers.ForEach(t => t.Dispose());
            _pollTimers.Clear();
        }

        private void PollServer(Object state)
        {
            // This is the server instance read in Connect, so settings changed later are not
            // picked up until Connect runs again.
            VideoServerObject server = (VideoServerObject)state;
            try
            {
                string url = string.Format("{0}://{1}:{2}", server.IsSecureConnection ? "https" : "http", server.IPAddress, server.RemotePort);

                using (WatchdogService service = new WatchdogService(new Uri(url), HttpUtility.UrlEncode(server.UserID), HttpUtility.UrlEncode(server.DecodedPassword), 80, -1))
                {
                    bool online;
                    // A ping that throws counts as offline instead of ending the poll, so the
                    // offline status is still written.
                    try
                    {
                        online = service.Ping();
                    }
                    catch (Exception)
                    {
                        online = false;
                    }

                    // The same values the server editor's SetServerOnlineStatus sets.
                    ClientServerConnection.Instance.UpdateObject(server.ObjectKey,
                        new string[] { "Online", "Commloss", "CommRestore", "VideoServerAlarm" },
                        new object[] { online, !online, online, online ? VideoServerAlarm.CommRestore : VideoServerAlarm.Commloss });

                    // Camera states are read only from a server that answered the ping.
                    if (online)
                    {
                        // The links are the camera records whose ParentID is this server's
                        // ObjectID.
                        DataServiceCollection links = ClientServerConnection.Instance.FindCollection(typeof(WatchdogVideoCameraObjectEx), "ParentID = ?", server.ObjectID) as DataServiceCollection;
                        foreach (WatchdogVideoCameraObjectEx link in links)
                        {
                            // Each link's CameraID is matched to a host camera on this server; a
                            // link with no matching camera is skipped.
                            VideoCameraObject camera = VideoCameraObject.FindObjectByAddress(link.CameraID, server.ObjectID);
                            if (camera != null)
                            {
                                // Videoloss is the inverse of the camera being online. Both calls
                                // identify the camera by the link's ExternalObjectID.
                                VideoCameraObject.SetObjectValue(camera.ObjectID, "Videoloss", !service.IsCameraOnline(link.ExternalObjectID));
                                VideoCameraObject.SetObjectValue(camera.ObjectID, "Recording", service.IsCameraRecording(link.ExternalObjectID));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the poll is logged with its message only, and the timer keeps
                // running, so the next tick tries again.
                ErrorLogger.WriteToDefaultLog(string.Format(CultureInfo.InvariantCulture, "Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Server.ServerComponent.PollServer().  Exception Details: {0}", ex.Message), EventLogEntryType.Error);
            }
        }
    }
}
