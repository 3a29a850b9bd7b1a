// Stand-in for the absent host framework: the video server and video camera edit controls the
// plug-in's editors derive from. They create the controls the editors use, laid out plainly, bind
// them to the edited object and call the editors' overrides the way the host does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.VideoObjectDefinitions;
using SoftwareHouse.CrossFire.Client.ClientComponentsFramework.ControlLibrary;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;

namespace SoftwareHouse.CrossFire.Client.VideoClientComponents
{
    internal static class Placement
    {
        internal static T Place<T>(Control parent, T control, string text, int x, int y, int width = 120) where T : Control
        {
            control.Text = text;
            control.Location = new Point(x, y);
            control.Width = width;
            parent.Controls.Add(control);
            return control;
        }

        internal static NumericUpDown Number(Control parent, int x, int y, int maximum)
        {
            return Place(parent, new NumericUpDown { Maximum = maximum }, null, x, y, 80);
        }

        /// <summary>
        /// Binds a control's property to a property of the edited object, both ways.
        /// </summary>
        internal static void Bind(Control control, string controlProperty, object dataObject, string objectProperty)
        {
            control.DataBindings.Add(controlProperty, dataObject, objectProperty, true, DataSourceUpdateMode.OnPropertyChanged);
        }
    }

    public class VideoServerEditControl : UserControl
    {
        protected ErrorProvider videoServerErrorProvider = new ErrorProvider();
        protected BindingSource videoServerBindingSource = new BindingSource();
        protected HelpProvider videoServerHelpProvider = new HelpProvider();
        protected TabControl videoServerTabControl = new TabControl { Dock = DockStyle.Fill };
        protected TabPage generalTabPage = new TabPage("General");
        protected GroupBox groupBox1, groupBox2, groupBox4;
        protected NumericUpDown pollPeriodNumUpDn, commFailDelayNumUpDn, remotePortNUpdn, livePortNUpdn, alarmPortNUpdn, ssNumericUpDown, mmNumericUpDown, hhNumericUpDown;
        protected Label alarmPortLbl, remotePortLbl, livePortLbl, ipAddressLbl, domainLbl, userNameLbl, passwordLbl, label10, protocolLabel;
        protected ToolStripPanel leftToolStripPanel = new ToolStripPanel(), rightToolStripPanel = new ToolStripPanel(), bottomToolStripPanel = new ToolStripPanel();
        protected Button importCameraBtn, connectServerBtn;
        protected CheckBox onlineCheckBox;
        protected TextBox IPAddress, domainTxtBox, userNameTxtBox, passwordTxtBox, reenterPasswordTextBox;
        protected SelectionControl timeZoneSelectionControl = new SelectionControl();
        private readonly TabPage camerasTabPage = new TabPage("Cameras");
        private readonly ListView camerasListView = new ListView { Dock = DockStyle.Fill, View = View.Details };

        public VideoServerEditControl()
        {
            Controls.Add(videoServerTabControl);
            videoServerTabControl.TabPages.Add(generalTabPage);
            protocolLabel = Placement.Place(generalTabPage, new Label(), "Protocol", 15, 12);
            onlineCheckBox = Placement.Place(generalTabPage, new CheckBox { Enabled = false }, "Online", 150, 8);
            connectServerBtn = Placement.Place(generalTabPage, new Button(), "Connect", 260, 8, 100);
            importCameraBtn = Placement.Place(generalTabPage, new Button(), "Import Cameras", 370, 8, 110);

            groupBox2 = Placement.Place(generalTabPage, new GroupBox { Height = 201 }, "Connection", 15, 40, 620);
            ipAddressLbl = Placement.Place(groupBox2, new Label(), "IP Address:", 6, 22);
            IPAddress = Placement.Place(groupBox2, new TextBox(), null, 130, 19, 200);
            userNameLbl = Placement.Place(groupBox2, new Label(), "User Name:", 6, 48);
            userNameTxtBox = Placement.Place(groupBox2, new TextBox(), null, 130, 45, 200);
            passwordLbl = Placement.Place(groupBox2, new Label(), "Password:", 6, 74);
            passwordTxtBox = Placement.Place(groupBox2, new TextBox { UseSystemPasswordChar = true }, null, 130, 71, 200);
            label10 = Placement.Place(groupBox2, new Label(), "Confirm Password:", 6, 100);
            reenterPasswordTextBox = Placement.Place(groupBox2, new TextBox { UseSystemPasswordChar = true }, null, 130, 97, 200);
            domainLbl = Placement.Place(groupBox2, new Label(), "Domain:", 6, 126);
            domainTxtBox = Placement.Place(groupBox2, new TextBox(), null, 130, 123, 200);
            remotePortLbl = Placement.Place(groupBox2, new Label(), "Remote Port:", 360, 22);
            remotePortNUpdn = Placement.Number(groupBox2, 480, 19, 65535);
            livePortLbl = Placement.Place(groupBox2, new Label(), "Live Port:", 360, 48);
            livePortNUpdn = Placement.Number(groupBox2, 480, 45, 65535);
            alarmPortLbl = Placement.Place(groupBox2, new Label(), "Alarm Port:", 360, 74);
            alarmPortNUpdn = Placement.Number(groupBox2, 480, 71, 65535);

            groupBox1 = Placement.Place(generalTabPage, new GroupBox { Height = 50 }, "Polling", 15, 245, 620);
            Placement.Place(groupBox1, new Label(), "Poll Period (s):", 6, 20, 90);
            pollPeriodNumUpDn = Placement.Number(groupBox1, 100, 17, 3600);
            Placement.Place(groupBox1, new Label(), "Comm Fail Delay (s):", 200, 20, 110);
            commFailDelayNumUpDn = Placement.Number(groupBox1, 315, 17, 3600);
            Placement.Place(groupBox1, timeZoneSelectionControl, null, 410, 15, 200);

            groupBox4 = Placement.Place(generalTabPage, new GroupBox { Height = 50 }, "Time Sync", 15, 300, 620);
            hhNumericUpDown = Placement.Number(groupBox4, 6, 17, 23);
            mmNumericUpDown = Placement.Number(groupBox4, 96, 17, 59);
            ssNumericUpDown = Placement.Number(groupBox4, 186, 17, 59);

            videoServerTabControl.TabPages.Add(camerasTabPage);
            camerasTabPage.Controls.Add(camerasListView);
            camerasListView.Columns.Add("Name", 300);
            camerasListView.Columns.Add("Number", 80);
            camerasListView.Columns.Add("Type", 80);
            // Registered here, so it runs before the Click handlers of derived editors.
            connectServerBtn.Click += (sender, e) => ReadOnline(IsUnitPresent());
            importCameraBtn.Click += ImportCameraBtn_Click;
        }

        /// <summary>
        /// The cameras of the last import, which the host saves with the server.
        /// </summary>
        public IList<SharedVideoCamera> ImportedCameras { get; private set; } = new List<SharedVideoCamera>();

        /// <summary>
        /// Binds the fields to the object before the Load event reaches derived editors.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Placement.Bind(IPAddress, "Text", DataObject, "IPAddress");
            Placement.Bind(userNameTxtBox, "Text", DataObject, "UserID");
            Placement.Bind(passwordTxtBox, "Text", DataObject, "DecodedPassword");
            Placement.Bind(reenterPasswordTextBox, "Text", DataObject, "DecodedPassword");
            Placement.Bind(remotePortNUpdn, "Value", DataObject, "RemotePort");
            Placement.Bind(livePortNUpdn, "Value", DataObject, "LivePort");
            Placement.Bind(alarmPortNUpdn, "Value", DataObject, "AlarmPort");
            Placement.Bind(pollPeriodNumUpDn, "Value", DataObject, "PollPeriod");
            Placement.Bind(onlineCheckBox, "Checked", DataObject, "Online");
            base.OnLoad(e);
        }

        private void ImportCameraBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (ReadOnline(IsUnitPresent()))
                {
                    ImportedCameras = GetAllCameras();
                    camerasListView.Items.Clear();
                    foreach (SharedVideoCamera camera in ImportedCameras)
                    {
                        camerasListView.Items.Add(new ListViewItem(new[] { camera.Name, camera.Number.ToString(), camera.VideoCameraType.ToString() }));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.WriteToDefaultLog(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The object being edited; the host sets it before the control loads.
        /// </summary>
        public DataServiceObject DataObject { get; set; }

        protected virtual bool IsUnitPresent()
        {
            return false;
        }

        /// <summary>
        /// Reads Online back into its check box after a connection check, because the objects
        /// raise no change events for the binding to follow.
        /// </summary>
        private bool ReadOnline(bool present)
        {
            onlineCheckBox.DataBindings["Checked"]?.ReadValue();
            return present;
        }

        public virtual void Saving(object sender, SoftwareHouse.CrossFire.Client.Core.SaveObjectEventArgs args)
        {
        }

        public virtual void Saved(object sender, SoftwareHouse.CrossFire.Client.Core.SaveObjectEventArgs args)
        {
        }

        protected virtual IList<SharedVideoCamera> GetAllCameras()
        {
            return new List<SharedVideoCamera>();
        }
    }

    public class VideoCameraEditControl : UserControl
    {
        protected ErrorProvider videoCameraErrorProvider = new ErrorProvider();
        protected HelpProvider videoCameraHelpProvider = new HelpProvider();
        protected TabControl videoCameraTabControl = new TabControl { Dock = DockStyle.Fill };
        protected TabPage generalTabPage = new TabPage("General");
        protected NumericUpDown numberNUpDn;
        protected Label numberLbl, cameraTypeLbl;
        protected ComboBox cameraTypeCboBox;

        public VideoCameraEditControl()
        {
            Controls.Add(videoCameraTabControl);
            videoCameraTabControl.TabPages.Add(generalTabPage);
            cameraTypeLbl = Placement.Place(generalTabPage, new Label(), "Camera Type:", 6, 18);
            cameraTypeCboBox = Placement.Place(generalTabPage, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, null, 203, 14);
            numberLbl = Placement.Place(generalTabPage, new Label(), "Number:", 9, 48);
            numberNUpDn = Placement.Number(generalTabPage, 203, 41, int.MaxValue);
            cameraTypeCboBox.Items.AddRange(new object[] { VideoCameraType.Fixed, VideoCameraType.Ptz });
        }

        /// <summary>
        /// Binds the fields to the camera before the Load event reaches derived editors.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Placement.Bind(numberNUpDn, "Value", DataObject, "Number");
            Placement.Bind(cameraTypeCboBox, "SelectedItem", DataObject, "VideoCameraType");
            base.OnLoad(e);
        }

        /// <summary>
        /// The camera being edited; the host sets it before the control loads.
        /// </summary>
        public DataServiceObject DataObject { get; set; }
    }
}
