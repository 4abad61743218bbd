// Stand-in for the Unity engine's WWW: a real HTTP GET through System.Net.Http (which honours the http_proxy
// setting); a coroutine that yields it resumes when the reply is in.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        internal static int inFlight;
        volatile bool done;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url) => Get(url);

        async void Get(string url)
        {
            System.Threading.Interlocked.Increment(ref inFlight);
            try
            {
                using (var reply = await client.GetAsync(url).ConfigureAwait(false))
                {
                    body = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!reply.IsSuccessStatusCode) failure = $"{(int)reply.StatusCode} {reply.ReasonPhrase}";
                }
            }
            catch (Exception e) { failure = e.GetBaseException().Message; }
            finally { done = true; System.Threading.Interlocked.Decrement(ref inFlight); }
        }

        public bool isDone => done;
        public string error => done ? failure : null;
        public string text => done ? Encoding.UTF8.GetString(body) : "";
        public override bool keepWaiting => !done;
        public void Dispose() { }
    }
}
