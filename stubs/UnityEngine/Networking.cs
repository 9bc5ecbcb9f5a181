// Part of the stand-in for the Unity engine: UnityWebRequest, a real download on HttpClient in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly string url;
        long received;
        UnityWebRequestAsyncOperation operation;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => operation is not null && operation.done;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);
        public string error { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation is not null) return operation;
            operation = new UnityWebRequestAsyncOperation();
            Task.Run(Download);
            return operation;
        }

        async Task Download()
        {
            var buffer = new MemoryStream();
            try
            {
                using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                using var stream = await response.Content.ReadAsStreamAsync();
                var chunk = new byte[81920];
                int n;
                while ((n = await stream.ReadAsync(chunk)) > 0)
                {
                    buffer.Write(chunk, 0, n);
                    Interlocked.Add(ref received, n);
                }
            }
            catch (Exception e) { error = e.Message; }
            if (downloadHandler is not null) downloadHandler.bytes = buffer.ToArray();
            operation.done = true;
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where it frees the request's resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        internal volatile byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes is null ? null : Encoding.UTF8.GetString(bytes);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }
}
