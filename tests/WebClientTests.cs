/*
 * Tests WebClientService and WebClientRequest against a LoopbackPeer, an HTTP listener of the
 * test's own that records every request it gets. The tests check how paths resolve against the
 * base address and which Content-Type, User-Agent and extra headers go out. They also check that
 * ProcessRequestCompleted fires for plain and async calls, and that a service made with a login
 * page posts the login form once and then sends its cookie. LoopbackPeer picks a free port, serves
 * on a background thread and hands out copies of its records, so reading them never races the
 * thread adding to them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service.Web;
using Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Web;
using Xunit;

namespace Watchdog.Tests
{
    public class WebClientTests
    {
        [Theory]
        [InlineData(WebContentType.Default, "application/x-www-form-urlencoded;charset=us-ascii")]
        [InlineData(WebContentType.Json, "application/json")]
        [InlineData(WebContentType.Deflate, "gzip, deflate")]
        public void GetAndPost_SendTheContentTypeAndExtraHeaders(WebContentType type, string contentType)
        {
            using (var peer = new LoopbackPeer((hit, response) => "reply to " + hit.Method))
            using (var service = WebClientService.CreateService(new Uri(peer.Url, "api/"), "user", "secret"))
            {
                // The base address ends in a slash, so relative paths such as items?a=1 resolve
                // under /api/.
                var request = new WebClientRequest(service);
                var completed = new List<byte[]>();
                // The event carries the reply bytes, so the list ends up holding what both calls
                // returned, in call order.
                request.ProcessRequestCompleted += (s, e) => completed.Add(((EventArgs<byte[]>)e).Instance);
                // The header value is an int and must go out as its text, 42.
                var headers = new Dictionary<string, object> { { "X-Extra", 42 } };

                var got = request.GetRequest("items?a=1", type, headers);
                var posted = request.PostRequest("items", Encoding.ASCII.GetBytes("name=x"), type, headers, PostMethodType.POST);

                Assert.Equal("reply to GET", Encoding.ASCII.GetString(got));
                Assert.Equal("reply to POST", Encoding.ASCII.GetString(posted));
                Assert.Equal(new[] { got, posted }, completed);
                Assert.Equal(new[] { "GET /api/items?a=1", "POST /api/items" }, peer.Hits.Select(h => h.Method + " " + h.Path));
                Assert.Equal("name=x", Encoding.ASCII.GetString(peer.Hits[1].Body));
                foreach (var hit in peer.Hits)
                {
                    Assert.Equal(contentType, hit.Headers["Content-Type"]);
                    Assert.Equal("42", hit.Headers["X-Extra"]);
                    // Only Deflate adds a browser-style User-Agent, and the other types send none
                    // starting with Mozilla/5.0.
                    Assert.Equal(type == WebContentType.Deflate, (hit.Headers["User-Agent"] ?? "").StartsWith("Mozilla/5.0"));
                }
            }
        }

        [Fact]
        public void BaseAddressAndAsyncRequests_UseTheirVerbAndType_AndFailuresThrow()
        {
            using (var peer = new LoopbackPeer((hit, response) =>
            {
                // Any path ending in fail gets status 500, so one peer serves both the passing and
                // the failing calls.
                response.StatusCode = hit.Path.EndsWith("fail") ? 500 : 200;
                return hit.Method + " done";
            }))
            using (var service = WebClientService.CreateService(new Uri(peer.Url, "api/"), "user", "secret"))
            {
                var request = new WebClientRequest(service);
                var completed = new List<string>();
                var asyncDone = new ManualResetEventSlim();
                request.ProcessRequestCompleted += (s, e) =>
                {
                    completed.Add(Encoding.ASCII.GetString(((EventArgs<byte[]>)e).Instance));
                    asyncDone.Set();
                };

                // Overloads without a path go to the base address itself, and PostRequest without
                // a type sends the default form content type, as the expected hits show.
                request.GetRequest(WebContentType.Json);
                request.PostRequest(Encoding.ASCII.GetBytes("a=1"), PostMethodType.PUT);
                // The synchronous calls have already set the event, so it is cleared here so that
                // the wait below sees only the async completion.
                asyncDone.Reset();
                request.PostRequestAsync(Encoding.ASCII.GetBytes("{}"), WebContentType.Json, PostMethodType.POST);
                Assert.True(asyncDone.Wait(5000));
                // A failing synchronous call throws and raises no completion, since completed ends
                // up with only three entries.
                Assert.Throws<WebException>(() => request.GetRequest("fail", WebContentType.Default));

                Assert.Equal(new[] { "GET done", "PUT done", "POST done" }, completed);
                Assert.Equal(new[] { "GET /api/ application/json", "PUT /api/ application/x-www-form-urlencoded;charset=us-ascii", "POST /api/ application/json", "GET /api/fail application/x-www-form-urlencoded;charset=us-ascii" },
                    peer.Hits.Select(h => h.Method + " " + h.Path + " " + h.Headers["Content-Type"]));

                using (var failing = WebClientService.CreateService(new Uri(peer.Url, "api/fail"), "user", "secret"))
                {
                    var failed = new WebClientRequest(failing);
                    var failure = new ManualResetEventSlim();
                    failed.ProcessRequestCompleted += (s, e) => failure.Set();
                    // The async post to a failing address still raises ProcessRequestCompleted,
                    // which the wait below relies on.
                    failed.PostRequestAsync(Encoding.ASCII.GetBytes("{}"), PostMethodType.POST);
                    Assert.True(failure.Wait(5000));
                }
            }
        }

        [Fact]
        public void CreateService_WithLoginPage_PostsTheFormOnceAndKeepsItsCookie()
        {
            using (var peer = new LoopbackPeer((hit, response) =>
            {
                if (hit.Path == "/login")
                {
                    // Only the login reply sets the cookie, so a later request can carry it only
                    // if the service kept it.
                    response.AppendHeader("Set-Cookie", "session=abc; Path=/");
                }
                return "ok";
            }))
            using (var service = WebClientService.CreateService(peer.Url, "user", "p&ss", "login"))
            {
                var request = new WebClientRequest(service);
                request.GetRequest("data", WebContentType.Default);
                // Two requests show that the login is posted once, not before every request.
                request.GetRequest("data", WebContentType.Default);

                Assert.True(request.IsProcessRequestCompleted);
                Assert.Equal(new[] { "POST /login", "GET /data", "GET /data" }, peer.Hits.Select(h => h.Method + " " + h.Path));
                // The password is form-encoded, so its ampersand goes out as %26.
                Assert.Equal("username=user&password=p%26ss", Encoding.ASCII.GetString(peer.Hits[0].Body));
                Assert.Null(peer.Hits[0].Headers["Cookie"]);
                Assert.All(peer.Hits.Skip(1), h => Assert.Equal("session=abc", h.Headers["Cookie"]));
            }
        }
    }

    /// <summary>
    /// A small HTTP peer of the test's own on a free loopback port: records every request and
    /// answers with what the test's callback returns (the callback may set status and headers).
    /// </summary>
    internal sealed class LoopbackPeer : IDisposable
    {
        public sealed class Hit
        {
            public string Method;
            public string Path;
            public NameValueCollection Headers;
            public byte[] Body;
        }

        readonly HttpListener listener = new HttpListener();
        readonly List<Hit> hits = new List<Hit>();
        readonly Func<Hit, HttpListenerResponse, string> answer;

        public LoopbackPeer(Func<Hit, HttpListenerResponse, string> answer)
        {
            this.answer = answer;
            // The probe on port 0 finds a free port and is stopped before HttpListener takes that
            // port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = new Uri("http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/");
            probe.Stop();
            listener.Prefixes.Add(Url.AbsoluteUri);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public Uri Url { get; private set; }

        public IList<Hit> Hits
        {
            get
            {
                lock (hits)
                {
                    // Returns a copy taken under the lock, so the caller can enumerate it while
                    // Serve keeps adding.
                    return hits.ToList();
                }
            }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                try
                {
                    // GetContext blocks until a request arrives; once Dispose closes the listener,
                    // it throws, the catch swallows that and IsListening ends the loop.
                    var context = listener.GetContext();
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    // Headers are copied into a new collection so that they stay readable after
                    // the response is closed.
                    var hit = new Hit { Method = context.Request.HttpMethod, Path = context.Request.RawUrl, Headers = new NameValueCollection(context.Request.Headers), Body = body.ToArray() };
                    lock (hits)
                    {
                        // The hit is recorded before the callback runs, so it stays in Hits even
                        // if the callback throws.
                        hits.Add(hit);
                    }
                    var bytes = Encoding.ASCII.GetBytes(answer(hit, context.Response));
                    // The reply text is sent as ASCII, with its length set before the body is
                    // written.
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // Stopped, or the client went away.
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
