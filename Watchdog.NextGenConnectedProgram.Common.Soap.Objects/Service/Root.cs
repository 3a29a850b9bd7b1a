/*
 * Contracts for the web layer: IService is a disposable holder that reports whether it is
 * disposed, and IRequest sends a T and yields a K, either directly or asynchronously with a
 * completion event and flag.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service
{
    using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Web;
    using System;

    public interface IService : IDisposable
    {
        bool IsDisposed { get; }
    }

    public interface IRequest<T, K>
   
    {
        int ResponseTimeOut { get; set; }
        int RequestTimeOut { get; set; }
        int ResponseRetrieveRetries { get; set; }
        int RequestSendRetries { get; set; }
       
        event EventHandler<EventArgs> ProcessRequestCompleted;
        bool IsProcessRequestCompleted { get; }

        K PostRequest(T message, PostMethodType postMethod);

        void PostRequestAsync(T message, PostMethodType postMethod);
    }
}
