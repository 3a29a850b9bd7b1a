/*
 * Base class for data contexts. It holds process-wide static settings and refuses construction
 * when no client-server connection singleton exists.
 */
using ACVS.Enterprise.Common.Services;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using System;

namespace Renvenor.Database
{
    public abstract class DbContext : IDisposable
    {
        private bool disposed = false;
        /// <summary>
        /// Static, so every context in the process shares one server and one cache flag.
        /// </summary>
        public static ACVS.Enterprise.Common.Services.CoreApplicationServer ApplicationServer { get; set; }
        public static bool IsCacheEnabled { get; set; }
        public DbContext()
        {
            if (ClientServerConnection.Instance == null)
            {
                throw new Exception("No CCURE database connection.");
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The flag makes repeated Dispose calls return early. Overrides can call this base method
        /// to mark the context disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing) {

            if (this.disposed)
            {
                return;
            }
            this.disposed = true;
        }
    }
}
