/*
 * Builds a fixed-size dialog without a control box, centred on its parent, whose marquee bar shows
 * only that the download is running, not how far it has got.
 */
using System.Windows.Forms;

namespace Watchdog.NextGenConnectedProgram.VideoClientComponent.Client.Dialogs
{
    /// <summary>
    /// Shown by the camera viewer while an exported clip downloads; the viewer closes it when the
    /// download ends.
    /// </summary>
    public class DownloadProgressWindow : Form
    {
        private Label label1;
        private ProgressBar progressBar1;

        public DownloadProgressWindow()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.progressBar1 = new ProgressBar();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Downloading video...";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 40);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(260, 20);
            this.progressBar1.Style = ProgressBarStyle.Marquee;
            // 
            // DownloadProgressWindow
            // 
            this.ClientSize = new System.Drawing.Size(284, 75);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "DownloadProgressWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
