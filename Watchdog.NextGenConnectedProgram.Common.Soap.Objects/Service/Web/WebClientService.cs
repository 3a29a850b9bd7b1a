/*
 * Builds and owns a configured WebClient. CreateService sets the base address and credentials,
 * optionally logs in through a form, installs a certificate check and wraps the client, and
 * disposing the wrapper disposes the client.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service.Web
{
    using System;
    using System.Collections.Specialized;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    
        public class WebClientService : HttpService<WebClient>
        {
            WebClient client;

            /// <summary>
            /// Private, so CreateService is the only way to get an instance.
            /// </summary>
            private WebClientService(WebClient client)
                : base(client)
            {
                   if (client == null)
                    {
                        throw new ArgumentNullException("service");
                    }

                    this.client = client;
            }

            public static WebClientService CreateService(Uri IPendPoint, string userName = null, string password = null, string formsAuthenticationLoginPage = null)
            {
                WebClient service = null;

                if (IPendPoint == null)
                {
                    throw new ArgumentNullException("IPendPoint");
                }

                // A non-empty login page selects CookieWebClient over a plain WebClient.
                if (!string.IsNullOrEmpty(formsAuthenticationLoginPage))
                {
                    service = new CookieWebClient();
                }
                else
                {
                    service = new WebClient();
                }

                service.BaseAddress = IPendPoint.AbsoluteUri;

                // A non-null userName sets a NetworkCredential and, when a login page is given,
                // posts username and password form fields to that page resolved against the
                // endpoint; an endpoint ending in /app/ with login gives .../app/login. A null
                // userName uses the process's default credentials and skips the login post.
                if (userName != null)
                {
                    service.Credentials = new NetworkCredential(userName, password);

                    if (!string.IsNullOrEmpty(formsAuthenticationLoginPage))
                    {
                        var collection = new NameValueCollection() { { "username", userName }, { "password", password } };
                        service.UploadValues(new Uri(IPendPoint, formsAuthenticationLoginPage), collection);
                    }
                }
                else
                {
                    service.Credentials = CredentialCache.DefaultCredentials;
                }

                var serviceWrapper = new WebClientService(service);

                // ServicePointManager is process-wide, so each call adds another handler that
                // applies to every HTTPS request in the process; the handler accepts a certificate
                // only when there are no policy errors.
                ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };

                return serviceWrapper;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && !IsDisposed)
                {
                    base.Dispose(disposing);

                    if (client != null && !IsDisposed)
                    {
                        client.Dispose();
                    }
                }
            }
        }
    }
