/*
 * Sends a notification through WatchdogService to the host of a given URL, using the account from
 * application settings. Both methods reduce the URL to scheme and host, so any port or path in it
 * is dropped, then open a service and hand it to the caller's delegate, which makes the actual
 * request. SendAsyncNotificationMessage runs that work on a thread-pool task and returns at once,
 * while SendNotificationMessage blocks until it finishes. Exceptions raised during the send are
 * written to the default log.
 */
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service;
using SoftwareHouse.CrossFire.Common.Core;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    public static class NotificationManager
    {
        /// <summary>
        /// The account the service connects with: the NotificationUserName and NotificationPassword
        /// settings of the program's configuration, admin and admin when they are not set.
        /// </summary>
        private static string UserName => ConfigurationManager.AppSettings["NotificationUserName"] ?? "admin";

        /// <summary>
        /// Read anew on each access, like UserName.
        /// </summary>
        private static string Password => ConfigurationManager.AppSettings["NotificationPassword"] ?? "admin";

        public static void SendAsyncNotificationMessage(string url, Func<WatchdogService, HttpWebResponse> sendMessageAction)
        {
            // Parsed on the caller's thread, outside the try, so a malformed url throws
            // UriFormatException to the caller rather than being logged.
            Uri baseUrl = new Uri(url);

            string fullHostUrl = baseUrl.DnsSafeHost;
            if (!fullHostUrl.Contains("://"))
            {
                fullHostUrl = baseUrl.Scheme + "://" + fullHostUrl;
            }

            // The task is neither returned nor awaited, so the caller cannot observe completion;
            // errors surface only in the log.
            Task.Run(() =>
            {
                try
                {
                    using (WatchdogService service = new WatchdogService(new Uri(fullHostUrl), UserName, Password, 80, -1))
                    {
                        // The delegate performs the request; a null response passes the check
                        // below without effect.
                        HttpWebResponse response = sendMessageAction(service);
                        if (response != null && response.StatusCode != HttpStatusCode.OK)
                        {
                            string message = $"Send notification error(response code: {response.StatusCode.ToString()})";
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.WriteToDefaultLog(ex.ToString(), EventLogEntryType.Error);
                }
            });
        }

        public static void SendNotificationMessage(string url, Func<WatchdogService, HttpWebResponse> sendMessageAction)
        {
            // Same host reduction as the async variant, including the caller-side
            // UriFormatException for a malformed url.
            Uri baseUrl = new Uri(url);

            string fullHostUrl = baseUrl.DnsSafeHost;
            if (!fullHostUrl.Contains("://"))
            {
                fullHostUrl = baseUrl.Scheme + "://" + fullHostUrl;
            }

            try
            {
                // Connects with the configured notification account rather than the server's one.
                using (WatchdogService service = new WatchdogService(new Uri(fullHostUrl), UserName, Password, 80, -1))
                {
                    // Runs synchronously on the caller's thread, so this method returns only after
                    // the delegate does.
                    HttpWebResponse response = sendMessageAction(service);
                    if (response != null && response.StatusCode != HttpStatusCode.OK)
                    {
                        string message = $"Send notification error(response code: {response.StatusCode.ToString()})";
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service constructor or the delegate are logged here and not
                // rethrown.
                ErrorLogger.WriteToDefaultLog(ex.ToString(), EventLogEntryType.Error);
            }


        }

    }
}
