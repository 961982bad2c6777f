// Part of the stand-in for the Unity engine: WWW, a real HTTP GET (HttpClient) that a coroutine can wait for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Starts an HTTP GET on construction, filling bytes, headers and error when done.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        byte[] data = new byte[0];
        Texture2D tex;

        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public string error { get; private set; }

        public WWW(string url) { task = Fetch(url); }

        async Task Fetch(string url)
        {
            try
            {
                using HttpResponseMessage r = await client.GetAsync(url);
                data = await r.Content.ReadAsByteArrayAsync();
                responseHeaders["STATUS"] = $"HTTP/{r.Version} {(int)r.StatusCode} {r.ReasonPhrase}";
                foreach (var h in r.Headers.Concat(r.Content.Headers)) responseHeaders[h.Key] = string.Join(", ", h.Value);
                if (!r.IsSuccessStatusCode) error = $"{(int)r.StatusCode} {r.ReasonPhrase}";
            }
            catch (Exception e) { error = e.Message; }
        }

        public bool isDone => task.IsCompleted;
        public byte[] bytes => data;
        public string text => Encoding.UTF8.GetString(data);

        public Texture2D texture
        {
            get
            {
                // Caches one texture, unlike Unity, which allocates a new one each read.
                if (tex == null) { tex = new Texture2D(0, 0); tex.LoadImage(data); }
                return tex;
            }
        }

        public void Dispose() { }
    }
}
