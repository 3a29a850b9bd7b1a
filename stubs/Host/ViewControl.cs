// Stand-in for the absent host framework: the video camera view control the plug-in's viewer
// derives from. It creates the controls the viewer uses, laid out plainly, and calls the viewer's
// overrides from them the way the host does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;

namespace SoftwareHouse.CrossFire.Client.VideoClientComponents
{
    public class VideoCameraViewControl : UserControl
    {
        protected ToolStrip toolStrip = new ToolStrip { Dock = DockStyle.Top };
        protected Panel recordedPanel = new Panel { Dock = DockStyle.Bottom, Height = 150 };
        protected GroupBox recordedVideoGroupBox = new GroupBox { Dock = DockStyle.Fill, Text = "Recorded Video" };
        protected TrackBar recordedVideoTrack;
        protected Label recordedVideoTotalTime, recordedVideoCurrentTime, rate;
        protected Panel timeRange = new Panel { Height = 50 };
        protected ComboBox rateDropDown;
        protected Button pauseBtn, stopBtn, playBtn;
        protected ToolStripButton toolStripButtonEmailSnapShot = new ToolStripButton("E-mail Snapshot"), toolStripButtonRecordVideo = new ToolStripButton("Record"), toolStripButtonShowText = new ToolStripButton("Show Text");
        private static readonly double[] rates = { 0.5, 1, 2, 4, 8 };
        private readonly ToolStripComboBox presetsComboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, ToolTipText = "Presets" };
        private readonly DateTimePicker fromPicker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss" };
        private readonly DateTimePicker toPicker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss" };

        public VideoCameraViewControl()
        {
            Controls.Add(recordedPanel);
            Controls.Add(toolStrip);
            recordedPanel.Controls.Add(recordedVideoGroupBox);
            Verb("Live", OnLive);
            Verb("Recorded", OnRecorded);
            Verb("Snapshot", OnSnapshot);
            PtzButton("Left", StartPanLeft, StopPan);
            PtzButton("Right", StartPanRight, StopPan);
            PtzButton("Up", StartTiltUp, StopTilt);
            PtzButton("Down", StartTiltDown, StopTilt);
            PtzButton("Zoom In", StartZoomIn, StopZoom);
            PtzButton("Zoom Out", StartZoomOut, StopZoom);
            toolStrip.Items.AddRange(new ToolStripItem[] { presetsComboBox, toolStripButtonEmailSnapShot, toolStripButtonRecordVideo, toolStripButtonShowText });
            presetsComboBox.SelectedIndexChanged += (sender, e) =>
            {
                if (presetsComboBox.SelectedItem != null)
                {
                    GotoPreset((SharedPreset)presetsComboBox.SelectedItem);
                }
            };
            recordedVideoTrack = Placement.Place(recordedVideoGroupBox, new TrackBar(), null, 12, 15, 717);
            recordedVideoCurrentTime = Placement.Place(recordedVideoGroupBox, new Label(), "00:00:00", 12, 50, 60);
            recordedVideoTotalTime = Placement.Place(recordedVideoGroupBox, new Label(), "00:00:00", 670, 50, 60);
            playBtn = Placement.Place(recordedVideoGroupBox, new Button(), "Play", 12, 66, 57);
            pauseBtn = Placement.Place(recordedVideoGroupBox, new Button(), "Pause", 75, 66, 57);
            stopBtn = Placement.Place(recordedVideoGroupBox, new Button(), "Stop", 138, 66, 57);
            rate = Placement.Place(recordedVideoGroupBox, new Label(), "Rate:", 380, 70, 40);
            rateDropDown = Placement.Place(recordedVideoGroupBox, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, null, 420, 66, 60);
            rateDropDown.Items.AddRange(new object[] { "1/2x", "1x", "2x", "4x", "8x" });
            Placement.Place(recordedVideoGroupBox, timeRange, null, 490, 66, 240);
            Placement.Place(timeRange, fromPicker, null, 0, 0, 150);
            Placement.Place(timeRange, toPicker, null, 0, 25, 150);
            Placement.Place(timeRange, new Button(), "Retrieve", 155, 0, 80).Click += (sender, e) => OnRetrieveVideo(fromPicker.Value, toPicker.Value);
            fromPicker.Value = DateTime.Now.AddMinutes(-10);
            playBtn.Click += (sender, e) => OnPlay();
            pauseBtn.Click += (sender, e) => OnPause();
            stopBtn.Click += (sender, e) => OnStop();
            rateDropDown.SelectionChangeCommitted += (sender, e) => OnRateChanged(rates[rateDropDown.SelectedIndex]);
        }

        /// <summary>
        /// Connects once the viewer's Load handlers have run, then lists the camera's presets.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Connect();
            presetsComboBox.Items.AddRange((LoadPresets() ?? new List<SharedPreset>()).ToArray<object>());
            Form window = FindForm();
            if (window != null)
            {
                window.Activated += (sender, args) => OnControlActivatedChanged(true);
                window.Deactivate += (sender, args) => OnControlActivatedChanged(false);
                window.FormClosed += (sender, args) => Disconnect();
            }
        }

        private void Verb(string text, Action action)
        {
            toolStrip.Items.Add(text, null, (sender, e) => action());
        }

        /// <summary>
        /// A pan, tilt or zoom button: it starts moving while pressed and stops when released.
        /// </summary>
        private void PtzButton(string text, Action start, Action stop)
        {
            var button = new ToolStripButton(text);
            button.MouseDown += (sender, e) => start();
            button.MouseUp += (sender, e) => stop();
            toolStrip.Items.Add(button);
        }

        /// <summary>
        /// The camera being viewed; the host sets it before the control loads.
        /// </summary>
        public DataServiceObject DataObject { get; set; }

        protected virtual void Connect()
        {
        }

        protected virtual void Disconnect()
        {
        }

        public virtual void OnLive()
        {
        }

        protected virtual void OnRecorded()
        {
        }

        public virtual void OnControlActivatedChanged(bool activated)
        {
        }

        protected virtual void OnSnapshot()
        {
        }

        protected virtual string OnEmailSnapShot()
        {
            return string.Empty;
        }

        protected virtual void OnRetrieveVideo(DateTime startDateTime, DateTime endDateTime)
        {
        }

        protected virtual void OnRateChanged(double rate)
        {
        }

        protected virtual void OnPlay()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void StartPanLeft()
        {
        }

        protected virtual void StartPanRight()
        {
        }

        protected virtual void StopPan()
        {
        }

        protected virtual void StartTiltUp()
        {
        }

        protected virtual void StartTiltDown()
        {
        }

        protected virtual void StopTilt()
        {
        }

        protected virtual void StartZoomIn()
        {
        }

        protected virtual void StartZoomOut()
        {
        }

        protected virtual void StopZoom()
        {
        }

        protected virtual IList<SharedPreset> LoadPresets()
        {
            return null;
        }

        public virtual void GotoPreset(SharedPreset preset)
        {
        }
    }
}
