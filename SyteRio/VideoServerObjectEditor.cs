/*
 * Edits a DW Spectrum video server record: it checks that the server answers, lists the server's
 * cameras for import and links imported cameras to the saved server record. IsUnitPresent pings
 * the server and stores the result, which the connect button later reports. GetAllCameras fetches
 * the camera list and keeps it in wdCameras, together with the server's own id and the server-only
 * flag, then returns only cameras that are not yet linked. Saved walks that stored list again in
 * the same filtered, name-sorted order to create or update link records, so GetAllCameras must run
 * before Saved for any links to be written. Two check boxes keep their flags both in fields and on
 * the data object.
 */
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using SoftwareHouse.CrossFire.Client.VideoClientComponents;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Web;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Client.Core;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;

namespace SyteRio
{
    /// <summary>
    /// This object edits an DW Spectrum object
    /// </summary>
    ///

    public partial class VideoServerObjectEditor : VideoServerEditControl
    {
        /// <summary>
        /// Passed as the options argument to every message box this editor shows.
        /// </summary>
        private const MessageBoxOptions TopMostMessageBox = (MessageBoxOptions)0x40000;

        /// <summary>
        /// Camera list from the most recent GetAllCameras call; Saved reads it, and while it is
        /// null or empty Saved adds no link records.
        /// </summary>
        private reply wdCameras = null;
        /// <summary>
        /// Copy of ServerCamerasOnly taken in GetAllCameras, so Saved filters with the same setting
        /// the list was fetched with.
        /// </summary>
        private bool _thisServerOnly;
        /// <summary>
        /// Built and returned by GetAllCameras; holds only cameras not already linked to this
        /// server.
        /// </summary>
        private IList<SharedVideoCamera> cameras;
        /// <summary>
        /// Mirrors SecureConnectionCheckBox; Saving copies it onto the record before the base save.
        /// </summary>
        private bool isSecureConnection = false;
        /// <summary>
        /// Mirrors checkBoxServerOnly; Saving copies it onto the record before the base save.
        /// </summary>
        private bool serverCamerasOnly = false;
        /// <summary>
        /// Set in Load and IsUnitPresent; Saved uses its runtime type as the ParentObjectType of
        /// new camera links.
        /// </summary>
        private VideoServerObject _server;
        /// <summary>
        /// Result of the last IsUnitPresent call; the connect button reports success only when it
        /// is true.
        /// </summary>
        private bool _isUnitPresentResult = false;

        /// <summary>
        /// Id that GetServerInfo reports for this server, compared with each camera's parentId; if
        /// no info comes back it stays empty, and then the server-only filter passes no camera at
        /// all.
        /// </summary>
        private string _parentId = "";
        public VideoServerObjectEditor()
            : base()
        {
            InitializeComponent();
            protocolLabel.Text = "DW Spectrum";
            // The handler reads DataObject, so the record must be assigned before the control
            // loads.
            Load += VideoServerObjectEditor_Load;
        }

        private void VideoServerObjectEditor_Load(object sender, EventArgs e)
        {
            _server = this.DataObject as VideoServerObject;
            livePortNUpdn.Value = 7011;
            remotePortNUpdn.Value = 7011;
            alarmPortNUpdn.Value = 7011;
            remotePortNUpdn.Enabled = true;
            isSecureConnection = ((VideoServerObject)this.DataObject).IsSecureConnection;
            // Setting Checked fires the CheckedChanged handlers, which write the same values back
            // to the fields and the record.
            SecureConnectionCheckBox.Checked = isSecureConnection;
            serverCamerasOnly = ((VideoServerObject)this.DataObject).ServerCamerasOnly;
            checkBoxServerOnly.Checked = serverCamerasOnly;
            // The server-only choice can change only on a record that has not been saved yet;
            // Saved disables the box as well.
            checkBoxServerOnly.Enabled = this.DataObject.State == ObjectState.New;
        }
        protected override bool IsUnitPresent()
        {
            // Cleared first so that a failed check leaves the connect button reporting nothing.
            _isUnitPresentResult = false;
            _server = this.DataObject as VideoServerObject;
            string UnitIP = _server.IPAddress;
            string UserName = _server.UserID;
            string UnitPassword = _server.DecodedPassword;
            int unitPort = _server.RemotePort;
            isSecureConnection = _server.IsSecureConnection;
            string protocol = isSecureConnection ? "https" : "http";
            try
            {
                this.Cursor = Cursors.WaitCursor;
                using (var server = new WatchdogService(new Uri(string.Format("{0}://{1}:{2}", protocol, UnitIP, unitPort)), HttpUtility.UrlEncode(UserName),
                        HttpUtility.UrlEncode(UnitPassword), 80, 10000))
                {
                    // The ping result sets all four status fields on the record, and the Online
                    // flag read back from it is the return value.
                    SetServerOnlineStatus(_server, server.Ping());
                    _isUnitPresentResult = _server.Online;
                    this.Cursor = Cursors.Default;
                    return _server.Online;
                }
            }
            catch (Exception e)
            {
                // The reporting itself is guarded: if showing or logging the error throws, a
                // generic message is shown instead and the method still returns false.
                try
                {
                    SetServerOnlineStatus(_server, false);
                    // Shows the inner exception's message when there is one, otherwise the outer
                    // one; the full exception text goes to the log.
                    string message = e.InnerException != null ? e.InnerException.Message : e.Message;
                    MessageBox.Show(this, "Connection error occurred. " + message, "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                    ErrorLogger.WriteToDefaultLog("DW Spectrum Connection Failed: " + e.ToString(), EventLogEntryType.Error);
                }
                catch (System.Net.WebException ex)
                {
                    SetServerOnlineStatus(_server, false);
                    MessageBox.Show(this, "Connection error occurred. For more details please check windows application log.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                    ErrorLogger.WriteToDefaultLog(ex.Message, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Unexpected error occurred. For more details please check windows application log.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                    ErrorLogger.WriteToDefaultLog(ex.Message, EventLogEntryType.Error);
                }
                // The wait cursor is reset on both the success and the failure path.
                this.Cursor = Cursors.Default;
                return false;
            }
        }

        public override void Saving(object sender, SaveObjectEventArgs args)
        {
            ErrorLogger.WriteToDefaultLog("DWSpectrum.Saving()", EventLogEntryType.Information);
            VideoServerObject server = this.DataObject as VideoServerObject;
            // Copies the check box choices onto the record before the base class saves it.
            server.IsSecureConnection = isSecureConnection;
            server.ServerCamerasOnly = serverCamerasOnly;
            base.Saving(sender, args);
        }
        public override void Saved(object sender, SaveObjectEventArgs args)
        {
            int camNum;
            ErrorLogger.WriteToDefaultLog("DWSpectrum.Saved()", EventLogEntryType.Information);
            int serverObjectID;
            // args must be a SavedObjectEventArgs whose key is an ObjectIdentifier; its first
            // value is taken as the server's integer object id.
            ObjectKey key = (args as SavedObjectEventArgs).SavedItemObjectKey;
            serverObjectID = (int)(key as ObjectIdentifier).Values[0];

            // After saving, the record is no longer new, which matches the rule applied in Load.
            checkBoxServerOnly.Enabled = false;

            if ((wdCameras != null) && (wdCameras.element != null) && (wdCameras.element.Count() > 0))
            {
                camNum = 0;
                // Uses the same filter and name order as GetAllCameras, so each camera gets the
                // same number in both places; with cameras B, A and C and no filter, A is 0, B is
                // 1 and C is 2.
                wdCameras.element.Where(c => c.model != "virtual desktop camera").OrderBy(c => c.name)
                    .ToList().ForEach(tempCam =>
                    {
                        // With the server-only flag off, every camera passes; with it on, only
                        // cameras whose parentId equals the stored server id pass.
                        if (!_thisServerOnly || (!string.IsNullOrEmpty(_parentId) && _parentId == tempCam.parentId))
                        {
                            int cameraID = camNum;
                            // Looks up an existing link record by camera number and server object
                            // id.
                            var toReplaceObject = WatchdogVideoCameraObjectEx.FindObjectByAddress(cameraID, serverObjectID);

                            // If no record exists at this number, a link carrying the external
                            // camera id is added; if one exists with a different id, it is
                            // repointed to the camera now at this position.
                            if (toReplaceObject == null)
                            {
                                WatchdogVideoCameraObjectEx.AddNew(new WatchdogVideoCameraObjectEx() { ParentID = serverObjectID, ParentObjectType = _server.GetType(), ExternalObjectID = tempCam.id, CameraID = cameraID });
                            }
                            else if (toReplaceObject.ExternalObjectID != tempCam.id)
                            {
                                WatchdogVideoCameraObjectEx.SetObjectValue(toReplaceObject.ObjectID, "ExternalObjectID", tempCam.id);
                            }

                            // Only cameras that pass the filter advance the number, the same as in
                            // GetAllCameras.
                            camNum++;
                        }
                    });
            }
            ErrorLogger.WriteToDefaultLog("DWSpectrum.Saved(). Complete", EventLogEntryType.Information);
        }
        protected override IList<SharedVideoCamera> GetAllCameras()
        {
            int totalCount;
            int camNum;
            List<string> cameraGuids;
            List<string> names;
            cameras = new List<SharedVideoCamera>();
            VideoServerObject server = this.DataObject as VideoServerObject;

            string UnitIP = server.IPAddress;
            string UserName = server.UserID;
            string UnitPassword = server.DecodedPassword;
            int unitPort = server.RemotePort;
            string protocol = server.IsSecureConnection ? "https" : "http";
            // Kept in fields so that Saved repeats exactly this filter.
            _thisServerOnly = server.ServerCamerasOnly;
            _parentId = "";
            try
            {
                if (cameras != null)
                {
                    cameras.Clear();
                    // For an offline record the method throws ApplicationException; the general
                    // catch marks the server offline, reports the error and rethrows it.
                    if (server.Online)
                    {
                        ErrorLogger.WriteToDefaultLog("DWSpectrum.GetAllCameras() Start", EventLogEntryType.Information);
                        // The server is online here, so any earlier error marks on the address and
                        // password fields are cleared.
                        videoServerErrorProvider.SetError(IPAddress, "");
                        videoServerErrorProvider.SetError(passwordTxtBox, "");
                        videoServerErrorProvider.SetError(reenterPasswordTextBox, "");
                        SetServerOnlineStatus(server, true);
                        using (WatchdogService serverLink = new WatchdogService(new Uri(string.Format("{0}://{1}:{2}", protocol, UnitIP, unitPort)), HttpUtility.UrlEncode(UserName),
                               HttpUtility.UrlEncode(UnitPassword), 80, -1))
                        {
                            // Server info may come back null, and then _parentId stays empty.
                            var serverInfo = serverLink.GetServerInfo();
                            if (serverInfo != null)
                            {
                                _parentId = serverInfo.id;
                            }
                            wdCameras = serverLink.GetCameras();
                            ErrorLogger.WriteToDefaultLog("DWSpectrum.GetAllCameras Start() - Get " + ((wdCameras != null && wdCameras.element != null)? wdCameras.element.Count().ToString():"-null-") + " Cameras", EventLogEntryType.Information);


                            if (wdCameras != null && wdCameras.element != null)
                            {
                                // Collects the external ids of cameras already linked to this
                                // server record; those cameras are left out of the returned list.
                                var linkedCameras = ClientServerConnection.Instance.FindCollection(typeof(WatchdogVideoCameraObjectEx), "ParentID = ?", server.ObjectID) as DataServiceCollection;
                                cameraGuids = new List<string>();
                                if (linkedCameras != null)
                                {
                                    foreach (var linkedCamera in linkedCameras)
                                    {
                                        WatchdogVideoCameraObjectEx watchdogVideoCamera = linkedCamera as WatchdogVideoCameraObjectEx;
                                        cameraGuids.Add(watchdogVideoCamera.ExternalObjectID);
                                    }
                                }

                                // Names already given to cameras in this list, used to make
                                // duplicate names unique.
                                names = new List<string>();
                                camNum = 0;
                                progressBarImport.Visible = true;
                                totalCount = 0;

                                // This first pass only counts the cameras that pass the filter,
                                // which gives the progress bar its denominator.
                                wdCameras.element.Where(c => c.model != "virtual desktop camera").OrderBy(c => c.name)
                                    .ToList().ForEach(c =>
                                    {
                                        if (!_thisServerOnly || (!string.IsNullOrEmpty(_parentId) && _parentId == c.parentId))
                                        {
                                            totalCount++;
                                        }
                                    });

                                wdCameras.element.Where(c => c.model != "virtual desktop camera").OrderBy(c => c.name)
                                    .ToList().ForEach(c =>
                                    {
                                        if (!_thisServerOnly || (!string.IsNullOrEmpty(_parentId) && _parentId == c.parentId))
                                        {
                                            int cameraID = camNum;

                                            // Already-linked cameras are skipped but still take a
                                            // number, which keeps the numbering aligned with
                                            // Saved.
                                            if (!cameraGuids.Contains(c.id))
                                            {
                                                SharedVideoCamera camera = new SharedVideoCamera();
                                                camera.Name = c.name;
                                                // A repeated name gets dots appended until it is
                                                // unique: three cameras named Door become Door,
                                                // Door. and Door..
                                                while (names.Contains(camera.Name))
                                                {
                                                    camera.Name += ".";
                                                }
                                                names.Add(camera.Name);
                                                camera.Number = cameraID;
                                                try
                                                {
                                                    // A camera whose preset query succeeds is treated as
                                                    // PTZ; any exception marks it as fixed.
                                                    serverLink.PTZCameraGetPresets(c.id);
                                                    camera.VideoCameraType = VideoCameraType.Ptz;
                                                }
                                                catch (Exception)
                                                {
                                                    camera.VideoCameraType = VideoCameraType.Fixed;
                                                }
                                                cameras.Add(camera);
                                            }
                                            //CSANDU-3396 - Resume the camera number from previous state
                                            //It's used for FindObjectByAddres method for the object updating
                                            camNum++;
                                            // Progress is the camera's number as a percentage of
                                            // the count; with 4 cameras the bar shows 0, 25, 50
                                            // and then 75.
                                            progressBarImport.Value = (int)((cameraID * 100.0) / totalCount);
                                        }
                                    });
                            }
                            ErrorLogger.WriteToDefaultLog("DWSpectrum.GetAllCameras() Complete", EventLogEntryType.Information);
                        }
                    }
                    else
                        throw new ApplicationException("DW Spectrum server is offline");
                }
            }
            catch (System.Net.WebException ex)
            {
                // A WebException is reported and logged but not rethrown, so the method returns
                // whatever list was built before the failure.
                SetServerOnlineStatus(server, false);
                MessageBox.Show(this, "Connection error occurred. For more details please check windows application log.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                ErrorLogger.WriteToDefaultLog(ex.Message, EventLogEntryType.Error);

            }
            catch (Exception ex)
            {
                SetServerOnlineStatus(server, false);
                MessageBox.Show(this, "Unexpected error occurred. For more details please check windows application log.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                ErrorLogger.WriteToDefaultLog(ex.Message, EventLogEntryType.Error);
                throw;
            }
            finally
            {
                // The progress bar is hidden on every exit path, including the rethrow.
                progressBarImport.Visible = false;
            }
            return cameras;
        }

        private void videoServerTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void connectServerBtn_Click(object sender, EventArgs e)
        {
            IVideoServer videoServer = this.DataObject as IVideoServer;
            try
            {
                if (videoServer.Enabled)
                {
                    // The button makes no connection itself; it shows success only when the server
                    // is enabled and the last IsUnitPresent call succeeded, and otherwise it shows
                    // nothing.
                    if (_isUnitPresentResult)
                    {
                        MessageBox.Show(this, "Connection was successfully established.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                        videoServerErrorProvider.SetError(IPAddress, "");
                        videoServerErrorProvider.SetError(passwordTxtBox, "");
                        videoServerErrorProvider.SetError(reenterPasswordTextBox, "");
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                SetServerOnlineStatus(videoServer, false);
                MessageBox.Show(this, "Connection error occurred: " + ex.Message, "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                ErrorLogger.WriteToDefaultLog("DW Spectrum Conection Failed: " + ex, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                SetServerOnlineStatus(videoServer, false);
                MessageBox.Show(this, "Unexpected error occurred: " + ex.Message, "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                ErrorLogger.WriteToDefaultLog("DW Spectrum Conection Failed: " + ex.Message, EventLogEntryType.Error);

            }
        }


        /// <summary>
        /// This method sets the status of a server object to online or offline
        /// </summary>
        /// <param name="server">Server to set status</param>
        /// <param name="online">True for online, false for offline</param>
        private void SetServerOnlineStatus(IVideoServer server, bool online)
        {
            // A null server is ignored.
            if (server == null)
                return;

            // Keeps the four fields consistent: online sets Online and CommRestore, clears
            // Commloss and sets the alarm to CommRestore, and offline does the reverse.
            server.Online = online;
            server.Commloss = !online;
            server.CommRestore = online;
            server.VideoServerAlarm = online ? VideoServerAlarm.CommRestore : VideoServerAlarm.Commloss;
        }
        private void SecureConnection_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the field and the record flag in step with the box, so Saving and the next
            // connection check use the current choice.
            if (SecureConnectionCheckBox.Checked.Equals(true))
            {
                isSecureConnection = true;
            }
            else
            {
                isSecureConnection = false;
            }
            (this.DataObject as VideoServerObject).IsSecureConnection = isSecureConnection;
        }

        private void checkBoxServerOnly_CheckedChanged(object sender, EventArgs e)
        {
            // The value takes effect the next time GetAllCameras fetches cameras, and Saved then
            // reuses it.
            if (checkBoxServerOnly.Checked.Equals(true))
            {
                serverCamerasOnly = true;
            }
            else
            {
                serverCamerasOnly = false;
            }
            (this.DataObject as VideoServerObject).ServerCamerasOnly = serverCamerasOnly;
        }
    }
}
