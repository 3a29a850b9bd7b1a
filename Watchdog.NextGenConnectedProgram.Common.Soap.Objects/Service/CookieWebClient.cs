namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service
{
    using System;
    using System.Net;

    /// <summary>
    /// CookieWebClient
    /// </summary>
    public class CookieWebClient : WebClient
    {
        /// <summary>
        /// Initializes a new instance of the CookieWebClient class.
        /// </summary>
        public CookieWebClient()
        {
            this.CookieContainer = new CookieContainer();
        }

        /// <summary>
        /// Gets the CookieContainer
        /// </summary>
        public CookieContainer CookieContainer { get; private set; }

        /// <summary>
        /// GetWebRequest
        /// </summary>
        /// <param name="address">address</param>
        /// <returns>WebRequest</returns>
        protected override WebRequest GetWebRequest(Uri address)
        {
            // The cast assumes http or https addresses; other schemes throw InvalidCastException.
            var request = (HttpWebRequest)base.GetWebRequest(address);
            request.CookieContainer = this.CookieContainer;
            return request;
        }
    }
}
