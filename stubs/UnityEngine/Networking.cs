// Stand-in for Unity's web requests: WWWForm, UnityEngine.Networking.UnityWebRequest (a
// urlencoded POST or a GET over real HTTP) and WWW (an image download), finishing on a background
// task while the coroutine that yields them waits.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    internal static class Http
    {
        /// <summary>
        /// This stub gives every request a 30-second timeout through the shared client; Unity's
        /// UnityWebRequest has no timeout by default.
        /// </summary>
        internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    }

    /// <summary>Downloads an image; texture is a blank texture of the image's size.</summary>
    public class WWW : CustomYieldInstruction
    {
        private volatile bool done;
        private byte[] bytes;
        public string error { get; private set; }
        public override bool keepWaiting { get { return !done; } }

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await Http.client.GetAsync(url);
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                done = true;
            });
        }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(8, 8);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        /// <summary>Takes the PNG's width and height from its header; nothing else is decoded.</summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            // Only a PNG header gives a size here, so a JPEG download leaves the 8 by 8 texture;
            // Unity's LoadImageIntoTexture also decodes JPEG.
            if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return;
            tex.width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
            tex.height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private readonly string url, method;
        private readonly WWWForm form;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest() { }
        private UnityWebRequest(string url, string method, WWWForm form) { this.url = url; this.method = method; this.form = form; }

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, "POST", formData); }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = method == "POST"
                        ? await Http.client.PostAsync(url, new FormUrlEncodedContent(form.fields))
                        : await Http.client.GetAsync(url);
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
                }
                op.done = true;
            });
            return op;
        }

        public void Dispose() { }
    }
}
