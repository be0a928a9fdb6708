// Stand-in for UnityEngine.Networking: real HTTP through HttpClient. With WEB_STANDIN set, every request goes to that
// address with its own path and query, which points the app's fixed host names at the backend stand-in on this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Task task;
        public bool isDone => task == null || task.IsCompleted;
    }

    public class WWWForm
    {
        internal readonly List<(string name, string value)> fields = new();
        internal readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new();
        public void AddField(string fieldName, string value) => fields.Add((fieldName, value));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => files.Add((fieldName, contents, fileName, mimeType));
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] data;
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Every request times out after 30 seconds in this stub, whereas UnityWebRequest.timeout
        /// defaults to 0, which means no timeout.
        /// </summary>
        static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(30) };
        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        readonly Dictionary<string, string> headers = new();
        HttpContent content;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var multipart = new MultipartFormDataContent();
            foreach (var (name, value) in form.fields) multipart.Add(new StringContent(value), name);
            foreach (var (name, data, fileName, mimeType) in form.files)
            {
                var file = new ByteArrayContent(data);
                file.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
                multipart.Add(file, name, fileName);
            }
            HttpContent body = form.files.Count == 0 ? new FormUrlEncodedContent(form.fields.ConvertAll(f => new KeyValuePair<string, string>(f.name, f.value))) : multipart;
            return new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), content = body };
        }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public static string Redirect(string uri)
        {
            var standIn = Environment.GetEnvironmentVariable("WEB_STANDIN");
            if (string.IsNullOrEmpty(standIn) || !Uri.TryCreate(uri, UriKind.Absolute, out var u)) return uri;
            return standIn.TrimEnd('/') + u.PathAndQuery;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            op.task = Send();
            return op;
        }

        async Task Send()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), Redirect(url));
                if (content == null && uploadHandler != null)
                {
                    content = new ByteArrayContent(uploadHandler.data);
                    if (headers.TryGetValue("Content-Type", out var type)) content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
                }
                request.Content = content;
                foreach (var h in headers) if (h.Key != "Content-Type") request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var response = await client.SendAsync(request).ConfigureAwait(false);
                var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (downloadHandler != null) downloadHandler.bytes = bytes;
                if (response.IsSuccessStatusCode) result = Result.Success;
                else { result = Result.ProtocolError; error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}"; }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host: " + e.Message;
            }
        }

        public void Dispose() { }
    }
}
