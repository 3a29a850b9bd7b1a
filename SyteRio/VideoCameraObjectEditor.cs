/*
 * Adds a live video preview to the camera edit control. The constructor builds the layout, creates
 * a database context and wires the stream and load events. On load, the handler looks up the
 * camera's video server by ServerID and copies its port, address and credentials into public
 * fields. It then finds the matching external camera record by camera number and server object ID
 * and starts an RTSP stream into the embedded player. The player's started and failed events then
 * clear or fill the status label, which begins with a connecting message.
 */
using SoftwareHouse.CrossFire.Client.Core;
using SoftwareHouse.CrossFire.Client.VideoClientComponents;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;
using SoftwareHouse.CrossFire.Common.VideoObjects;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Renvenor.UI.Controls.WinForms.StreamPlayerControl;
using System.Web;

namespace SyteRio
{
    public class VideoCameraObjectEditor : VideoCameraEditControl, IClientComponentControlBuilder, IClientComponentControlEvents
    {
        private DatabaseContext ccureDatabaseContext;
        /// <summary>
        /// These four fields are filled from the video server on load and keep their defaults if no
        /// server is found.
        /// </summary>
        public int port = 0;
        public string videoServerIP;
        public string userName;
        public string password;
        //controls
        private System.ComponentModel.IContainer components;
        private Panel VideoPanel;
        private StreamPlayerControl streamPlayerControl1;

        private Label VideoConnectionStatus;

        public VideoCameraObjectEditor()
            : base()
        {
            InitializeComponent();

            // Set after InitializeComponent, since the label exists only once that has run, and
            // this text replaces the placeholder text given there.
            VideoConnectionStatus.Text = "Connecting for live video preview...";

            ccureDatabaseContext = DatabaseContext.Create();

            // Subscribed before Load is wired, so a start or failure from StartPlay in the load
            // handler reaches the status label.
            streamPlayerControl1.StreamFailed += StreamPlayerControl1_StreamFailed;
            streamPlayerControl1.StreamStarted += StreamPlayerControl1_StreamStarted;

            this.Load += new EventHandler(VideoCameraEditor_Load);
            this.numberNUpDn.ValueChanged += new EventHandler(numberNUpDn_ValueChanged);
            this.cameraTypeCboBox.SelectedIndexChanged += new EventHandler(cameraTypeCboBox_SelectedIndexChanged);
        }

        private void StreamPlayerControl1_StreamStarted(object sender, EventArgs e)
        {
            VideoConnectionStatus.Text = String.Empty;
        }

        private void StreamPlayerControl1_StreamFailed(object sender, StreamFailedEventArgs e)
        {
            VideoConnectionStatus.Text = String.Format("Live video connection failed:{0}", e.Error);
        }

        void cameraTypeCboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void numberNUpDn_ValueChanged(object sender, EventArgs e)
        {
        }
        void VideoCameraEditor_Load(object sender, EventArgs e)
        {
            IVideoCamera data = base.DataObject as IVideoCamera;
            VideoServerObject server = ClientServerConnection.Instance.FindObject(typeof(VideoServerObject), data.ServerID) as VideoServerObject;
            if (server != null)
            {
                port = server.RemotePort;
                videoServerIP = server.IPAddress;
                userName = server.UserID;
                password = server.DecodedPassword;

                try
                {
                    // Any exception from this lookup is caught by the empty outer catch, so the
                    // editor still opens, just without video.
                    WatchdogVideoCameraObjectEx watchdogCamera = WatchdogVideoCameraObjectEx.FindObjectByAddress(data.Number, server.ObjectID);

                    if (watchdogCamera != null)
                    {
                        try
                        {
                            streamPlayerControl1.StartPlay(new Uri(String.Format("rtsp://{0}:{1}@{2}:{3}/{4}", System.Web.HttpUtility.UrlEncode(userName),
                                                   System.Web.HttpUtility.UrlEncode(password), videoServerIP, port,
                                                   watchdogCamera.ExternalObjectID.Replace("{", string.Empty).Replace("}", string.Empty))), 20000);
                        }
                        catch (Exception ex)
                        {
                            // Errors from building the URI or starting playback are only written
                            // to the log; the status label changes through the stream events
                            // alone.
                            ErrorLogger.WriteToDefaultLog(ex.ToString(), EventLogEntryType.Error);
                        }
                    }
                }
                catch { }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Controls

        /// <summary>
        /// Repositions inherited controls and adds the video panel and status label to the general
        /// tab; each SetChildIndex(…, 0) brings its control to the front, so the last one set ends
        /// up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            this.VideoPanel = new System.Windows.Forms.Panel();
            this.streamPlayerControl1 = new Renvenor.UI.Controls.WinForms.StreamPlayerControl.StreamPlayerControl(false);
            this.VideoConnectionStatus = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.videoCameraErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numberNUpDn)).BeginInit();
            this.videoCameraTabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            this.VideoPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // numberLbl
            // 
            this.numberLbl.Location = new System.Drawing.Point(9, 48);
            // 
            // cameraTypeLbl
            // 
            this.cameraTypeLbl.Location = new System.Drawing.Point(6, 18);
            // 
            // numberNUpDn
            // 
            this.numberNUpDn.Location = new System.Drawing.Point(203, 41);
            // 
            // videoCameraTabControl
            // 
            this.videoCameraTabControl.Size = new System.Drawing.Size(566, 413);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.VideoConnectionStatus);
            this.generalTabPage.Controls.Add(this.VideoPanel);
            this.generalTabPage.Size = new System.Drawing.Size(558, 387);
            this.generalTabPage.Controls.SetChildIndex(this.VideoPanel, 0);
            this.generalTabPage.Controls.SetChildIndex(this.VideoConnectionStatus, 0);
            this.generalTabPage.Controls.SetChildIndex(this.cameraTypeLbl, 0);
            this.generalTabPage.Controls.SetChildIndex(this.numberLbl, 0);
            this.generalTabPage.Controls.SetChildIndex(this.cameraTypeCboBox, 0);
            this.generalTabPage.Controls.SetChildIndex(this.numberNUpDn, 0);
            // 
            // cameraTypeCboBox
            // 
            this.cameraTypeCboBox.Location = new System.Drawing.Point(203, 14);
            // 
            // VideoPanel
            // 
            this.VideoPanel.Controls.Add(this.streamPlayerControl1);
            this.VideoPanel.Location = new System.Drawing.Point(38, 67);
            this.VideoPanel.Name = "VideoPanel";
            this.VideoPanel.Size = new System.Drawing.Size(482, 284);
            this.VideoPanel.TabIndex = 62;
            // 
            // streamPlayerControl1
            // 
            this.streamPlayerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.streamPlayerControl1.Location = new System.Drawing.Point(0, 0);
            this.streamPlayerControl1.Name = "streamPlayerControl1";
            this.streamPlayerControl1.Size = new System.Drawing.Size(482, 284);
            this.streamPlayerControl1.TabIndex = 0;
            // 
            // VideoConnectionStatus
            // 
            this.VideoConnectionStatus.AutoSize = true;
            this.VideoConnectionStatus.BackColor = System.Drawing.Color.Transparent;
            this.VideoConnectionStatus.Location = new System.Drawing.Point(38, 358);
            this.VideoConnectionStatus.Name = "VideoConnectionStatus";
            this.VideoConnectionStatus.Size = new System.Drawing.Size(35, 13);
            this.VideoConnectionStatus.TabIndex = 63;
            this.VideoConnectionStatus.Text = "label1";
            // 
            // VideoCameraObjectEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VideoCameraObjectEditor";
            this.videoCameraHelpProvider.SetShowHelp(this, true);
            this.Size = new System.Drawing.Size(566, 413);
            ((System.ComponentModel.ISupportInitialize)(this.videoCameraErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numberNUpDn)).EndInit();
            this.videoCameraTabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            this.VideoPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
