/*
 * Abstract base for service clients: it declares camera listing, PTZ movement and presets, ping,
 * online and recording checks, video export, bookmarks and generic events for subclasses to
 * implement, and supplies the dispose pattern around them. Subclass teardown goes in CleanUp,
 * which Dispose(true) calls at most once. Finalization only marks the object disposed. IsDisposed
 * reports whether either path has run.
 */
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Exceptions;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.JSON.Preset;

namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service
{
    public abstract class Service : IService, IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call from either path, so later calls do nothing.
        /// </summary>
        private bool disposed = false;
        
        /// <summary>
        /// Called from Dispose(true) only, not from the finalizer, because other managed objects
        /// may already be finalized by then.
        /// </summary>
        public abstract void CleanUp();
        public abstract reply GetCameras();
        
        public abstract bool PTZCameraContinuesMoveRight(string cameraID);
 
        public abstract bool PTZCameraContinuesMoveLeft(string cameraID);
 
        public abstract bool PTZCameraContinuesMoveUp(string cameraID);
 
        public abstract bool PTZCameraContinuesMoveDown(string cameraID);
 
        public abstract bool PTZCameraContinuesMoveStop(string cameraID);

        public abstract bool PTZCameraContinuesZoomIn(string cameraID);
 
        public abstract bool PTZCameraContinuesZoomOut(string cameraID);

        public abstract Presets PTZCameraGetPresets(string cameraID);
        
        public abstract bool PTZCameraGotoPreset(string cameraID, string presetID);
        
        public abstract bool Ping();

        public abstract bool IsCameraOnline(string cameraID);

        public abstract bool IsCameraRecording(string cameraID);

        public abstract Task GetVideoFromFileAsync(string FileName, string cameraID, string format, string startTime, double durationSec);

        public abstract bool AddBookmark(string cameraID, string name, DateTime startDateTime, int durationMilliseconds, string description);

        public abstract bool SendGenericEvent(string cameraID, string source, string caption, string description, DateTime timeStamp);
        
        public bool IsDisposed => disposed;

        /// <summary>
        /// Both paths use this method: disposing is true from IDisposable.Dispose and false from
        /// the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Free other state (managed objects).
                    CleanUp();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called or finalization was not suppressed; passing false
        /// skips CleanUp.
        /// </summary>
        ~Service() => Dispose(false);

        /// <summary>
        /// This is an explicit interface implementation, so callers must cast to IDisposable or use
        /// a using statement to reach it.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            // Disposal is already done, so the finalizer need not run for this object.
            GC.SuppressFinalize(this);
        }
    }
}
