/*
 * Tests NotificationManager's synchronous and asynchronous senders by reading, through reflection,
 * private fields of the WatchdogService each sender hands to the caller's action. Both senders are
 * expected to build the service from only the URL's scheme and host, and to take the account from
 * the program's configuration file. A malformed URL must throw to the caller, while an exception
 * raised inside the action must be written to the console and not rethrown. The asynchronous
 * sender runs its action later, so its tests wait on a completion source, or poll the captured
 * output with a five second limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service;
using Xunit;

namespace Watchdog.Tests
{
    public class NotificationTests
    {
        /// <summary>
        /// Reads a private instance field by name; if the field is renamed, GetField returns null
        /// and the test fails with a NullReferenceException.
        /// </summary>
        static object Field(WatchdogService service, string name)
        {
            return typeof(WatchdogService).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
        }

        static string HostOf(WatchdogService service)
        {
            return ((Uri)Field(service, "hostUrl")).AbsoluteUri;
        }

        [Fact]
        public async Task SendAndSendAsync_HandTheActionAServiceForTheUrlsSchemeAndHost()
        {
            string host = null;
            // The asynchronous action may run on another thread, so its result comes back through
            // a completion source and not a plain local.
            var asyncHost = new TaskCompletionSource<string>();

            NotificationManager.SendNotificationMessage("http://Camera.Example:8080/notify?x=1", s =>
            {
                host = HostOf(s);
                return null;
            });
            NotificationManager.SendAsyncNotificationMessage("https://camera.example:8443/notify", s =>
            {
                asyncHost.SetResult(HostOf(s));
                return null;
            });

            Assert.Equal("http://camera.example/", host);
            // WhenAny returns the delay task if the action has not run within five seconds, so the
            // test fails instead of hanging.
            Assert.Same(asyncHost.Task, await Task.WhenAny(asyncHost.Task, Task.Delay(5000)));
            Assert.Equal("https://camera.example/", await asyncHost.Task);
        }

        [Fact]
        public void Send_ConnectsWithTheAccountOfTheProgramsConfiguration()
        {
            // A domain of its own reads the test assembly's App.config as the program's configuration.
            string assembly = typeof(ConfiguredSend).Assembly.Location;
            // ApplicationBase lets the new domain load the test assembly and its references from
            // the same folder the test runs from.
            var domain = AppDomain.CreateDomain("configured", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(assembly), ConfigurationFile = assembly + ".config" });
            try
            {
                var send = (ConfiguredSend)domain.CreateInstanceAndUnwrap(typeof(ConfiguredSend).Assembly.FullName, typeof(ConfiguredSend).FullName);

                Assert.Equal("notifier:secret", send.Account("http://camera.example"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Derives from MarshalByRefObject, so CreateInstanceAndUnwrap returns a proxy and Account
        /// runs inside the configured domain, where the send sees that domain's configuration file.
        /// </summary>
        public sealed class ConfiguredSend : MarshalByRefObject
        {
            public string Account(string url)
            {
                string account = null;
                NotificationManager.SendNotificationMessage(url, s =>
                {
                    // Joins the service's private userName and password fields with a colon, so
                    // one string can be compared with the expected account.
                    account = Field(s, "userName") + ":" + Field(s, "password");
                    return null;
                });
                return account;
            }
        }

        [Fact]
        public void InvalidUrl_ThrowsToTheCaller()
        {
            Func<WatchdogService, HttpWebResponse> action = s => null;

            Assert.Throws<UriFormatException>(() => NotificationManager.SendNotificationMessage("no scheme here", action));
            Assert.Throws<UriFormatException>(() => NotificationManager.SendAsyncNotificationMessage("no scheme here", action));
        }

        [Fact]
        public void ExceptionInTheAction_IsLoggedNotThrown()
        {
            var output = new StringWriter();
            var synchronizedOutput = TextWriter.Synchronized(output);
            // Locks the same object the synchronized wrapper locks on, so a read never overlaps a
            // write from the asynchronous sender's thread.
            string Captured() { lock (synchronizedOutput) return output.ToString(); }
            var original = Console.Out;
            Console.SetOut(synchronizedOutput);
            try
            {
                NotificationManager.SendNotificationMessage("http://camera.example", s => throw new InvalidOperationException("sync boom"));
                NotificationManager.SendAsyncNotificationMessage("http://camera.example", s => throw new InvalidOperationException("async boom"));

                var watch = Stopwatch.StartNew();
                // Polls every 20 ms for up to five seconds, because the asynchronous failure is
                // logged on another thread at an unknown time.
                while (!Captured().Contains("async boom") && watch.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(20);
                }
            }
            finally
            {
                // Console.Out is process-wide, so it is restored even when a send throws;
                // otherwise other tests would keep writing into this test's writer.
                Console.SetOut(original);
            }

            Assert.Contains("Error: System.InvalidOperationException: sync boom", Captured());
            Assert.Contains("Error: System.InvalidOperationException: async boom", Captured());
        }
    }
}
