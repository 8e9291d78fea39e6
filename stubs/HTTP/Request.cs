// Stand-in for UnityHTTP's HTTP.Request and HTTP.Response: one HTTP call made through .NET's HttpClient on a worker task, to loopback servers only.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
    public class Request
    {
        private static readonly HttpClient Client =
            new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(10) };

        private readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public string method;
        public Uri uri;
        public byte[] bytes;
        public bool useCache;
        public Response response;
        public Exception exception;
        public volatile bool isDone;

        public Request(string method, string uri)
        {
            this.method = method;
            this.uri = new Uri(uri);
            SetHeader("Accept-Encoding", "gzip");
        }

        public bool Success
        {
            get { return exception == null && response != null && (response.status / 100 == 2 || response.status == 304); }
        }

        public void SetHeader(string name, string value)
        {
            headers[name] = new List<string> { value };
        }

        public void AddHeader(string name, string value)
        {
            List<string> values;
            if (!headers.TryGetValue(name, out values))
                headers[name] = values = new List<string>();
            values.Add(value);
        }

        // The game keeps its own ETag files (WWWClient), so there is nothing to store here.
        public static void SaveETags() { }

        public Task Send()
        {
            isDone = false;
            return Task.Run(async () =>
            {
                try
                {
                    // This machine has no network but its own: only loopback servers (the game's server stand-in) are asked.
                    if (!uri.IsLoopback)
                        throw new HttpRequestException("no network here: " + uri.Host);
                    var message = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (bytes != null)
                        message.Content = new ByteArrayContent(bytes);
                    foreach (var header in headers)
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);

                    using (var answer = await Client.SendAsync(message))
                        response = await Response.Read(answer);
                }
                catch (Exception e)
                {
                    exception = e;
                    response = new Response { message = e.Message };
                }
                isDone = true;
            });
        }
    }

    public class Response
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public int status;
        public string message;
        public byte[] bytes = new byte[0];
        public float CompressionRatio = 1f;

        public string Text
        {
            get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); }
        }

        public string GetHeader(string name)
        {
            string value;
            return headers.TryGetValue(name, out value) ? value : string.Empty;
        }

        internal static async Task<Response> Read(HttpResponseMessage answer)
        {
            var r = new Response { status = (int)answer.StatusCode, message = answer.ReasonPhrase };
            foreach (var header in answer.Headers)
                r.headers[header.Key] = string.Join(", ", header.Value);
            foreach (var header in answer.Content.Headers)
                r.headers[header.Key] = string.Join(", ", header.Value);

            var raw = await answer.Content.ReadAsByteArrayAsync();
            r.bytes = raw;
            if (answer.Content.Headers.ContentEncoding.Contains("gzip"))
            {
                using (var gzip = new GZipStream(new MemoryStream(raw), CompressionMode.Decompress))
                using (var plain = new MemoryStream())
                {
                    gzip.CopyTo(plain);
                    r.bytes = plain.ToArray();
                }
                if (r.bytes.Length > 0)
                    r.CompressionRatio = (float)raw.Length / r.bytes.Length;
            }
            return r;
        }
    }
}
