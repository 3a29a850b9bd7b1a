/*
 * Shows one camera's live or recorded video in an embedded RTSP stream player, and sends pan,
 * tilt, zoom and preset commands to the video server over HTTP or HTTPS. It can also save a
 * snapshot of the current frame or export the retrieved range to a file. Connect reads the server
 * address, port, credentials and the camera's external ID into fields, and every later stream URL
 * and service call is built from those fields, so Connect has to run before anything else works.
 * Live and recorded playback share one player and the flags isLive, isStopped and IsConnecting,
 * which both the UI handlers and the player's StreamStarted and StreamStopped events update.
 * During recorded playback a 200 ms timer turns the player's elapsed time into a track-bar second,
 * and seeking or changing the rate restarts the stream with a new pos query.
 */
using SoftwareHouse.CrossFire.Client.ClientComponentsFramework;
using SoftwareHouse.CrossFire.Client.VideoClientComponents;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.VideoObjects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.JSON.Preset;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service;
using Watchdog.NextGenConnectedProgram.VideoClientComponent.Client;
using Watchdog.NextGenConnectedProgram.VideoClientComponent.Client.Dialogs;

namespace SyteRio
{
    public partial class VideoCameraObjectViewer : VideoCameraViewControl
    {
        /// <summary>
        /// Passed as the options argument of the owner-bound message boxes for snapshot and export
        /// results.
        /// </summary>
        private const MessageBoxOptions MessageBoxTopMost = (MessageBoxOptions)0x40000;

        /// <summary>
        /// Start and end of the current recorded range. Track-bar seconds are counted from
        /// startDateTime, seeks add the track value to it, and export uses it as the start point.
        /// </summary>
        DateTime startDateTime = DateTime.Now;
        DateTime endDateTime = DateTime.MaxValue;
        /// <summary>
        /// Track-bar second at which the current stream began. The timer adds the player's elapsed
        /// time, scaled by the rate, to this value. Every Stop sets it back to 0, and only a seek
        /// sets it to something else.
        /// </summary>
        int trackPositionOffset;
        /// <summary>
        /// Length of the retrieved range in seconds, set by SetRetrievedVideoDefaults. It gives the
        /// track-bar maximum and the duration sent on export, and stays 0 until a recorded stream
        /// starts from the stopped state.
        /// </summary>
        double durationSec;
        DatabaseContext ccureDatabaseContext;
        string externalCameraID;
        string userName;
        string password;
        int port;
        /// <summary>
        /// True from OnRetrieveVideo until StreamStarted. A StreamStopped that arrives while it is
        /// set shows the timeout message.
        /// </summary>
        bool IsConnecting;
        Uri baseVideoUri;
        /// <summary>
        /// Starts out false. Stop and StreamStopped set it true, while StartStreaming,
        /// StreamStarted and OnPause set it false. When it is true, StartStreaming opens a new
        /// stream; when it is false, StartStreaming resumes the player.
        /// </summary>
        bool isStopped;
        /// <summary>
        /// Chooses live or recorded behaviour in OnPlay, OnStop, StartStreaming and the timer.
        /// OnLive switches it to true and PlayRecordedVideo and OnRetrieveVideo switch it to false.
        /// </summary>
        bool isLive;
        public int cameraID;
        public string videoServerIP;
        public string snapshotFileLoc;
        /// <summary>
        /// Used only for the HTTP service calls. Stream URLs always use rtsp.
        /// </summary>
        public string protocol = "http";

        /// <summary>
        /// Both labels start as Unknown and the track bar starts at zero. The player's own events
        /// are hooked up later, in the Load handler.
        /// </summary>
        public VideoCameraObjectViewer()
        {
            InitializeComponent();
            VideoModeLbl.Text = "Unknown";
            VideoStatusLbl.Text = "Unknown";
            ccureDatabaseContext = DatabaseContext.Create();
            Load += VideoCameraObjectViewer_Load;
            ResetTrackBarSettings();
            recordedVideoTrack.MouseDown += RecordedVideoTrack_MouseDown;
            recordedVideoTrack.MouseUp += RecordedVideoTrack_MouseUp;
            recordedVideoTrack.MouseMove += RecordedVideoTrack_MouseMove;
            isLive = true;
        }

        /// <summary>
        /// Subscribes to the player's start, stop and failure events, which keep isStopped, the
        /// buttons, the status label and the timer in step with the real stream.
        /// </summary>
        private void VideoCameraObjectViewer_Load(object sender, EventArgs e)
        {
            streamPlayerControl1.StreamStopped += StreamPlayerControl1_StreamStopped;
            streamPlayerControl1.StreamStarted += StreamPlayerControl1_StreamStarted;
            streamPlayerControl1.StreamFailed += StreamPlayerControl1_StreamFailed;
        }

        /// <summary>
        /// Shows and logs the player's error text and marks the status as Failed. It leaves
        /// isStopped and the buttons unchanged.
        /// </summary>
        private void StreamPlayerControl1_StreamFailed(object sender, Renvenor.UI.Controls.WinForms.StreamPlayerControl.StreamFailedEventArgs e)
        {
            MessageBox.Show(e.Error, "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
            ErrorLogger.WriteToDefaultLog(e.Error, System.Diagnostics.EventLogEntryType.Error);
            VideoStatusLbl.Text = "Failed";
        }

        /// <summary>
        /// If no VideoServerObject matches the camera's ServerID, no field is set and base.Connect
        /// is not called. If the server is found but no matching camera is found, base.Connect
        /// still runs but no stream starts.
        /// </summary>
        protected override void Connect()
        {
            
            var camera = DataObject as VideoCamera;
            var vmsObject = ClientServerConnection.Instance.FindObject(typeof(VideoServerObject), camera.ServerID) as VideoServerObject;
            if (vmsObject != null)
            {
                videoServerIP = vmsObject.IPAddress;
                userName = vmsObject.UserID;
                password = vmsObject.DecodedPassword;
                port = vmsObject.RemotePort;
                cameraID = camera.Number;
                protocol = vmsObject.IsSecureConnection ? "https" : "http";
                try
                {
                    var watchdogCamera = WatchdogVideoCameraObjectEx.FindObjectByAddress(camera.Number, vmsObject.ObjectID);
                    if (watchdogCamera != null)
                    {
                        // Removes the braces so the ID can be used as a URL path segment, for
                        // example "{ab-12}" becomes "ab-12".
                        externalCameraID = watchdogCamera.ExternalObjectID.Replace("{", string.Empty).Replace("}", string.Empty);
                        
                        // The user name and password are URL-encoded so characters such as ':' or
                        // '@' cannot break the userinfo part of the URI. A live URL carries no
                        // query.
                        baseVideoUri = new Uri($"rtsp://{HttpUtility.UrlEncode(userName)}:{HttpUtility.UrlEncode(password)}@{videoServerIP}:{port}/{externalCameraID}");
                        VideoStatusLbl.Text = "Connecting";
                        streamPlayerControl1.StartPlay(baseVideoUri, 20000);
                        isLive = true;
                        VideoModeLbl.Text = "Live";
                        // Live video has no range to seek in, so the track bar is disabled.
                        recordedVideoTrack.Enabled = false;
                    }
                    base.Connect();
                }
                catch (Exception err)
                {
                    ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Hides the email, record and show-text toolbar buttons. Only when coming from recorded
        /// mode does it stop the stream, rebuild the URL without pos and speed, and play again.
        /// </summary>
        public override void OnLive()
        {
            toolStripButtonEmailSnapShot.Visible = false;
            toolStripButtonRecordVideo.Visible = false;
            toolStripButtonShowText.Visible = false;
            if (!isLive)
            {
                OnStop();
                baseVideoUri = new Uri($"rtsp://{HttpUtility.UrlEncode(userName)}:{HttpUtility.UrlEncode(password)}@{videoServerIP}:{port}/{externalCameraID}");
                // isLive is still false while OnPlay runs, so StartStreaming labels the mode
                // Playback and OnPlay enables the rate list. The statements after this block set
                // both back for live mode.
                OnPlay();
                exportBtn.Enabled = false;
                isLive = true;
                recordedVideoTrack.Enabled = false;
                // Index 1 maps to 1x in GetRateValueByIndex.
                rateDropDown.SelectedIndex = 1;
            }
            VideoModeLbl.Text = "Live";
            rateDropDown.Enabled = false;
            ResetTrackBarSettings();
        }

        /// <summary>
        /// Recorded mode is entered through OnRetrieveVideo instead, so nothing happens here.
        /// </summary>
        protected override void OnRecorded()
        {
        }

        public override void OnControlActivatedChanged(bool activated)
        {
        }

        /// <summary>
        /// Uses ImageConverter to turn the image into a byte array.
        /// </summary>
        public static byte[] ImageToByte(Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// The frame is captured before the save dialog opens, so the saved image is the frame
        /// shown when the button was clicked. If there is no frame, or the dialog is cancelled,
        /// nothing is shown. Any exception, including a file that cannot be opened, shows the
        /// failure box and logs only the message.
        /// </summary>
        protected override void OnSnapshot()
        {
            try
            {
                using (Bitmap snapshot = streamPlayerControl1.GetCurrentFrame())
                {
                    if (snapshot != null)
                    {
                        using (SaveFileDialog saveDialog = new SaveFileDialog())
                        {
                            // Suggests a name stamped with the local time, as
                            // year-month-day_hour.minute.second.
                            saveDialog.FileName = $"snapshot_{DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss")}.jpeg";
                            saveDialog.Filter = "jpeg files (*.jpeg)|*.jpeg";
                            if (saveDialog.ShowDialog() == DialogResult.OK)
                            {
                                // FileMode.Create overwrites a file that already exists at the
                                // chosen path.
                                using (FileStream fs = new FileStream(saveDialog.FileName, FileMode.Create))
                                {
                                    snapshot.Save(fs, System.Drawing.Imaging.ImageFormat.Jpeg);
                                }
                                MessageBox.Show(this, "Video snapshot was successfully saved.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxTopMost);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(this, "Video snapshot was unsuccessfully saved.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxTopMost);
                ErrorLogger.WriteToDefaultLog(err.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Returns an empty string. OnLive hides the email snapshot button.
        /// </summary>
        protected override string OnEmailSnapShot()
        {
            return "";
        }
        protected override void Disconnect()
        {
        }

        protected override async void OnRetrieveVideo(DateTime startDateTime, DateTime endDateTime)
        {
            try
            {
                // Stops the running stream first, then marks the retrieval as pending, so only a
                // stop of its own stream before StreamStarted is reported as a timeout.
                OnStop();
                IsConnecting = true;
                isLive = false;
                recordedVideoTrack.Enabled = true;
                exportBtn.Enabled = true;
                // The stored range is reused later by rate changes, seeks, OnPlay after a stop,
                // and export.
                this.startDateTime = startDateTime;
                this.endDateTime = endDateTime;
                trackPositionOffset = 0;

                // pos has millisecond precision and speed is the rate multiplier, for example
                // speed=4 when the third index is selected.
                baseVideoUri = new Uri($"rtsp://{HttpUtility.UrlEncode(userName)}:{HttpUtility.UrlEncode(password)}@{videoServerIP}:{port}/{externalCameraID}?pos={startDateTime:yyyy-MM-ddTHH:mm:ss.fff}&speed={GetRateValueByIndex(rateDropDown)}");
                // The OnStop inside PlayRecordedVideo does nothing because the stream is already
                // stopped. StartStreaming then sees isStopped true and isLive false, so it sets up
                // the track bar from the stored range.
                PlayRecordedVideo(startDateTime, endDateTime, baseVideoUri);
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// baseVideoUri is rebuilt from the start of the range, and a later Play after a stop uses
        /// it. If the stream is playing or paused, it restarts right away at the current track
        /// second with the new speed. For example, a start of 10:00:00 with the track at 90 plays
        /// from pos 10:01:30.
        /// </summary>
        protected override void OnRateChanged(double rate)
        {
            try
            {
                baseVideoUri = new Uri($"rtsp://{HttpUtility.UrlEncode(userName)}:{HttpUtility.UrlEncode(password)}@{videoServerIP}:{port}/{externalCameraID}?pos={startDateTime:yyyy-MM-ddTHH:mm:ss.fff}&speed={GetRateValueByIndex(rateDropDown)}");
                if (!isStopped)
                {
                    try
                    {
                        DateTime startTime = this.startDateTime.AddSeconds(recordedVideoTrack.Value);
                        PlayRecordedVideo(startTime, this.endDateTime, null, recordedVideoTrack.Value);
                    }
                    catch (Exception err)
                    {
                        ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// After a stop, this opens a new stream at baseVideoUri. After a pause, it resumes the
        /// player. The rate list is enabled only in recorded mode.
        /// </summary>
        protected override void OnPlay()
        {
            try
            {
                if (!isLive)
                {
                    rateDropDown.Enabled = true;
                }
                StartStreaming(startDateTime, endDateTime, baseVideoUri);
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Does nothing if the player reports it is playing. The track-bar defaults use the stored
        /// range fields rather than the parameters.
        /// </summary>
        private void StartStreaming(DateTime startDateTime, DateTime endDateTime, Uri baseVideoUri)
        {
            if (!streamPlayerControl1.IsPlaying)
            {
                if (isStopped)
                {
                    if (!isLive)
                    {
                        // Recalculates the maximum and durationSec each time a recorded stream is
                        // opened, so a seek keeps the full range on the track bar.
                        SetRetrievedVideoDefaults(this.startDateTime, this.endDateTime);
                    }
                    do
                    {
                    }
                    while (!isStopped);

                    VideoStatusLbl.Text = "Connecting";
                    VideoModeLbl.Text = isLive ? "Live" : "Playback";
                    streamPlayerControl1.StartPlay(baseVideoUri, 20000);
                }
                else
                {
                    // Not stopped but not playing means paused, so the stream continues from where
                    // it was.
                    streamPlayerControl1.Resume();
                }
                // Set at once, without waiting for StreamStarted, so the buttons switch to the
                // playing state immediately.
                isStopped = false;
                ToggleButtons(isStopped);
            }
        }

        /// <summary>
        /// In recorded mode the rate list stays enabled, so the rate can be changed while stopped.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                if (!isLive)
                {
                    rateDropDown.Enabled = true;
                }
                Stop();
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Repeated calls do nothing once stopped. A seek passes false so the track value survives,
        /// and PlayRecordedVideo then sets it. ResetTrackBarSettings leaves Maximum unchanged.
        /// </summary>
        private void Stop(bool resetTrackBar = true)
        {
            if (!isStopped)
            {
                streamPlayerControl1.Stop();
                isStopped = true;
                ToggleButtons(isStopped);
                timer1.Stop();
                trackPositionOffset = 0;
                if (resetTrackBar)
                {
                    ResetTrackBarSettings();
                }
            }
        }

        private void ToggleButtons(bool isStopped)
        {
            stopBtn.Enabled = !isStopped;
            pauseBtn.Enabled = !isStopped;
            playBtn.Enabled = isStopped;
        }

        /// <summary>
        /// isStopped stays false, so the next OnPlay resumes the stream instead of reopening it.
        /// The rate list is disabled while paused.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                if (streamPlayerControl1.IsPlaying)
                {
                    streamPlayerControl1.Pause();
                    isStopped = false;
                    stopBtn.Enabled = true;
                    pauseBtn.Enabled = false;
                    playBtn.Enabled = true;
                    rateDropDown.Enabled = false;
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void StartPanLeft()
        {
            try
            {

                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesMoveLeft(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StartPanLeft:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StartPanLeft:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void StartPanRight()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesMoveRight(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StartPanRight:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StartPanRight:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Sends the same move-stop command that StopTilt and StopZoom send.
        /// </summary>
        protected override void StopPan()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesMoveStop(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StopPan:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StopPan:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void StartTiltUp()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesMoveUp(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StartTiltUp:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StartTiltUp:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void StartTiltDown()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesMoveDown(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StartTiltDown:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StartTiltDown:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void StopTilt()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesMoveStop(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StopTilt:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StopTilt:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void StartZoomIn()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesZoomIn(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StartZoomIn:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StartZoomIn:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void StartZoomOut()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesZoomOut(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StartZoomOut:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StartZoomOut:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void StopZoom()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraContinuesMoveStop(externalCameraID);
                    if (!result)
                    {
                        MessageBox.Show("StopZoom:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("StopZoom:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the reply is missing, has no entries, or the call
        /// throws. Each reply entry becomes a SharedPreset built from its name and id.
        /// </summary>
        protected override IList<SharedPreset> LoadPresets()
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"),
                    HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    Presets presets = service.PTZCameraGetPresets(externalCameraID);

                    if (presets != null && presets.reply != null && presets.reply.Count > 0)
                    {
                        var sharedPresets = new List<SharedPreset>();
                        for (int i = 0; i < presets.reply.Count; i++)
                        {
                            var sharedPreset = new SharedPreset(presets.reply[i].name, presets.reply[i].id);
                            sharedPresets.Add(sharedPreset);
                        }
                        return sharedPresets;
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions whose message contains this 500 text are not logged, though null is
                // still returned.
                if (!err.Message.Contains("The remote server returned an error: (500) Internal Server Error"))
                {
                    ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
            }
            return null;
        }

        /// <summary>
        /// PresetValue must hold a string. Any other type throws an InvalidCastException, which is
        /// caught and logged.
        /// </summary>
        public override void GotoPreset(SharedPreset preset)
        {
            try
            {
                using (WatchdogService service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    var result = service.PTZCameraGotoPreset(externalCameraID, (string)preset.PresetValue);
                    if (!result)
                    {
                        MessageBox.Show("GotoPreset:failed", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ErrorLogger.WriteToDefaultLog("GotoPreset:failed", System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Uri.Query begins with '?', so splitting on '?' gives an empty piece and then the query.
        /// For example, "?pos=T&amp;speed=2" becomes "pos=T&amp;speed=2", is cut at '&amp;' to
        /// "pos=T", and the method returns "T". Callers may use it only while baseVideoUri carries
        /// a pos parameter.
        /// </summary>
        private string GetPositionFromUrl()
        {
            var uri = new Uri(baseVideoUri.AbsoluteUri);
            var position = uri.Query.Split('?').FirstOrDefault(s => s.Contains("pos="));
            var end = position.IndexOf("&");
            if (end > 0)
            {
                position = position.Substring(0, end);
            }
            return position.Split('=')[1];
        }

        /// <summary>
        /// The button is enabled by OnRetrieveVideo and disabled by OnLive. It always exports the
        /// whole retrieved range, from startDateTime for durationSec seconds, whatever the track
        /// position is.
        /// </summary>
        private async void exportBtn_Click(object sender, EventArgs e)
        {
            try
            {
                using (var service = new WatchdogService(new Uri($"{protocol}://{videoServerIP}:{port}"), HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password)))
                {
                    saveFileDialog1.FileName = $"video_{startDateTime.ToString("yyyyMMddTHHmmssfff")}.mkv";
                    saveFileDialog1.Filter = "Matroska (*.mkv)|*.mkv|MP4 (*.mp4)|*.mp4|All files (*.*)|*.*";
                    var result = saveFileDialog1.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        // An existing file at the chosen path is deleted before the download
                        // writes to it.
                        if (File.Exists(saveFileDialog1.FileName))
                        {
                            File.Delete(saveFileDialog1.FileName);
                        }

                        // The progress window is shown without blocking and owned by this control.
                        // It closes in the finally block, so it also closes when the download
                        // throws, and the catch then reports the failure.
                        var progress = new DownloadProgressWindow();
                        progress.Show(this);
                        try
                        {
                            // FilterIndex counts from 1. Indices 1 (Matroska) and 3 (All files)
                            // request mkv, and index 2 requests ts.
                            await service.GetVideoFromFileAsync(saveFileDialog1.FileName, externalCameraID, (saveFileDialog1.FilterIndex == 1) || (saveFileDialog1.FilterIndex == 3) ? "mkv"  : "ts", startDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"), durationSec);
                        }
                        finally
                        {
                            progress.Close();
                        }

                        MessageBox.Show(this, "Video was successfully exported.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxTopMost);
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(this, "Video was unsuccessfully exported.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxTopMost);
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// For example, a 5-minute range gives 300 s, Maximum 300 and LargeChange 30, while a
        /// 15-second range gives Maximum 15 and LargeChange 5. The (int) cast drops fractions, so
        /// 90.7 s becomes 90. The hh format shows only the hours part of the span, so days are not
        /// displayed.
        /// </summary>
        private void SetRetrievedVideoDefaults(DateTime startDateTime, DateTime endDateTime)
        {
            recordedVideoTotalTime.Text = (endDateTime - startDateTime).ToString(@"hh\:mm\:ss");
            recordedVideoTrack.SmallChange = 1;
            recordedVideoTrack.TickFrequency = 1;
            durationSec = (endDateTime - startDateTime).TotalSeconds;
            recordedVideoTrack.Maximum = (int)durationSec;
            var largeChange = recordedVideoTrack.Maximum > 20 ? recordedVideoTrack.Maximum / 10 : 5;
            recordedVideoTrack.LargeChange = (largeChange == 0) ? 1 : largeChange;
        }

        /// <summary>
        /// With initialPos at -1 this is a fresh start: a full stop with the track reset. Any other
        /// value is a seek: the stream stops but the track is kept, the offset becomes initialPos,
        /// and the thumb and time label move there. A null URL is built from the given start time
        /// and the current rate.
        /// </summary>
        private void PlayRecordedVideo(DateTime startDateTime, DateTime endDateTime, Uri baseVideoUrl = null, int initialPos = -1)
        {
            var url = baseVideoUrl;
            // The seek branch below overwrites this with initialPos.
            trackPositionOffset = 0;
            if (initialPos != -1)
            {
                Stop(false);
                trackPositionOffset = initialPos;
                recordedVideoTrack.Value = trackPositionOffset;
                recordedVideoCurrentTime.Text = TimeSpan.FromSeconds(recordedVideoTrack.Value).ToString(@"hh\:mm\:ss");
            }
            else
            {
                OnStop();
            }
            if (url == null)
            {
                url = new Uri($"rtsp://{HttpUtility.UrlEncode(userName)}:{HttpUtility.UrlEncode(password)}@{videoServerIP}:{port}/{externalCameraID}?pos={startDateTime:yyyy-MM-ddTHH:mm:ss.fff}&speed={GetRateValueByIndex(rateDropDown)}");
            }
            isLive = false;
            recordedVideoTrack.Enabled = true;
            // After the stop, isStopped is true, so StartStreaming opens a new stream rather than
            // resuming.
            StartStreaming(startDateTime, endDateTime, url);
        }

        /// <summary>
        /// Clearing IsConnecting means later stops are no longer reported as timeouts. Enabling the
        /// timer starts the track-bar updates.
        /// </summary>
        private void StreamPlayerControl1_StreamStarted(object sender, EventArgs e)
        {
            isStopped = false;
            IsConnecting = false;
            ToggleButtons(isStopped);
            VideoStatusLbl.Text = "Playing";
            timer1.Enabled = true;
        }

        /// <summary>
        /// Runs on every stop, including ones started by Stop. The timeout message appears at most
        /// once per retrieval because IsConnecting is cleared here.
        /// </summary>
        private void StreamPlayerControl1_StreamStopped(object sender, EventArgs e)
        {
            if (IsConnecting)
            {
                MessageBox.Show("Video retrieval timed out, please try clicking Play again.", "DW Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                IsConnecting = false;
            }
            timer1.Enabled = false;
            isStopped = true;
            ToggleButtons(isStopped);
            VideoStatusLbl.Text = "Stopped";
        }

        /// <summary>
        /// Runs every 200 ms and only moves the track in recorded mode. For example, after a seek
        /// to 60 at rate 2, a player time of 10 s gives 60 + 20 = 80. The result is clamped to
        /// between 0 and Maximum. A player time of 0 or less leaves the track unchanged.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!isLive)
                {
                    // The rate is read from the current selection on every tick.
                    int rateValue = GetRateValueByIndex(rateDropDown);
                    var offset = streamPlayerControl1.GetVideoTimeInSeconds();
                    if (offset > 0)
                    {
                        if (offset > recordedVideoTrack.Maximum)
                        {
                            offset = recordedVideoTrack.Maximum;
                        }

                        // adjusting the track value to account for any jump ahead or back
                        int newValue = trackPositionOffset + ((int)offset * rateValue);
                        newValue = newValue > 0 ? newValue > recordedVideoTrack.Maximum ? recordedVideoTrack.Maximum : newValue : 0;
                        recordedVideoTrack.Value = newValue;
                        recordedVideoCurrentTime.Text = TimeSpan.FromSeconds(recordedVideoTrack.Value).ToString(@"hh\:mm\:ss");
                        // Reaching the end of the track, the range's last whole second, stops
                        // playback and resets the track bar, so playback never runs past endDateTime.
                        if (recordedVideoTrack.Value >= recordedVideoTrack.Maximum)
                        {
                            OnStop();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        private void RecordedVideoTrack_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Indices 0 and 1 both give 1, and no selection (-1) falls to the default of 1. The result
        /// is used as the speed query value and as the timer's multiplier.
        /// </summary>
        private int GetRateValueByIndex(ComboBox rateDropDown)
        {
            var rate = rateDropDown.SelectedIndex;
            switch (rate)
            {
                case 0: return 1;
                case 1: return 1;//1x
                case 2: return 2;//2x
                case 3: return 4;//4x
                case 4: return 8;//8x
                default: return 1;//1x
            }
        }

        /// <summary>
        /// Stops the timer so ticks do not move the thumb while the user drags it.
        /// </summary>
        private void RecordedVideoTrack_MouseDown(object sender, MouseEventArgs e)
        {
            timer1.Enabled = false;
        }

        /// <summary>
        /// A left-button release on a running or paused stream restarts playback at the chosen
        /// second. For example, a track value of 45 plays from startDateTime plus 45 s. The finally
        /// block turns the timer back on in every case, even when stopped.
        /// </summary>
        private void RecordedVideoTrack_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left && !isStopped)
                {
                    try
                    {
                        DateTime startTime = this.startDateTime.AddSeconds(recordedVideoTrack.Value);
                        PlayRecordedVideo(startTime, this.endDateTime, null, recordedVideoTrack.Value);
                    }
                    catch (Exception err)
                    {
                        ErrorLogger.WriteToDefaultLog(err.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            finally
            {
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Leaves Maximum unchanged and sets only the value and both time labels.
        /// </summary>
        private void ResetTrackBarSettings()
        {
            recordedVideoTotalTime.Text = "00:00:00";
            recordedVideoCurrentTime.Text = "00:00:00";
            recordedVideoTrack.Value = 0;
        }

        /// <summary>
        /// Disconnect is called only when disposing and components is not null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
                Disconnect();
            }
            base.Dispose(disposing);
        }
    }
}
