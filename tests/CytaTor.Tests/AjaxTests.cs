/*
 * Runs AjaxBuddy's Get overloads and the FromJSON extensions against a local HttpListener that
 * answers one request with a fixed status and body. Each Get test waits up to five seconds on a
 * TaskCompletionSource that a callback completes. It then checks the deserialized Reply, the state
 * handed back and the path and query the listener recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CytaTor.Ajax;
using Xunit;

namespace CytaTor.Tests
{
    public class Reply
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// Answers one request on 127.0.0.1 at a free port and records its path and query.
    /// </summary>
    sealed class JsonListener : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly Uri Address;
        public string RawUrl;

        public JsonListener(int status, string body)
        {
            // Binding to port 0 lets the operating system pick a free port, and the probe is
            // stopped at once so that the HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/");
            probe.Stop();
            listener.Prefixes.Add(Address.AbsoluteUri);
            listener.Start();
            // Only one context is awaited, so a second request to this listener gets no answer.
            // RawUrl is written before the response is closed.
            listener.GetContextAsync().ContinueWith(t =>
            {
                RawUrl = t.Result.Request.RawUrl;
                t.Result.Response.StatusCode = status;
                t.Result.Response.Close(Encoding.UTF8.GetBytes(body), false);
            });
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class AjaxTests
    {
        const string Json = "{\"Name\":\"n\",\"Count\":3}";
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        [Fact]
        public void GetHandsTypedReplyAndStateToCallback()
        {
            using (var server = new JsonListener(200, Json))
            {
                var done = new TaskCompletionSource<Tuple<Reply, object>>();
                var parameters = new Dictionary<string, string> { { "q", "a b" } };

                // The base URI carries "old=1", yet the test expects the request to be
                // "/data?q=a+b". The passed parameters replace the existing query, and the space
                // goes out as '+'.
                new AjaxBuddy().Get<Reply>(new Uri(server.Address, "data?old=1"), parameters, (r, s) => done.SetResult(Tuple.Create(r, s)), "state");

                Assert.True(done.Task.Wait(Wait));
                Assert.Equal("n", done.Task.Result.Item1.Name);
                Assert.Equal(3, done.Task.Result.Item1.Count);
                Assert.Equal("state", done.Task.Result.Item2);
                Assert.Equal("/data?q=a+b", server.RawUrl);
            }
        }

        [Fact]
        public void GetWithOptionsAndNullParametersKeepsTheQuery()
        {
            using (var server = new JsonListener(200, Json))
            {
                var done = new TaskCompletionSource<object>();
                var options = new AjaxOptions<Reply> { Callback = (r, s) => done.SetResult(s), State = 7 };

                // With null parameters, the query already on the URI ("?keep=1") is sent
                // unchanged.
                new AjaxBuddy().Get(new Uri(server.Address, "data?keep=1"), null, options);

                Assert.True(done.Task.Wait(Wait));
                Assert.Equal(7, done.Task.Result);
                Assert.Equal("/data?keep=1", server.RawUrl);
            }
        }

        [Fact]
        public void GetHandsErrorAndStateToFailureOnly()
        {
            // A 404 reply is expected to reach the failure callback as a WebException whose
            // Response holds the status, and the success callback must not run.
            using (var server = new JsonListener(404, "{}"))
            {
                var done = new TaskCompletionSource<Tuple<Exception, object>>();
                var succeeded = false;

                new AjaxBuddy().Get<Reply>(server.Address, null, (r, s) => succeeded = true, (e, s) => done.SetResult(Tuple.Create(e, s)), "state");

                Assert.True(done.Task.Wait(Wait));
                var error = Assert.IsType<WebException>(done.Task.Result.Item1);
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
                Assert.Equal("state", done.Task.Result.Item2);
                Assert.False(succeeded);
            }

            // A 200 reply with a body that is not JSON also goes to the failure callback, this
            // time as the parser's JsonReaderException.
            using (var server = new JsonListener(200, "not json"))
            {
                var done = new TaskCompletionSource<Exception>();

                new AjaxBuddy().Get<Reply>(server.Address, null, (r, s) => { }, (e, s) => done.SetResult(e), null);

                Assert.True(done.Task.Wait(Wait));
                Assert.IsType<Newtonsoft.Json.JsonReaderException>(done.Task.Result);
            }
        }

        [Fact]
        public void FromJSONReadsStringsAndStreams()
        {
            Func<MemoryStream> jsonStream = () => new MemoryStream(Encoding.UTF8.GetBytes(Json));
            var stream = jsonStream();

            Assert.Equal(3, Json.FromJSON<Reply>().Count);
            Assert.Equal("n", stream.FromJSON<Reply>(typeof(Reply)).Name);
            // The stream overload leaves the stream closed after reading it.
            Assert.False(stream.CanRead);
            Assert.IsType<Reply>(jsonStream().FromJSON(typeof(Reply)));
            // Deserializing as Reply and then asking for string is expected to fail the cast
            // rather than return null.
            Assert.Throws<InvalidCastException>(() => jsonStream().FromJSON<string>(typeof(Reply)));
        }
    }
}
