// Stand-in for UnityEngine.WWW, WWWForm and Ping (Unity engine): a synchronous HTTP request done in the constructor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public string url { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        // The request finished inside the constructor, so it is always done.
        public bool isDone => true;
        public float progress => 1f;
        public float uploadProgress => 1f;
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Each read runs LoadImage on the body, so the new texture takes only the size from the
        /// image header and no decoded pixels, unlike Unity's decoded texture.
        /// </summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = http.Send(req);
                using var body = new MemoryStream();
                resp.Content.ReadAsStream().CopyTo(body);
                bytes = body.ToArray();
                responseHeaders["STATUS"] = $"HTTP/{resp.Version} {(int)resp.StatusCode} {resp.ReasonPhrase}";
                foreach (var h in resp.Headers.Concat(resp.Content.Headers))
                    responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                if (!resp.IsSuccessStatusCode) error = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            }
            catch (Exception e)
            {
                error = e is OperationCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so this is a plain download every time;
        /// Unity keeps a versioned cache.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
        public void Dispose() { }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
    }

    // Nothing remote is pinged: only the local host answers (time 0); anything else completes with -1.
    public sealed class Ping
    {
        public string ip { get; }
        public int time { get; }
        public bool isDone => true;
        public Ping(string address) { ip = address; time = address == "127.0.0.1" || address == "localhost" ? 0 : -1; }
        public void DestroyPing() { }
    }
}
