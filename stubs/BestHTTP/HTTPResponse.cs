// Stand-in for BestHTTP's HTTPResponse: status, body and the streamed fragments of one request.
using System;
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private readonly object _fragmentLock = new object();
        private List<byte[]> _fragments = new List<byte[]>();
        private string _dataAsText;

        internal HTTPResponse(int statusCode, string message, bool isStreamed)
        {
            StatusCode = statusCode;
            Message = message;
            IsStreamed = isStreamed;
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public bool IsStreamed { get; private set; }

        /// <summary>
        /// A 2xx or 304 status.
        /// </summary>
        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        /// <summary>
        /// True in the final callback of a streamed response whose whole body arrived.
        /// </summary>
        public bool IsStreamingFinished { get; internal set; }

        /// <summary>
        /// The whole body of a response that was not streamed.
        /// </summary>
        public byte[] Data { get; internal set; }

        public string DataAsText
        {
            get
            {
                if (Data == null)
                {
                    return string.Empty;
                }
                if (_dataAsText == null)
                {
                    _dataAsText = Encoding.UTF8.GetString(Data);
                }
                return _dataAsText;
            }
        }

        /// <summary>
        /// The fragments that arrived since the last call, in order, or null when none did.
        /// </summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (_fragmentLock)
            {
                if (_fragments.Count == 0)
                {
                    return null;
                }
                List<byte[]> result = _fragments;
                _fragments = new List<byte[]>();
                return result;
            }
        }

        internal bool HasStreamedFragments()
        {
            lock (_fragmentLock)
            {
                return _fragments.Count > 0;
            }
        }

        internal void AddStreamedFragment(byte[] fragment)
        {
            lock (_fragmentLock)
            {
                _fragments.Add(fragment);
            }
        }
    }
}
