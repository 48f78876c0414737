// Stand-in for UnityEngine.WWW: file:// URLs read the file, http(s):// go through HttpClient in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();

        readonly string m_Url;
        readonly ManualResetEventSlim m_DoneEvent = new ManualResetEventSlim(false);
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_IsDone;
        volatile float m_Progress;
        byte[] m_Bytes;
        string m_Error;
        AssetBundle m_AssetBundle;
        bool m_BundleTried;

        public WWW(string url)
        {
            m_Url = url;
            if (url == null)
            {
                Complete(new byte[0], "URL is null");
                return;
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                ReadFile(url);
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                Task.Run(() => Download(url));
            else
                Complete(new byte[0], "<url> malformed");
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so each call starts a fresh request,
        /// unlike Unity, which keeps the bundle in its disk cache under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        /// <summary>
        /// Neither version nor crc is used here, so a bundle is never checked against its CRC as
        /// Unity does.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

        void ReadFile(string url)
        {
            string path;
            try
            {
                path = new Uri(url).LocalPath;
            }
            catch (UriFormatException)
            {
                path = url.Substring("file://".Length);
            }
            try
            {
                Complete(File.ReadAllBytes(path), null);
            }
            catch (Exception)
            {
                Complete(new byte[0], "Couldn't open file " + path);
            }
        }

        async Task Download(string url)
        {
            try
            {
                using (HttpResponseMessage resp = await s_Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token).ConfigureAwait(false))
                {
                    long? length = resp.Content.Headers.ContentLength;
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        byte[] buffer = new byte[81920];
                        int n;
                        while ((n = await s.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token).ConfigureAwait(false)) > 0)
                        {
                            ms.Write(buffer, 0, n);
                            if (length.HasValue && length.Value > 0)
                                m_Progress = Math.Min(0.99f, (float)ms.Length / length.Value);
                        }
                    }
                    string error = resp.IsSuccessStatusCode ? null : (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    Complete(ms.ToArray(), error);
                }
            }
            catch (Exception e)
            {
                Complete(new byte[0], e.Message);
            }
        }

        void Complete(byte[] data, string error)
        {
            m_Bytes = data;
            m_Error = error;
            m_Progress = 1f;
            m_IsDone = true;
            m_DoneEvent.Set();
        }

        // Reading the result before the request is done waits for it, as Unity 4 did.
        void WaitDone()
        {
            if (!m_IsDone)
                m_DoneEvent.Wait();
        }

        public string url { get { return m_Url; } }

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_Progress; } }

        /// <summary>
        /// Only stored; it has no effect on the request here, whereas Unity uses it to set the
        /// priority of its background loading.
        /// </summary>
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        public string error
        {
            get { return m_IsDone ? m_Error : null; }
        }

        public byte[] bytes
        {
            get
            {
                WaitDone();
                return m_Bytes;
            }
        }

        public string text
        {
            get
            {
                WaitDone();
                return TextAsset.DecodeText(m_Bytes);
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                WaitDone();
                if (!m_BundleTried)
                {
                    m_BundleTried = true;
                    if (m_Error == null)
                        m_AssetBundle = AssetBundle.CreateFromMemoryImmediate(m_Bytes);
                }
                return m_AssetBundle;
            }
        }

        public void Dispose()
        {
            if (!m_IsDone)
                m_Cancel.Cancel();
        }
    }
}
