namespace SyteRio
{
    partial class VideoServerObjectEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SecureConnectionCheckBox = new System.Windows.Forms.CheckBox();
            this.checkBoxServerOnly = new System.Windows.Forms.CheckBox();
            this.progressBarImport = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.videoServerErrorProvider)).BeginInit();
            this.generalTabPage.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.videoServerBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pollPeriodNumUpDn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.commFailDelayNumUpDn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.remotePortNUpdn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.livePortNUpdn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmPortNUpdn)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ssNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mmNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hhNumericUpDown)).BeginInit();
            this.videoServerTabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // alarmPortLbl
            // 
            this.videoServerHelpProvider.SetShowHelp(this.alarmPortLbl, true);
            this.alarmPortLbl.Visible = false;
            // 
            // remotePortLbl
            // 
            this.remotePortLbl.Location = new System.Drawing.Point(4, 45);
            this.videoServerHelpProvider.SetShowHelp(this.remotePortLbl, true);
            this.remotePortLbl.Visible = false;
            // 
            // livePortLbl
            // 
            this.videoServerHelpProvider.SetShowHelp(this.livePortLbl, true);
            // 
            // ipAddressLbl
            // 
            this.videoServerHelpProvider.SetShowHelp(this.ipAddressLbl, true);
            // 
            // leftToolStripPanel
            // 
            this.videoServerHelpProvider.SetShowHelp(this.leftToolStripPanel, true);
            // 
            // rightToolStripPanel
            // 
            this.videoServerHelpProvider.SetShowHelp(this.rightToolStripPanel, true);
            // 
            // bottomToolStripPanel
            // 
            this.videoServerHelpProvider.SetShowHelp(this.bottomToolStripPanel, true);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.progressBarImport);
            this.generalTabPage.Size = new System.Drawing.Size(653, 409);
            this.generalTabPage.Controls.SetChildIndex(this.importCameraBtn, 0);
            this.generalTabPage.Controls.SetChildIndex(this.groupBox2, 0);
            this.generalTabPage.Controls.SetChildIndex(this.groupBox4, 0);
            this.generalTabPage.Controls.SetChildIndex(this.onlineCheckBox, 0);
            this.generalTabPage.Controls.SetChildIndex(this.groupBox1, 0);
            this.generalTabPage.Controls.SetChildIndex(this.connectServerBtn, 0);
            this.generalTabPage.Controls.SetChildIndex(this.progressBarImport, 0);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxServerOnly);
            this.groupBox2.Controls.Add(this.SecureConnectionCheckBox);
            this.groupBox2.Size = new System.Drawing.Size(620, 201);
            this.groupBox2.Controls.SetChildIndex(this.alarmPortNUpdn, 0);
            this.groupBox2.Controls.SetChildIndex(this.livePortNUpdn, 0);
            this.groupBox2.Controls.SetChildIndex(this.alarmPortLbl, 0);
            this.groupBox2.Controls.SetChildIndex(this.remotePortLbl, 0);
            this.groupBox2.Controls.SetChildIndex(this.livePortLbl, 0);
            this.groupBox2.Controls.SetChildIndex(this.domainLbl, 0);
            this.groupBox2.Controls.SetChildIndex(this.userNameLbl, 0);
            this.groupBox2.Controls.SetChildIndex(this.IPAddress, 0);
            this.groupBox2.Controls.SetChildIndex(this.passwordLbl, 0);
            this.groupBox2.Controls.SetChildIndex(this.domainTxtBox, 0);
            this.groupBox2.Controls.SetChildIndex(this.remotePortNUpdn, 0);
            this.groupBox2.Controls.SetChildIndex(this.userNameTxtBox, 0);
            this.groupBox2.Controls.SetChildIndex(this.passwordTxtBox, 0);
            this.groupBox2.Controls.SetChildIndex(this.ipAddressLbl, 0);
            this.groupBox2.Controls.SetChildIndex(this.reenterPasswordTextBox, 0);
            this.groupBox2.Controls.SetChildIndex(this.label10, 0);
            this.groupBox2.Controls.SetChildIndex(this.SecureConnectionCheckBox, 0);
            this.groupBox2.Controls.SetChildIndex(this.checkBoxServerOnly, 0);
            // 
            // groupBox4
            // 
            this.groupBox4.Location = new System.Drawing.Point(15, 297);
            this.groupBox4.Visible = false;
            // 
            // remotePortNUpdn
            // 
            this.remotePortNUpdn.Value = new decimal(new int[] {
            7011,
            0,
            0,
            0});
            // 
            // livePortNUpdn
            // 
            this.livePortNUpdn.Value = new decimal(new int[] {
            4011,
            0,
            0,
            0});
            this.livePortNUpdn.Visible = false;
            // 
            // alarmPortNUpdn
            // 
            this.alarmPortNUpdn.Visible = false;
            // 
            // domainTxtBox
            // 
            this.domainTxtBox.Enabled = false;
            this.domainTxtBox.Visible = false;
            // 
            // domainLbl
            // 
            this.domainLbl.Visible = false;
            // 
            // timeZoneSelectionControl
            // 
            this.timeZoneSelectionControl.ValidPropertyList = new string[] {
        "TimeSyncAtTimeSpan",
        "PartitionKey",
        "MonitorState",
        "CommFailEventKey",
        "TimeZoneKey",
        "VideoProtocolEnum",
        "DecodedPassword",
        "ParentObjectID",
        "ParentObjectType",
        "ObjectID",
        "Name",
        "Description",
        "GUID",
        "Protected",
        "PartitionID",
        "LastModifiedTime",
        "LastModifiedByID",
        "Template",
        "Enabled",
        "FolderID",
        "IPAddress",
        "LivePort",
        "RemotePort",
        "AlarmPort",
        "TimeZoneID",
        "VideoProtocol",
        "Domain",
        "UserID",
        "Password",
        "IPVirtualMode",
        "CommFailEventID",
        "PollPeriod",
        "CommFailDelay",
        "IsAdjustFrameRate",
        "CodecType",
        "Online",
        "TimeSync",
        "TimeSyncAt",
        "AlarmRecordRate",
        "AlarmType",
        "Commloss",
        "CommRestore",
        "VideoServerAlarm",
        "AdjustFrameRate",
        "ObjectKey",
        "PermissionKeys",
        "GlobalLinkKeys",
        "Property",
        "State",
        "Container",
        "MarkForDeletion",
        "ContextId",
        "ApplicationServer",
        "Aggregate",
        "ClassType",
        "TypeFullName",
        "Tag",
        "ChangedProperties",
        "ChangedPropertyDictionary",
        "DeletedProperties",
        "DeletedPropertyDictionary",
        "DSOReadOnly",
        "DeleteHandlesContainer",
        "NotificationKey",
        "NotificationObject",
        "OptimizedObject",
        "RoutingInfo",
        "ExtendedType",
        "cacheID",
        "IsSecureConnection"};
            // 
            // videoServerTabControl
            // 
            this.videoServerTabControl.Size = new System.Drawing.Size(661, 435);
            this.videoServerTabControl.SelectedIndexChanged += new System.EventHandler(this.videoServerTabControl_SelectedIndexChanged);
            // 
            // connectServerBtn
            // 
            this.connectServerBtn.Click += new System.EventHandler(this.connectServerBtn_Click);
            // 
            // SecureConnectionCheckBox
            // 
            this.SecureConnectionCheckBox.AutoSize = true;
            this.SecureConnectionCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.SecureConnectionCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.SecureConnectionCheckBox.Location = new System.Drawing.Point(369, 147);
            this.SecureConnectionCheckBox.Name = "SecureConnectionCheckBox";
            this.SecureConnectionCheckBox.Size = new System.Drawing.Size(120, 17);
            this.SecureConnectionCheckBox.TabIndex = 16;
            this.SecureConnectionCheckBox.Text = "Secure Connection:";
            this.SecureConnectionCheckBox.UseVisualStyleBackColor = false;
            this.SecureConnectionCheckBox.CheckedChanged += new System.EventHandler(this.SecureConnection_CheckedChanged);
            // 
            // checkBoxServerOnly
            // 
            this.checkBoxServerOnly.AutoSize = true;
            this.checkBoxServerOnly.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxServerOnly.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxServerOnly.Location = new System.Drawing.Point(323, 170);
            this.checkBoxServerOnly.Name = "checkBoxServerOnly";
            this.checkBoxServerOnly.Size = new System.Drawing.Size(166, 17);
            this.checkBoxServerOnly.TabIndex = 17;
            this.checkBoxServerOnly.Text = "Cameras from this server only:";
            this.checkBoxServerOnly.UseVisualStyleBackColor = false;
            this.checkBoxServerOnly.CheckedChanged += new System.EventHandler(this.checkBoxServerOnly_CheckedChanged);
            // 
            // progressBarImport
            // 
            this.progressBarImport.Location = new System.Drawing.Point(490, 40);
            this.progressBarImport.Name = "progressBarImport";
            this.progressBarImport.Size = new System.Drawing.Size(128, 4);
            this.progressBarImport.TabIndex = 6;
            this.progressBarImport.Visible = false;
            // 
            // VideoServerObjectEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VideoServerObjectEditor";
            this.videoServerHelpProvider.SetShowHelp(this, true);
            this.Size = new System.Drawing.Size(661, 435);
            ((System.ComponentModel.ISupportInitialize)(this.videoServerErrorProvider)).EndInit();
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.videoServerBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pollPeriodNumUpDn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.commFailDelayNumUpDn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.remotePortNUpdn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.livePortNUpdn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmPortNUpdn)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ssNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mmNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hhNumericUpDown)).EndInit();
            this.videoServerTabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox SecureConnectionCheckBox;
        private System.Windows.Forms.CheckBox checkBoxServerOnly;
        private System.Windows.Forms.ProgressBar progressBarImport;
    }
}
