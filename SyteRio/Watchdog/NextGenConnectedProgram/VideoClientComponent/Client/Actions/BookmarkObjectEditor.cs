/*
 * Lets the user pick a bookmark's video server and then one of its cameras, and keeps the chosen
 * keys and names in four public properties that callers read back. The constructor first gives
 * both pickers a key of id 0 for their object type, then stores the caller's names and keys and
 * shows those names as the pickers' text. Choosing a server looks it up through
 * ClientServerConnection.Instance.FindObject, records its name and clears the camera choice.
 * Choosing a camera looks up and records its name the same way.
 */
using System;
using System.Windows.Forms;
using Watchdog.NextGenConnectedProgram.Common.Objects;

namespace Watchdog.NextGenConnectedProgram.VideoClientComponent.Client.Actions
{
    /// <summary>
    /// This user control lets the user select a video server and one of its cameras for a bookmark action.
    /// </summary>
    public class BookmarkObjectEditor : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Label label1;
        private SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.SelectionControl WatchdogServerSelection;
        private Label label2;
        private SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.SelectionControl WatchdogCameraSelection;

        #region Public properties
        ///<summary>
        ///Get or set the video server key
        ///</summary>
        public SoftwareHouse.CrossFire.Common.Core.ObjectKey VideoServerObjectKey
        {
            get;
            set;

        }
        ///<summary>
        ///Get or set the video server name
        ///</summary>
        public string VideoServerName
        {
            get;
            set;

        }
        ///<summary>
        ///Get or set the video camera key
        ///</summary>
        public SoftwareHouse.CrossFire.Common.Core.ObjectKey VideoCameraObjectKey
        {
            get;
            set;

        }
        ///<summary>
        ///Get or set the video camera name
        ///</summary>
        public string VideoCameraName
        {
            get;
            set;

        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BookmarkObjectEditor( string serverName, SoftwareHouse.CrossFire.Common.Core.ObjectKey objectKey, string cameraName, SoftwareHouse.CrossFire.Common.Core.ObjectKey cameraObjectKey)
        {
            InitializeComponent();

            // The pickers' values start as id-0 keys while the properties take the caller's keys,
            // so until the user picks something the properties and the pickers' values differ.
            this.WatchdogServerSelection.Value = new SoftwareHouse.CrossFire.Common.Core.ObjectKey(typeof(Watchdog.NextGenConnectedProgram.Common.Objects.VideoServerObject), 0);
            this.WatchdogCameraSelection.Value = new SoftwareHouse.CrossFire.Common.Core.ObjectKey(typeof(Watchdog.NextGenConnectedProgram.Common.Objects.VideoCameraObject), 0);
            this.VideoServerName = serverName;
            this.VideoServerObjectKey = objectKey;
            this.VideoCameraName = cameraName;
            this.VideoCameraObjectKey = cameraObjectKey;

            this.WatchdogServerSelection.Text = this.VideoServerName;
            this.WatchdogCameraSelection.Text = this.VideoCameraName;
        }

        #endregion

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        private void WatchdogSelection_OnValueChanged()
        {

        }
        
        private void WatchdogServerSelection_OnValueChanged()
        {
            // The camera picker and its label start hidden in InitializeComponent and appear on
            // the first server change, even when the lookup below fails. Nothing here hides them
            // again.
            this.WatchdogCameraSelection.Visible = true;
            this.label2.Visible = true;

            // The as cast yields null for a value that is not an ObjectKey. When FindObject
            // returns no VideoServerObject, the key still changes but the names and camera fields
            // keep their earlier values.
            this.VideoServerObjectKey = this.WatchdogServerSelection.Value as SoftwareHouse.CrossFire.Common.Core.ObjectKey;
            var server = SoftwareHouse.CrossFire.Common.ClientInterfaceLayer.ClientServerConnection.Instance.FindObject(this.VideoServerObjectKey) as VideoServerObject;
            if (server != null)
            {
                this.WatchdogServerSelection.Text = server.Name;
                this.VideoServerName = server.Name;
                this.WatchdogCameraSelection.Value = new SoftwareHouse.CrossFire.Common.Core.ObjectKey(typeof(Watchdog.NextGenConnectedProgram.Common.Objects.VideoCameraObject), 0);
                // The camera chosen on the earlier server no longer applies.
                this.VideoCameraObjectKey = (SoftwareHouse.CrossFire.Common.Core.ObjectKey)this.WatchdogCameraSelection.Value;
                this.VideoCameraName = string.Empty;
                this.WatchdogCameraSelection.Text = this.VideoCameraName;
            }
        }

        private void WatchdogCameraSelection_OnValueChanged()
        {
            // The direct cast throws if the value is a non-null object of another type. The key is
            // stored before the lookup, so a failed lookup leaves the new key with the old name.
            this.VideoCameraObjectKey = (SoftwareHouse.CrossFire.Common.Core.ObjectKey)this.WatchdogCameraSelection.Value;
            var camera = SoftwareHouse.CrossFire.Common.ClientInterfaceLayer.ClientServerConnection.Instance.FindObject(this.VideoCameraObjectKey) as VideoCameraObject;
            if (camera != null)
            {
                this.VideoCameraName = camera.Name;
                this.WatchdogCameraSelection.Text = this.VideoCameraName;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two labels and pickers, hides the camera row and wires both OnValueChanged
        /// handlers, so this must run before the constructor sets any picker values or text.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.WatchdogServerSelection = new SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.SelectionControl();
            this.label2 = new Label();
            this.WatchdogCameraSelection = new SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.SelectionControl();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(105, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(111, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "DW Spectrum Server:";
            // 
            // WatchdogServerSelection
            // 
            this.WatchdogServerSelection.ClientComp = null;
            this.WatchdogServerSelection.DisableNewOption = false;
            this.WatchdogServerSelection.EnableGroupToolbar = true;
            this.WatchdogServerSelection.GlobalOnlyOverride = false;
            this.WatchdogServerSelection.GroupsEnabled = false;
            this.WatchdogServerSelection.Location = new System.Drawing.Point(222, 22);
            this.WatchdogServerSelection.Name = "WatchdogServerSelection";
            this.WatchdogServerSelection.ObjectCountThreshold = 2500;
            this.WatchdogServerSelection.ObjectsEnabled = true;
            this.WatchdogServerSelection.ReadOnly = false;
            this.WatchdogServerSelection.SelectionColumns = null;
            this.WatchdogServerSelection.Size = new System.Drawing.Size(212, 23);
            this.WatchdogServerSelection.StaticDisplayList = null;
            this.WatchdogServerSelection.TabIndex = 2;
            this.WatchdogServerSelection.ValidPropertyList = new string[0];
            this.WatchdogServerSelection.OnValueChanged += new SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.SelectionControl.ValueChangedDelegate(this.WatchdogServerSelection_OnValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(105, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "DW Spectrum Camera:";
            this.label2.Visible = false;
            // 
            // WatchdogCameraSelection
            // 
            this.WatchdogCameraSelection.ClientComp = null;
            this.WatchdogCameraSelection.DisableNewOption = false;
            this.WatchdogCameraSelection.EnableGroupToolbar = true;
            this.WatchdogCameraSelection.GlobalOnlyOverride = false;
            this.WatchdogCameraSelection.GroupsEnabled = false;
            this.WatchdogCameraSelection.GroupWhereClause = null;
            this.WatchdogCameraSelection.Location = new System.Drawing.Point(222, 53);
            this.WatchdogCameraSelection.Name = "WatchdogCameraSelection";
            this.WatchdogCameraSelection.ObjectCountThreshold = 2500;
            this.WatchdogCameraSelection.ObjectsEnabled = true;
            this.WatchdogCameraSelection.ReadOnly = false;
            this.WatchdogCameraSelection.SelectionColumns = null;
            this.WatchdogCameraSelection.Size = new System.Drawing.Size(212, 23);
            this.WatchdogCameraSelection.StaticDisplayList = null;
            this.WatchdogCameraSelection.TabIndex = 4;
            this.WatchdogCameraSelection.ValidPropertyList = new string[0];
            this.WatchdogCameraSelection.Visible = false;
            this.WatchdogCameraSelection.OnValueChanged += new SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary.SelectionControl.ValueChangedDelegate(this.WatchdogCameraSelection_OnValueChanged);
            // 
            // BookmarkObjectEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.WatchdogCameraSelection);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.WatchdogServerSelection);
            this.Name = "BookmarkObjectEditor";
            this.Size = new System.Drawing.Size(705, 127);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
