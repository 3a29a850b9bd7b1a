namespace SyteRio
{
    partial class VideoCameraObjectViewer
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button exportBtn;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Panel panel1;
        private Renvenor.UI.Controls.WinForms.StreamPlayerControl.StreamPlayerControl streamPlayerControl1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label VideoStatusLbl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label VideoModeLbl;
        private System.Windows.Forms.Label label3;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.exportBtn = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panel1 = new System.Windows.Forms.Panel();
            this.streamPlayerControl1 = new Renvenor.UI.Controls.WinForms.StreamPlayerControl.StreamPlayerControl(false);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.VideoStatusLbl = new System.Windows.Forms.Label();
            this.VideoModeLbl = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.recordedPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.recordedVideoTrack)).BeginInit();
            this.recordedVideoGroupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // recordedPanel
            // 
            this.recordedPanel.Location = new System.Drawing.Point(0, 307);
            this.recordedPanel.Size = new System.Drawing.Size(741, 150);
            // 
            // recordedVideoTrack
            // 
            this.recordedVideoTrack.Size = new System.Drawing.Size(717, 45);
            // 
            // recordedVideoGroupBox
            // 
            this.recordedVideoGroupBox.Controls.Add(this.VideoModeLbl);
            this.recordedVideoGroupBox.Controls.Add(this.label3);
            this.recordedVideoGroupBox.Controls.Add(this.VideoStatusLbl);
            this.recordedVideoGroupBox.Controls.Add(this.label1);
            this.recordedVideoGroupBox.Controls.Add(this.exportBtn);
            this.recordedVideoGroupBox.Size = new System.Drawing.Size(741, 150);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.recordedVideoTrack, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.recordedVideoTotalTime, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.recordedVideoCurrentTime, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.rateDropDown, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.pauseBtn, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.stopBtn, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.playBtn, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.rate, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.timeRange, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.exportBtn, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.label1, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.VideoStatusLbl, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.label3, 0);
            this.recordedVideoGroupBox.Controls.SetChildIndex(this.VideoModeLbl, 0);
            // 
            // exportBtn
            // 
            this.exportBtn.Enabled = false;
            this.exportBtn.Location = new System.Drawing.Point(302, 66);
            this.exportBtn.Name = "exportBtn";
            this.exportBtn.Size = new System.Drawing.Size(57, 23);
            this.exportBtn.TabIndex = 32;
            this.exportBtn.Text = "Export";
            this.exportBtn.UseVisualStyleBackColor = true;
            this.exportBtn.Click += new System.EventHandler(this.exportBtn_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.streamPlayerControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(741, 282);
            this.panel1.TabIndex = 61;
            // 
            // streamPlayerControl1
            // 
            this.streamPlayerControl1.BackColor = System.Drawing.SystemColors.Control;
            this.streamPlayerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.streamPlayerControl1.Location = new System.Drawing.Point(0, 0);
            this.streamPlayerControl1.Name = "streamPlayerControl1";
            this.streamPlayerControl1.Size = new System.Drawing.Size(741, 282);
            this.streamPlayerControl1.TabIndex = 3;
            // 
            // timer1
            // 
            this.timer1.Interval = 200;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(299, 118);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 33;
            this.label1.Text = "Video Status:";
            // 
            // VideoStatusLbl
            // 
            this.VideoStatusLbl.AutoSize = true;
            this.VideoStatusLbl.Location = new System.Drawing.Point(376, 118);
            this.VideoStatusLbl.Name = "VideoStatusLbl";
            this.VideoStatusLbl.Size = new System.Drawing.Size(35, 13);
            this.VideoStatusLbl.TabIndex = 34;
            this.VideoStatusLbl.Text = "label2";
            // 
            // VideoModeLbl
            // 
            this.VideoModeLbl.AutoSize = true;
            this.VideoModeLbl.Location = new System.Drawing.Point(376, 101);
            this.VideoModeLbl.Name = "VideoModeLbl";
            this.VideoModeLbl.Size = new System.Drawing.Size(35, 13);
            this.VideoModeLbl.TabIndex = 36;
            this.VideoModeLbl.Text = "label2";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(299, 101);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(67, 13);
            this.label3.TabIndex = 35;
            this.label3.Text = "Video Mode:";
            // 
            // VideoCameraObjectViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "VideoCameraObjectViewer";
            this.Size = new System.Drawing.Size(741, 479);
            this.Controls.SetChildIndex(this.recordedPanel, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.recordedPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.recordedVideoTrack)).EndInit();
            this.recordedVideoGroupBox.ResumeLayout(false);
            this.recordedVideoGroupBox.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
