// Stand-in for the absent RTSP stream player (a renderer, not rebuilt here): it decodes no video.
// It opens a TCP connection to the stream's host and port, keeps a play clock, and paints the
// address it plays.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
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
        private readonly Stopwatch clock = new Stopwatch();
        private TcpClient stream;
        private Uri address;

        public StreamPlayerControl(bool showControls)
        {
        }

        public event EventHandler StreamStarted;
        public event EventHandler StreamStopped;
        public event EventHandler<StreamFailedEventArgs> StreamFailed;

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Connects off the UI thread; StreamStarted or StreamFailed follows on the caller's thread.
        /// </summary>
        public void StartPlay(Uri uri, int timeout)
        {
            Close();
            address = uri;
            Invalidate();
            SynchronizationContext caller = SynchronizationContext.Current;
            var connection = new TcpClient();
            Task.Run(() =>
            {
                try
                {
                    if (!connection.ConnectAsync(uri.Host, uri.Port).Wait(timeout))
                    {
                        throw new TimeoutException("Connection to " + uri.Host + ":" + uri.Port + " timed out.");
                    }
                    Raise(caller, () =>
                    {
                        stream = connection;
                        IsPlaying = true;
                        clock.Restart();
                        StreamStarted?.Invoke(this, EventArgs.Empty);
                    });
                }
                catch (Exception ex)
                {
                    connection.Close();
                    string error = (ex.GetBaseException() ?? ex).Message;
                    Raise(caller, () => StreamFailed?.Invoke(this, new StreamFailedEventArgs(error)));
                }
            });
        }

        public void Stop()
        {
            Close();
            StreamStopped?.Invoke(this, EventArgs.Empty);
        }

        public void Pause()
        {
            clock.Stop();
            IsPlaying = false;
        }

        public void Resume()
        {
            if (stream != null)
            {
                clock.Start();
                IsPlaying = true;
            }
        }

        /// <summary>
        /// A blank frame of the control's size while a stream is open, else null.
        /// </summary>
        public Bitmap GetCurrentFrame()
        {
            return stream != null ? new Bitmap(Math.Max(1, Width), Math.Max(1, Height)) : null;
        }

        public double GetVideoTimeInSeconds()
        {
            return clock.Elapsed.TotalSeconds;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (address != null)
            {
                TextRenderer.DrawText(e.Graphics, address.Host + ":" + address.Port + address.PathAndQuery, Font, new Point(8, 8), ForeColor);
            }
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        private void Close()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
            clock.Reset();
            IsPlaying = false;
        }

        private static void Raise(SynchronizationContext caller, Action raise)
        {
            if (caller != null)
            {
                caller.Post(state => raise(), null);
            }
            else
            {
                raise();
            }
        }
    }
}
