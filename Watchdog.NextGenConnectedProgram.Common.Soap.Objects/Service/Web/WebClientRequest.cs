/*
 * Sends byte payloads over a WebClient and returns the reply as bytes. Each call turns the request
 * bytes into a string with the chosen encoding and locks the shared WebClient. It then rewrites
 * the client's headers through SetupContentType and uploads to or downloads from BaseAddress or a
 * URL resolved from it. Finally it converts the reply back to bytes with the same encoding and
 * raises the completion event. The async variants run the matching synchronous post on a task and
 * raise the event with null only when that task faults.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service.Web
{
    using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Web;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;

    public class WebClientRequest : HttpRequest<byte[], byte[], WebClient>
    {
        /// <summary>
        /// Used in both directions, request bytes to string and reply string to bytes. The ASCII
        /// default turns any character outside 0 to 127 into a question mark, so a reply containing
        /// é comes back with a question-mark byte in its place.
        /// </summary>
        Encoding encoding;

        public WebClientRequest(HttpService<WebClient> service, Encoding encoding = null)
            : base(service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            this.encoding = encoding == null ? Encoding.ASCII : encoding;
        }

        /// <summary>
        /// Posts to BaseAddress itself and uses the name of postMethod as the HTTP method, so
        /// PostMethodType.PUT sends PUT. If Service is null, nothing is sent, no event is raised
        /// and null is returned.
        /// </summary>
        public override byte[] PostRequest(byte[] request, PostMethodType postMethod = PostMethodType.POST)
        {

            byte[] messageAsBytes = null;

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (Service != null)
            {
                // The lock covers both header setup and the upload, because the headers live on
                // the one shared WebClient and WebClient does not allow overlapping operations.
                // Without it, one call's headers could be cleared or replaced by another call's
                // mid-request.
                lock (Service)
                {
                    SetupContentType(WebContentType.Default);

                    // If UploadString throws, the exception leaves this method before
                    // RaiseProcessRequestCompleted runs, so synchronous callers see the exception
                    // and no event.
                    var response = Service.UploadString(Service.BaseAddress, postMethod.ToString(), encoding.GetString(request));

                    if (response != null)
                    {
                        messageAsBytes = encoding.GetBytes(response.ToCharArray());
                    }

                    RaiseProcessRequestCompleted(messageAsBytes);
                }
            }

            return messageAsBytes;
        }

        /// <summary>
        /// Works like the first overload, but with the caller's content type instead of the
        /// form-encoded default.
        /// </summary>
        public override byte[] PostRequest(byte[] request, WebContentType contentType, PostMethodType postMethod = PostMethodType.POST)
        {

            byte[] messageAsBytes = null;

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (this.Service != null)
            {
                lock (this.Service)
                {
                    SetupContentType(contentType);

                    var response = Service.UploadString(Service.BaseAddress, postMethod.ToString(), encoding.GetString(request));

                    if (response != null)
                    {
                        messageAsBytes = encoding.GetBytes(response.ToCharArray());
                    }

                    RaiseProcessRequestCompleted(messageAsBytes);
                }
            }

            return messageAsBytes;
        }

        public override byte[] PostRequest(string relativeUrl, byte[] request, WebContentType contentType, PostMethodType postMethod = PostMethodType.POST)
        {

            byte[] messageAsBytes = null;

            // Empty strings are rejected too, with ArgumentNullException.
            if (string.IsNullOrEmpty(relativeUrl))
            {
                throw new ArgumentNullException("relativeUrl");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (this.Service != null)
            {
                lock (this.Service)
                {
                    SetupContentType(contentType);

                    string response = null;

                    // Resolution follows URI rules: a base ending in /api/ with items gives
                    // .../api/items, while a base ending in /api gives .../items, and a
                    // relativeUrl with a leading slash starts again from the host root.
                    response = Service.UploadString(new Uri(new Uri(Service.BaseAddress), relativeUrl).AbsoluteUri, postMethod.ToString(), encoding.GetString(request));

                    if (response != null)
                    {
                        messageAsBytes = encoding.GetBytes(response.ToCharArray());
                    }

                    RaiseProcessRequestCompleted(messageAsBytes);
                }
            }

            return messageAsBytes;
        }

        public override byte[] PostRequest(string relativeUrl, byte[] request, WebContentType contentType, IDictionary<string, object> additionalHeaderParameters, PostMethodType postMethod = PostMethodType.POST)
        {

            byte[] messageAsBytes = null;

            if (string.IsNullOrEmpty(relativeUrl))
            {
                throw new ArgumentNullException("relativeUrl");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (this.Service != null)
            {
                lock (this.Service)
                {
                    // The extra headers are applied after the content-type headers, so an entry
                    // named Content-Type replaces the one chosen by contentType. Each value is
                    // sent as its ToString text, and a null value throws NullReferenceException.
                    SetupContentType(contentType, additionalHeaderParameters);

                    string response = null;

                    response = Service.UploadString(new Uri(new Uri(this.Service.BaseAddress), relativeUrl).AbsoluteUri, postMethod.ToString(), encoding.GetString(request));

                    if (response != null)
                    {
                        messageAsBytes = encoding.GetBytes(response.ToCharArray());
                    }

                    RaiseProcessRequestCompleted(messageAsBytes);
                }
            }

            return messageAsBytes;
        }

        /// <summary>
        /// Fire and forget: completion is reported only through the event, which carries null when
        /// the request failed.
        /// </summary>
        public override void PostRequestAsync(byte[] request, PostMethodType postMethod = PostMethodType.POST)
        {

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // The null check runs before the task starts, so a null request throws on the caller's
            // thread. On success the inner PostRequest has already raised the event with the
            // reply, and the continuation runs only on a fault, so handlers fire on the worker
            // thread either way.
            Task.Factory.StartNew<byte[]>(() => PostRequest(request, postMethod))
                .ContinueWith(t => RaiseProcessRequestCompleted(null), TaskContinuationOptions.OnlyOnFaulted);
        }

        public override void PostRequestAsync(byte[] request, WebContentType contentType, PostMethodType postMethod = PostMethodType.POST)
        {

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // Same as above, with contentType passed through to the three-argument PostRequest.
            Task.Factory.StartNew<byte[]>(
                () => PostRequest(request, contentType, postMethod))
                .ContinueWith(t => RaiseProcessRequestCompleted(null), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Downloads BaseAddress with GET. The chosen headers are still set, so Json adds a
        /// Content-Type of application/json even though no body is sent.
        /// </summary>
        public override byte[] GetRequest(WebContentType contentType)
        {
            byte[] messageAsBytes = null;

            if (this.Service != null)
            {
                lock (this.Service)
                {
                    SetupContentType(contentType);

                    string response = null;

                    response = Service.DownloadString(Service.BaseAddress);

                    if (response != null)
                    {
                        messageAsBytes = encoding.GetBytes(response.ToCharArray());
                    }

                    RaiseProcessRequestCompleted(messageAsBytes);
                }
            }

            return messageAsBytes;
        }

        public override byte[] GetRequest(string relativeUrl, WebContentType contentType)
        {
            byte[] messageAsBytes = null;

            if (string.IsNullOrEmpty(relativeUrl))
            {
                throw new ArgumentNullException("relativeUrl");
            }

            if (this.Service != null)
            {
                lock (this.Service)
                {
                    SetupContentType(contentType);

                    string response = null;

                    response = Service.DownloadString(new Uri(new Uri(this.Service.BaseAddress), relativeUrl).AbsoluteUri);

                    if (response != null)
                    {
                        messageAsBytes = encoding.GetBytes(response.ToCharArray());
                    }

                    RaiseProcessRequestCompleted(messageAsBytes);
                }
            }

            return messageAsBytes;
        }

        /// <summary>
        /// Combines the relative-URL resolution of the two-argument overload with the extra headers
        /// handled as in the header-taking PostRequest.
        /// </summary>
        public override byte[] GetRequest(string relativeUrl, WebContentType contentType, IDictionary<string, object> additionalHeaderParameters)
        {
            byte[] messageAsBytes = null;

            if (string.IsNullOrEmpty(relativeUrl))
            {
                throw new ArgumentNullException("relativeUrl");
            }

            if (this.Service != null)
            {
                lock (this.Service)
                {
                    SetupContentType(contentType, additionalHeaderParameters);

                    string response = null;

                    response = Service.DownloadString(new Uri(new Uri(this.Service.BaseAddress), relativeUrl).AbsoluteUri);

                    if (response != null)
                    {
                        messageAsBytes = encoding.GetBytes(response.ToCharArray());
                    }

                    RaiseProcessRequestCompleted(messageAsBytes);
                }
            }

            return messageAsBytes;
        }

        /// <summary>
        /// Sets headers by content type: Default sends form-urlencoded with the encoding's web name
        /// as charset, so the ASCII default yields charset=us-ascii. Json sends application/json,
        /// and Deflate sets fixed user agent, content type and accept values.
        /// </summary>
        private void SetupContentType(WebContentType contentType, IDictionary<string, object> additionalHeaderParameters = null)
        {
            if (this.Service != null)
            {
                // Headers of an earlier request are dropped first, so none carries into this one.
                Service.Headers.Clear();

                if (contentType == WebContentType.Default)
                {
                    Service.Headers[HttpRequestHeader.ContentType] =  string.Format("application/x-www-form-urlencoded;charset={0}", encoding.WebName);
                }
                if (contentType == WebContentType.Json)
                {
                    Service.Headers[HttpRequestHeader.ContentType] = "application/json";
                }
                if (contentType == WebContentType.Deflate)
                {
                    Service.Headers[HttpRequestHeader.UserAgent] = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/535.2 (KHTML, like Gecko) Chrome/15.0.874.121 Safari/535.2";
                    Service.Headers[HttpRequestHeader.ContentType] = "gzip, deflate";
                    Service.Headers[HttpRequestHeader.Accept] = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                }

                // Keys are used as raw header names through the string indexer, and each entry
                // overwrites any header of the same name set above.
                if (additionalHeaderParameters != null && additionalHeaderParameters.Count > 0)
                {
                    additionalHeaderParameters.ToList().ForEach(h => Service.Headers[h.Key] = h.Value.ToString());
                }
            }
        }
    }
}
