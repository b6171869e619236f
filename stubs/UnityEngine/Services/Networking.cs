// Stand-in for UnityEngine.Networking.UnityWebRequest (GetAssetBundle), DownloadHandlerAssetBundle and UnityEngine.AssetBundle: a real GET whose reply becomes a bundle without art.
using System;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile WebReply reply;
        UnityWebRequestAsyncOperation operation;
        uint bundleVersion;

        public string url { get; set; }
        public string method { get; set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        /// <summary>
        /// The crc argument is ignored in this stub, whereas Unity checks a nonzero CRC against the
        /// downloaded bundle and fails the request on a mismatch.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.bundleVersion = version;
            return request;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                return operation;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            WebTransport.Send(url, null, null, cancel.Token, r =>
            {
                if (r.error == null)
                    Caching.MarkCached(url, bundleVersion);
                else if (r.status >= 400)
                    r.error = r.headers["STATUS"];
                reply = r;
                operation.progress = 1f;
                operation.isDone = true;
            });
            return operation;
        }

        public bool isDone { get { return reply != null; } }
        /// <summary>
        /// Jumps from 0 to 1 when the reply arrives, unlike Unity, which reports partial progress
        /// while bytes come in.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? reply.error : null; } }
        public long responseCode { get { return isDone ? reply.status : 0; } }
        internal byte[] data { get { return isDone ? reply.bytes : null; } }

        public void Dispose() { if (!isDone) cancel.Cancel(); }
    }

    public sealed class DownloadHandlerAssetBundle
    {
        // The bundle made from a finished, error-free request; null otherwise.
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (!www.isDone || www.error != null)
                return null;
            string path = new Uri(www.url).AbsolutePath.TrimEnd('/');
            return new AssetBundle { name = path.Substring(path.LastIndexOf('/') + 1) };
        }
    }
}

namespace UnityEngine
{
    // Holds no art: each asset is what Resources.Load gives for its name (a host-registered object, else a blank of the asked type).
    public class AssetBundle : Object
    {
        bool unloaded;

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name, Type type) { return unloaded ? null : Resources.Load(name, type); }

        public void Unload(bool unloadAllLoadedObjects) { unloaded = true; }
    }
}
