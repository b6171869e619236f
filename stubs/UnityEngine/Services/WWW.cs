// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through one shared HttpClient, run on the thread pool and polled through isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class WebReply
    {
        public byte[] bytes = new byte[0];
        public string error;
        public int status;
        public string reason = "";
        public Dictionary<string, string> headers = new Dictionary<string, string>();
    }

    internal static class WebTransport
    {
        static readonly HttpClient client = new HttpClient();

        // GET when body is null, else POST of body; url-encoded unless the headers name a Content-Type.
        public static void Send(string url, byte[] body, Dictionary<string, string> headers, CancellationToken token, Action<WebReply> done)
        {
            Task.Run(async () =>
            {
                WebReply reply = new WebReply();
                try
                {
                    var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
                    string contentType = "application/x-www-form-urlencoded";
                    if (headers != null)
                        foreach (var pair in headers)
                        {
                            if (string.Equals(pair.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                                contentType = pair.Value;
                            else
                                request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                        }
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request, token))
                    {
                        reply.bytes = await response.Content.ReadAsByteArrayAsync(token);
                        reply.status = (int)response.StatusCode;
                        reply.reason = response.ReasonPhrase ?? "";
                        reply.headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + reply.status + " " + reply.reason;
                        AddHeaders(reply.headers, response.Headers);
                        AddHeaders(reply.headers, response.Content.Headers);
                        if (reply.status >= 400)
                            reply.error = reply.status + " " + reply.reason;
                    }
                }
                catch (Exception e)
                {
                    reply.error = TransportError(e);
                }
                done(reply);
            });
        }

        static void AddHeaders(Dictionary<string, string> target, HttpHeaders source)
        {
            foreach (var header in source)
                target[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
        }

        static string TransportError(Exception e)
        {
            SocketException socket = e.InnerException as SocketException ?? e as SocketException;
            if (socket != null && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.NoData || socket.SocketErrorCode == SocketError.TryAgain))
                return "Cannot resolve destination host";
            if (socket != null)
                return "Cannot connect to destination host";
            if (e is TaskCanceledException || e is OperationCanceledException)
                return "Request timeout";
            return e.Message;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile WebReply reply;
        Texture2D _texture;

        public string url { get; private set; }

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            WebTransport.Send(url, postData, headers, cancel.Token, r => reply = r);
        }

        public bool isDone { get { return reply != null; } }
        /// <summary>
        /// Jumps from 0 to 1 when the reply arrives, unlike Unity, which reports partial progress
        /// during the download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? reply.error : null; } }
        public byte[] bytes { get { return isDone ? reply.bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? reply.headers : new Dictionary<string, string>(); } }

        // A blank texture of the image's size (read from a PNG header; other data gives 8x8).
        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    byte[] b = bytes;
                    bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                    // Only the width and height are read from the PNG header and the pixels stay
                    // blank, whereas Unity decodes the downloaded image data, JPEG included, into
                    // the texture.
                    _texture = png ? new Texture2D(ReadInt(b, 16), ReadInt(b, 20)) : new Texture2D(8, 8);
                    _texture.name = url;
                }
                return _texture;
            }
        }

        static int ReadInt(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        public void Dispose() { if (!isDone) cancel.Cancel(); }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
