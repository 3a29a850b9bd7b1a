/*
 * Server action that, when executed, sends a generic event through WatchdogService for a
 * configured camera. Execute resolves the camera and the video server from their object keys via
 * ClientServerConnection.Instance and maps the camera to a record by number and parent ID. Only
 * when all three are found, camera and server are enabled and the server is online does it connect
 * with the server's address, port, security flag and URL-encoded credentials. Failures are logged
 * rather than thrown.
 */
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.Interfaces;
using System;
using System.Diagnostics;
using System.Web;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    [Serializable]
    public class GenericEventAction : IServerAction, IActionExecutor
    {

        /// <summary>
        /// Backs ConfigurationType; set to this class's full name string in the constructor.
        /// </summary>
        private string _configurationType;

        public string CameraObjectName { get; set; }

        public ObjectKey CameraObjectKey { get; set; }

        public string ServerObjectName { get; set; }

        public ObjectKey ServerObjectKey { get; set; }

        public GenericEventAction()
        {
            _configurationType = "Watchdog.NextGenConnectedProgram.Common.Objects.GenericEventAction";
        }

        public string ConfigurationType
        {
            get
            {
                return this._configurationType;
            }
            set
            {
                this._configurationType = value;
            }
        }

        public void Execute()
        {
            try
            {
                ErrorLogger.WriteToDefaultLog("Calling GenericEventAction", EventLogEntryType.Information);

                // A key that resolves to another object type yields null here, ending Execute
                // after only the opening log entry.
                var videoCamera = ClientServerConnection.Instance.FindObject(CameraObjectKey) as VideoCameraObject;
                if (videoCamera != null)
                {
                    // Ensures the shared context exists before the address lookup; the returned
                    // instance is discarded.
                    DatabaseContext.Create();

                    // The record found here provides the ExternalObjectID passed to the service.
                    var videoCameraObject = WatchdogVideoCameraObjectEx.FindObjectByAddress(videoCamera.Number, videoCamera.ParentObjectID);
                    // Enabled is checked on the client camera, not on the mapped record.
                    if (videoCameraObject != null && videoCamera.Enabled)
                    {
                        var videoServerObject = ClientServerConnection.Instance.FindObject(ServerObjectKey) as VideoServerObject;
                        if (videoServerObject != null && videoServerObject.Enabled)
                        {
                            string host = videoServerObject.IPAddress;
                            string userId = videoServerObject.UserID;
                            string password = videoServerObject.DecodedPassword;
                            int port = videoServerObject.RemotePort;
                            string scheme = (videoServerObject.IsSecureConnection) ? "https" : "http";

                            if (videoServerObject.Online)
                            {
                                string url = string.Format("{0}://{1}:{2}", scheme, host, port);

                                // Credentials are URL-encoded, so a space becomes +; disposal of
                                // the service happens even if SendGenericEvent throws.
                                using (WatchdogService watchdogService = new WatchdogService(new Uri(url), HttpUtility.UrlEncode(userId), HttpUtility.UrlEncode(password), 80, -1))
                                {
                                    ErrorLogger.WriteToDefaultLog(string.Format("Executing Generic Event Action on camera: {0} with ID: {1} ", CameraObjectName, videoCameraObject.ExternalObjectID), EventLogEntryType.Information);

                                    // The camera name fills both name arguments and the
                                    // description text; unlike the bookmark action, the timestamp
                                    // is local time from DateTime.Now. A false result is only
                                    // logged.
                                    if (!watchdogService.SendGenericEvent(videoCameraObject.ExternalObjectID, CameraObjectName, CameraObjectName, "Generic event sent by camera: " + CameraObjectName, DateTime.Now))
                                    {
                                        ErrorLogger.WriteToDefaultLog(string.Format("Error occured while executing Generic Event Action on camera: {0} with ID: {1} ", CameraObjectName, videoCameraObject.ExternalObjectID), EventLogEntryType.Error);
                                    }

                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches every exception from the steps above, so Execute returns normally to its
                // caller.
                ErrorLogger.WriteToDefaultLog(ex.ToString(), EventLogEntryType.Error);
            }
        }
    }
}
