// Stands in for UnityEngine.WWW: reads file paths, and fetches http only from 127.0.0.1.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task<byte[]> fetch;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
            {
                string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                if (File.Exists(path)) data = File.ReadAllBytes(path);
                else failure = "Couldn't open file " + path;
            }
            else if (uri.Host != "127.0.0.1")
                failure = "Cannot connect to destination host " + uri.Host + " (only 127.0.0.1 is reachable here)";
            else
                fetch = client.GetByteArrayAsync(uri);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get
            {
                if (fetch == null || data != null || failure != null) return true;
                if (!fetch.IsCompleted) return false;
                if (fetch.IsFaulted || fetch.IsCanceled)
                    failure = fetch.Exception == null ? "canceled" : fetch.Exception.GetBaseException().Message;
                else data = fetch.Result;
                return true;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
        // A new texture of the downloaded image (2x2 when the bytes are no image), as the engine gives it.
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                t.LoadImage(bytes);
                return t;
            }
        }

        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return new StreamReader(new MemoryStream(bytes), true).ReadToEnd(); } }

        /// <summary>
        /// This does nothing here. Unity's aborts a running download and frees it.
        /// </summary>
        public void Dispose() { }
    }
}
