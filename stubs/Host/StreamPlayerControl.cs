// Stand-in for the absent RTSP stream player (a renderer, not rebuilt here): it decodes no video.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renvenor.UI.Controls.WinForms.StreamPlayerControl
{
    public class StreamFailedEventArgs : EventArgs
    {
        public StreamFailedEventArgs(string error)
        {
            Error = error;
        }

        public string Error { get; private set; }
    }

    public class StreamPlayerControl : UserControl
    {
        public StreamPlayerControl(bool showControls)
        {
        }

        public event EventHandler StreamStarted;
        public event EventHandler StreamStopped;
        public event EventHandler<StreamFailedEventArgs> StreamFailed;

        public bool IsPlaying { get; private set; }

        public void StartPlay(Uri uri, int timeout)
        {
        }

        public void Stop()
        {
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public Bitmap GetCurrentFrame()
        {
            return null;
        }

        public double GetVideoTimeInSeconds()
        {
            return 0;
        }
    }
}
