// Stand-in for UnityEngine.Networking.UnityWebRequest (the Unity engine is not part of this project): an
// HTTP request sent with System.Net.Http. Its end is handed to the game in the player loop's frame, on
// the main thread, as Unity does; while a request is on its way the loop runs its frames in real time.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// Every request here gives up after 30 seconds and ends as a ConnectionError with the
        /// error "Request timeout"; Unity's timeout is 0 unless set, which applies no timeout at
        /// all.
        /// </summary>
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string _method;
        readonly byte[] _body;
        readonly string _contentType;
        internal Task<HttpResponseMessage> _send;
        internal UnityWebRequestAsyncOperation _operation;

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get { return result != Result.InProgress; } }

        UnityWebRequest(string url, string method, byte[] body, string contentType)
        {
            this.url = url; _method = method; _body = body; _contentType = contentType;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null, null); }
        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            return new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(postData ?? ""), contentType);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(_method), url);
            if (_body != null) message.Content = new ByteArrayContent(_body) { Headers = { { "Content-Type", _contentType } } };
            _send = SendAsync(message);
            _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Player.AddWebRequest(this);
            return _operation;
        }

        static async Task<HttpResponseMessage> SendAsync(HttpRequestMessage message)
        {
            HttpResponseMessage response = await s_http.SendAsync(message).ConfigureAwait(false);
            await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
            return response;
        }

        /// <summary>Called by the player loop once the send has ended.</summary>
        internal void Finish()
        {
            if (_send.Status == TaskStatus.RanToCompletion)
            {
                HttpResponseMessage response = _send.Result;
                responseCode = (long)response.StatusCode;
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().Result;
                // Any status outside 200 to 299 counts as a ProtocolError here, while Unity
                // reports a protocol error only for codes from 400 up.
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            else
            {
                result = Result.ConnectionError;
                error = _send.Exception != null ? _send.Exception.GetBaseException().Message : "Request timeout";
            }
            _operation.Complete();
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }
}
