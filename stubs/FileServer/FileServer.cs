// Stand-in for the game's file server (server config, version records, patch files), built into the tests only.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Game.Tests
{
    // A static file server on 127.0.0.1 at a free port: GET /<path> answers the file under its
    // folder (the query, a time stamp, is ignored), else 404.
    public sealed class FileServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        public FileServer(string folder)
        {
            this.folder = folder;
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string path = Path.Combine(folder, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath.TrimStart('/')));
                if (File.Exists(path))
                {
                    byte[] data = File.ReadAllBytes(path);
                    ctx.Response.ContentLength64 = data.Length;
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                }
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
