// Stand-in for BestHTTP's HTTPRequest and HTTPRequestStates: a request run by HTTPManager over HttpClient, streamed and ranged as called.
using System;
using System.Collections.Generic;
using System.Threading;

namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    /// <summary>
    /// The callback runs on the main thread (from HTTPManager.OnUpdate): while Processing each
    /// time streamed fragments are waiting, then once in the final state.
    /// </summary>
    public sealed class HTTPRequest
    {
        internal readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
        internal readonly CancellationTokenSource Cancellation = new CancellationTokenSource();

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null)
        {
        }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            StreamFragmentSize = 4 * 1024;
            Timeout = TimeSpan.FromSeconds(60);
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }

        public HTTPMethods MethodType { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        /// <summary>
        /// When true a successful body is handed out in fragments (GetStreamedFragments) instead of Data.
        /// </summary>
        public bool UseStreaming { get; set; }

        /// <summary>
        /// Size of a full streamed fragment, in bytes; the last one may be shorter.
        /// </summary>
        public int StreamFragmentSize { get; set; }

        /// <summary>
        /// BestHTTP's own response cache is not kept here, so this only holds the flag.
        /// </summary>
        public bool DisableCache { get; set; }

        /// <summary>
        /// How long to wait for the response headers once sent; past it the state is TimedOut.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        public HTTPRequestStates State { get; internal set; }

        public Exception Exception { get; internal set; }

        public HTTPResponse Response { get; internal set; }

        /// <summary>
        /// Asks for the body from firstBytePos to its end ("Range: bytes=N-").
        /// </summary>
        public void SetRangeHeader(int firstBytePos)
        {
            Headers["Range"] = string.Format("bytes={0}-", firstBytePos);
        }

        public HTTPRequest Send()
        {
            return HTTPManager.SendRequest(this);
        }

        /// <summary>
        /// Stops the transfer; the callback then comes once with the Aborted state.
        /// </summary>
        public void Abort()
        {
            Cancellation.Cancel();
        }
    }
}
