// Stand-in for the Unity engine: WWW, an HTTP request sent for real with HttpClient (GET, or POST
// with a WWWForm or bytes and headers). A coroutine that yields it resumes once it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task task;
        volatile bool done;
        byte[] body = new byte[0];
        string failure;
        Dictionary<string, string> headersReceived = new Dictionary<string, string>();
        Texture2D tex;
        AssetBundle bundle;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null, false) { }

        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers, true) { }

        public WWW(string url, byte[] postData) : this(url, postData, null, true) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, true) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, bool post)
        {
            this.url = url;
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, url);
            }
            catch (Exception e)
            {
                failure = e.Message;
                done = true;
                task = Task.CompletedTask;
                return;
            }
            if (post)
            {
                ByteArrayContent content = new ByteArrayContent(postData ?? new byte[0]);
                string type = "application/x-www-form-urlencoded";
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) type = h.Value;
                content.Headers.TryAddWithoutValidation("Content-Type", type);
                request.Content = content;
            }
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                    if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            task = send(request);
        }

        async Task send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> h = new Dictionary<string, string>();
                    h["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var kv in response.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    foreach (var kv in response.Content.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    body = data;
                    headersReceived = h;
                    if ((int)response.StatusCode >= 400) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                failure = "Request aborted";
            }
            catch (Exception e)
            {
                failure = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                done = true;
            }
        }

        public override bool keepWaiting { get { return !done; } }

        public bool isDone { get { return done; } }

        /// <summary>
        /// Unity reports a fraction while the download runs; this stub gives only 0 until the
        /// request ends and 1 after.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }

        // null while loading and on success.
        public string error { get { return done ? failure : null; } }

        public byte[] bytes { get { return done ? body : new byte[0]; } }

        public string text
        {
            get
            {
                if (!done) return "";
                int skip = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(body, skip, body.Length - skip);
            }
        }

        public Dictionary<string, string> responseHeaders { get { return done ? headersReceived : new Dictionary<string, string>(); } }

        // A blank texture of the image's size (8 x 8 when what came is not a PNG or JPEG).
        public Texture2D texture
        {
            get
            {
                // Unity makes a new Texture2D on each read; this stub keeps the first one, so a
                // read before the request is done leaves the blank 8 x 8 texture from then on.
                if (tex == null)
                {
                    tex = new Texture2D(8, 8);
                    if (done) tex.LoadImage(body);
                }
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && done && failure == null) bundle = AssetBundle.LoadFromMemory(body);
                return bundle;
            }
        }

        public void Dispose()
        {
            if (!done) cancel.Cancel();
        }
    }
}
