/*
 * Holds one component, exposes it to request objects through GetService and releases it through
 * the dispose pattern.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service.Web
{
    using System;

    public abstract class HttpService<TService> : IService
        where TService : System.ComponentModel.Component
    {
        protected TService Service { get; private set; }
        bool disposed;

        public bool IsDisposed { get { return disposed; } }

        public TService GetService()
        {
            return this.Service;
        }
        
        /// <summary>
        /// A null component is rejected, so GetService returns a non-null value until the service
        /// is disposed.
        /// </summary>
        public HttpService(TService Service)
        {
            if (Service == null)
            {
                throw new ArgumentNullException("Service");
            }

            this.Service = Service;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns repeated Dispose calls into no-ops. The component is
            // disposed and cleared only on an explicit Dispose, after which GetService returns
            // null.
            if (!disposed)
            {
                if (disposing && this.Service != null)
                {
                    this.Service.Dispose();
                    this.Service = null;
                }
                disposed = true;
            }
        }

        /// <summary>
        /// The finalizer passes false, so the component, finalized on its own, is left alone.
        /// </summary>
        ~HttpService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
