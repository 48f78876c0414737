// Stand-in for BestHTTP's HTTPManager: runs requests on HttpClient and hands their callbacks to the main thread from a hidden object's Update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        /// <summary>
        /// This is fixed at 20 seconds and private here, unlike BestHTTP, where
        /// HTTPManager.ConnectTimeout is a public setting with that default.
        /// </summary>
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);

        private static readonly object s_Lock = new object();
        private static readonly Queue<Action> s_MainThreadQueue = new Queue<Action>();
        private static readonly Dictionary<string, int> s_ActivePerServer = new Dictionary<string, int>();
        private static readonly List<HTTPRequest> s_Waiting = new List<HTTPRequest>();
        private static HttpClient s_Client;
        private static HTTPUpdateDelegator s_Delegator;

        static HTTPManager()
        {
            MaxConnectionPerServer = 4;
        }

        /// <summary>
        /// How many requests run at once to one host and port; the others wait their turn.
        /// </summary>
        public static byte MaxConnectionPerServer { get; set; }

        /// <summary>
        /// Makes sure the hidden object that calls OnUpdate every frame exists.
        /// </summary>
        public static void Setup()
        {
            if (s_Delegator == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Delegator = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        public static HTTPRequest SendRequest(HTTPRequest request)
        {
            Setup();
            request.State = HTTPRequestStates.Queued;
            lock (s_Lock)
            {
                s_Waiting.Add(request);
                StartWaiting();
            }
            return request;
        }

        /// <summary>
        /// Runs the callbacks that the transfers queued, in order. Called on the main thread each frame.
        /// </summary>
        public static void OnUpdate()
        {
            while (true)
            {
                Action action;
                lock (s_MainThreadQueue)
                {
                    if (s_MainThreadQueue.Count == 0)
                    {
                        return;
                    }
                    action = s_MainThreadQueue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void Post(Action action)
        {
            lock (s_MainThreadQueue)
            {
                s_MainThreadQueue.Enqueue(action);
            }
        }

        private static string ServerKey(HTTPRequest request)
        {
            return request.Uri.Scheme + "://" + request.Uri.Host + ":" + request.Uri.Port;
        }

        // Called under s_Lock: starts every waiting request whose server has a free slot.
        private static void StartWaiting()
        {
            for (int i = 0; i < s_Waiting.Count; )
            {
                HTTPRequest request = s_Waiting[i];
                string key = ServerKey(request);
                int active;
                s_ActivePerServer.TryGetValue(key, out active);
                if (active >= Math.Max(1, (int)MaxConnectionPerServer))
                {
                    i++;
                    continue;
                }
                s_ActivePerServer[key] = active + 1;
                s_Waiting.RemoveAt(i);
                Task.Run(() => Run(request, key));
            }
        }

        private static HttpClient Client
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Client == null)
                    {
                        SocketsHttpHandler handler = new SocketsHttpHandler();
                        handler.AllowAutoRedirect = true;
                        // Cookies are neither sent nor stored here, unlike BestHTTP, which keeps
                        // cookies for its requests by default.
                        handler.UseCookies = false;
                        handler.ConnectCallback = ConnectAsync;
                        s_Client = new HttpClient(handler);
                        // With no client-wide limit, request.Timeout below only bounds the wait
                        // for the response headers. In BestHTTP it bounds the whole request after
                        // connecting, so here a body that arrives slowly is never timed out.
                        s_Client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                    }
                    return s_Client;
                }
            }
        }

        // A connect that gives up after ConnectTimeout with a TimeoutException, so it can be told apart.
        private static async ValueTask<Stream> ConnectAsync(SocketsHttpConnectionContext context, CancellationToken token)
        {
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            socket.NoDelay = true;
            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                timeout.CancelAfter(ConnectTimeout);
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, timeout.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    socket.Dispose();
                    if (token.IsCancellationRequested)
                    {
                        throw;
                    }
                    throw new TimeoutException("Connecting to " + context.DnsEndPoint + " timed out");
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            }
            return new NetworkStream(socket, true);
        }

        private static async Task Run(HTTPRequest request, string key)
        {
            HTTPRequestStates finalState = HTTPRequestStates.Finished;
            Exception error = null;
            HTTPResponse response = null;
            bool streamingFinished = false;
            CancellationToken abort = request.Cancellation.Token;
            try
            {
                Post(() => request.State = HTTPRequestStates.Processing);
                using (HttpRequestMessage message = new HttpRequestMessage(ToHttpMethod(request.MethodType), request.Uri))
                {
                    foreach (KeyValuePair<string, string> header in request.Headers)
                    {
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }

                    HttpResponseMessage httpResponse;
                    using (CancellationTokenSource headerTimeout = CancellationTokenSource.CreateLinkedTokenSource(abort))
                    {
                        headerTimeout.CancelAfter(request.Timeout);
                        try
                        {
                            httpResponse = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, headerTimeout.Token).ConfigureAwait(false);
                        }
                        catch (OperationCanceledException) when (!abort.IsCancellationRequested)
                        {
                            throw new TimeoutException("No response within " + request.Timeout);
                        }
                    }

                    using (httpResponse)
                    {
                        int status = (int)httpResponse.StatusCode;
                        bool streamed = request.UseStreaming && status >= 200 && status < 300;
                        response = new HTTPResponse(status, httpResponse.ReasonPhrase ?? string.Empty, streamed);
                        using (Stream body = await httpResponse.Content.ReadAsStreamAsync(abort).ConfigureAwait(false))
                        {
                            if (streamed)
                            {
                                await ReadStreamed(request, response, body, abort).ConfigureAwait(false);
                                streamingFinished = true;
                            }
                            else
                            {
                                MemoryStream all = new MemoryStream();
                                await body.CopyToAsync(all, abort).ConfigureAwait(false);
                                response.Data = all.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = e;
                if (abort.IsCancellationRequested)
                {
                    finalState = HTTPRequestStates.Aborted;
                }
                else if (e is TimeoutException)
                {
                    finalState = HTTPRequestStates.TimedOut;
                }
                else if (e.InnerException is TimeoutException)
                {
                    finalState = HTTPRequestStates.ConnectionTimedOut;
                }
                else
                {
                    finalState = HTTPRequestStates.Error;
                }
            }
            finally
            {
                lock (s_Lock)
                {
                    s_ActivePerServer[key] = s_ActivePerServer[key] - 1;
                    StartWaiting();
                }
            }

            Post(() =>
            {
                request.State = finalState;
                if (finalState == HTTPRequestStates.Finished)
                {
                    response.IsStreamingFinished = streamingFinished;
                    request.Response = response;
                }
                else
                {
                    request.Exception = error;
                    response = null;
                }
                if (request.Callback != null)
                {
                    request.Callback(request, response);
                }
            });
        }

        // Reads the body into fragments of StreamFragmentSize and queues a Processing callback for each.
        private static async Task ReadStreamed(HTTPRequest request, HTTPResponse response, Stream body, CancellationToken abort)
        {
            int size = Math.Max(1, request.StreamFragmentSize);
            byte[] fragment = new byte[size];
            int filled = 0;
            while (true)
            {
                int n = await body.ReadAsync(fragment, filled, size - filled, abort).ConfigureAwait(false);
                if (n <= 0)
                {
                    break;
                }
                filled += n;
                if (filled == size)
                {
                    response.AddStreamedFragment(fragment);
                    PostFragments(request, response);
                    fragment = new byte[size];
                    filled = 0;
                }
            }
            if (filled > 0)
            {
                byte[] last = new byte[filled];
                Buffer.BlockCopy(fragment, 0, last, 0, filled);
                response.AddStreamedFragment(last);
            }
        }

        private static void PostFragments(HTTPRequest request, HTTPResponse response)
        {
            Post(() =>
            {
                // Fragments already taken by an earlier callback leave nothing to report.
                if (request.State != HTTPRequestStates.Processing || !response.HasStreamedFragments())
                {
                    return;
                }
                request.Response = response;
                if (request.Callback != null)
                {
                    request.Callback(request, response);
                }
            });
        }

        private static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                case HTTPMethods.Merge: return new HttpMethod("MERGE");
                default: return HttpMethod.Get;
            }
        }
    }

    /// <summary>
    /// The hidden object's script: calls HTTPManager.OnUpdate each frame.
    /// </summary>
    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
