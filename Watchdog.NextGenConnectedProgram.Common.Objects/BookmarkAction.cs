/*
 * Server action that, when executed, asks WatchdogService to record a bookmark for a configured
 * camera. Execute resolves the camera and the video server from their object keys through
 * ClientServerConnection.Instance, and maps the camera to a record by number and parent ID. Only
 * when all three are found, camera and server are enabled and the server is online does it open a
 * service connection built from the server's address, port, security flag and credentials. Any
 * exception along the way goes to the default log instead of the caller.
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
    public class BookmarkAction : IServerAction, IActionExecutor
    {
        /// <summary>
        /// Backs ConfigurationType; the constructor fills it with this class's full name string.
        /// </summary>
        private string _configurationType;
        
        public string CameraObjectName { get; set; }

        public ObjectKey CameraObjectKey { get; set; }

        public string ServerObjectName { get; set; }

        public ObjectKey ServerObjectKey { get; set; }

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

        public BookmarkAction()
        {
            this.ConfigurationType = "Watchdog.NextGenConnectedProgram.Common.Objects.BookmarkAction";
        }

        public void Execute()
        {
            try
            {
                ErrorLogger.WriteToDefaultLog("Calling BookmarkAction", EventLogEntryType.Information);

                // The as cast gives null when the key resolves to some other object type, and
                // Execute then ends with only the opening log entry.
                var videoCamera = ClientServerConnection.Instance.FindObject(CameraObjectKey) as VideoCameraObject;
                if (videoCamera != null)
                {
                    // Runs before the address lookup so the shared context exists by then; the
                    // returned instance is not kept here.
                    DatabaseContext.Create();

                    // The returned record supplies the ExternalObjectID that the service call and
                    // the log lines use.
                    var videoCameraObject = WatchdogVideoCameraObjectEx.FindObjectByAddress(videoCamera.Number, videoCamera.ParentObjectID);
                    // Enabled is read from the client camera, not from the mapped record.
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

                            if(videoServerObject.Online)
                            {
                                string url = string.Format("{0}://{1}:{2}", scheme, host, port);

                                // Both credentials are URL-encoded first, so a space in either
                                // becomes +; the using block disposes the service even when
                                // AddBookmark throws.
                                using (WatchdogService watchdogService = new WatchdogService(new Uri(url), HttpUtility.UrlEncode(userId), HttpUtility.UrlEncode(password), 80, -1))
                                {
                                    ErrorLogger.WriteToDefaultLog(string.Format("Executing Camera Bookmark Action on camera: {0} with ID: {1} ", CameraObjectName, videoCameraObject.ExternalObjectID), EventLogEntryType.Information);
                                    
                                    // Name and description are both the camera name behind the
                                    // same prefix, and the start time is ten seconds before now in
                                    // UTC; a false result is only logged as an error.
                                    if(!watchdogService.AddBookmark(videoCameraObject.ExternalObjectID, "CCURE - " + CameraObjectName , DateTime.UtcNow.AddSeconds(-10), 20000, "CCURE - " + CameraObjectName))
                                    {
                                        ErrorLogger.WriteToDefaultLog(string.Format("Error occured while executing Camera Bookmark Action on camera: {0} with ID: {1} ", CameraObjectName, videoCameraObject.ExternalObjectID), EventLogEntryType.Error);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions from lookups, URI parsing or the service call end here, so Execute
                // does not throw to its caller.
                ErrorLogger.WriteToDefaultLog(ex.ToString(), EventLogEntryType.Error);
            }
        }

    }
}
