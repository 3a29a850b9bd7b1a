/*
 * Base for request objects that send a TInput and return a TOutput over a component taken from an
 * HttpService. The constructor takes that component once, and the post and get overloads are left
 * to subclasses. A subclass reports each result through RaiseProcessRequestCompleted, which fires
 * the event and marks the request completed.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service.Web
{
    using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Web;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public abstract class HttpRequest<TInput, TOutput, TComponent> : IRequest<TInput, TOutput>
        where TComponent : Component
    {
        private readonly HttpService<TComponent> service;

        public abstract TOutput PostRequest(TInput request, PostMethodType postMethod);
        public abstract TOutput PostRequest(TInput request, WebContentType contentType, PostMethodType postMethod);
        public abstract TOutput PostRequest(string relativeUrl, TInput request, WebContentType contentType,
            IDictionary<string, object> additionalHeaderParameters, PostMethodType postMethod);
        public abstract TOutput PostRequest(string relativeUrl, TInput request, WebContentType contentType, PostMethodType postMethod);
        public abstract TOutput GetRequest(WebContentType contentType);
        public abstract TOutput GetRequest(string relativeUrl, WebContentType contentType);
        public abstract TOutput GetRequest(string relativeUrl, WebContentType contentType, IDictionary<string, object> additionalHeaderParameters);

        public abstract void PostRequestAsync(TInput request, PostMethodType postMethod);
        public abstract void PostRequestAsync(TInput request, WebContentType contentType, PostMethodType postMethod);

        public TComponent Service { get; private set; }
        public int ResponseTimeOut { get; set; }
        public int RequestTimeOut { get; set; }
        public int ResponseRetrieveRetries { get; set; }
        public int RequestSendRetries { get; set; }
        public bool IsProcessRequestCompleted { get; private set; }

        public event EventHandler<EventArgs> ProcessRequestCompleted;

        /// <summary>
        /// Rejects a null service and stores its component right away, so Service holds whatever
        /// component the service had at construction time.
        /// </summary>
        public HttpRequest(HttpService<TComponent> service)
        {
        
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            this.service = service;
            this.Service = service.GetService();
        }

        protected virtual void RaiseProcessRequestCompleted(TOutput response)
        {
            // IsProcessRequestCompleted is set after the handlers ran, also when none is subscribed.
            if (ProcessRequestCompleted != null)
            {
                // The event is declared with plain EventArgs, so handlers receive the response
                // wrapped in EventArgs<TOutput> and must cast to read it.
                ProcessRequestCompleted(this, new EventArgs<TOutput>(response));
            }
            // Nothing in this class sets it back to false, so after the first completion it stays
            // true for the life of this instance.
            IsProcessRequestCompleted = true;
        }
    }
}
