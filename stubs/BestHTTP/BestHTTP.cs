// Stand-in for BestHTTP: HTTPRequest runs on HttpClient and WebSocket on ClientWebSocket, in the
// background; every callback runs on the engine stand-in's main thread (its next frame).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public string DataAsText { get; internal set; }
    }

    public class HTTPRequest
    {
        /// <summary>
        /// Every request shares this one client with a 30-second timeout, while BestHTTP's own
        /// request timeout defaults to 60 seconds.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly int generation = Engine.Generation;

        // Runs on the main thread, unless the engine was reset since this request was made.
        internal static void Post(int generation, Action action) => Engine.Post(() => { if (generation == Engine.Generation) action(); });
        void Post(Action action) => Post(generation, action);

        public byte[] RawData { internal get; set; }
        public HTTPResponse Response { get; internal set; }

        /// <summary>
        /// isKeepAlive is ignored in this stub, unlike BestHTTP, which uses it to decide whether
        /// the connection stays open. Connection reuse is left to HttpClient.
        /// </summary>
        public HTTPRequest(Uri uri, HTTPMethods method, bool isKeepAlive, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.method = method;
            this.callback = callback;
        }

        internal HTTPRequest(Uri uri) { this.uri = uri; }

        public void SetHeader(string name, string value) { headers[name] = value; }

        // Sends in the background; the callback gets a null response when the server can't be reached.
        public HTTPRequest Send()
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
                    if (RawData != null) message.Content = new ByteArrayContent(RawData);
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using HttpResponseMessage res = await client.SendAsync(message);
                    Response = new HTTPResponse
                    {
                        StatusCode = (int)res.StatusCode,
                        Message = res.ReasonPhrase,
                        DataAsText = await res.Content.ReadAsStringAsync()
                    };
                }
                catch (Exception)
                {
                    Response = null;
                }
                Post(() => callback?.Invoke(this, Response));
            });
            return this;
        }
    }
}

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);

    public class WebSocket
    {
        readonly Uri uri;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
        bool closing;
        readonly int generation = Engine.Generation;
        void Post(Action action) => HTTPRequest.Post(generation, action);

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketErrorDelegate OnError;
        public OnWebSocketClosedDelegate OnClosed;

        public HTTPRequest InternalRequest { get; }

        public WebSocket(Uri uri)
        {
            this.uri = uri;
            InternalRequest = new HTTPRequest(uri);
            socket.Options.CollectHttpResponseDetails = true;
        }

        public void Open()
        {
            Task.Run(async () =>
            {
                try
                {
                    await socket.ConnectAsync(uri, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    if (socket.HttpStatusCode != 0)
                        InternalRequest.Response = new HTTPResponse { StatusCode = (int)socket.HttpStatusCode, Message = socket.HttpStatusCode.ToString() };
                    Post(() => OnError?.Invoke(this, ex));
                    return;
                }
                InternalRequest.Response = new HTTPResponse { StatusCode = (int)socket.HttpStatusCode, Message = "Switching Protocols" };
                Post(() => OnOpen?.Invoke(this));
                await Receive();
            });
        }

        async Task Receive()
        {
            byte[] buffer = new byte[64 * 1024];
            try
            {
                while (true)
                {
                    List<byte> data = new List<byte>();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        data.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
                    } while (!result.EndOfMessage);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        ushort code = (ushort)(socket.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                        string reason = socket.CloseStatusDescription;
                        if (socket.State == WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        Post(() => OnClosed?.Invoke(this, code, reason));
                        return;
                    }
                    string text = Encoding.UTF8.GetString(data.ToArray());
                    Post(() => OnMessage?.Invoke(this, text));
                }
            }
            catch (Exception ex)
            {
                if (!closing)
                    Post(() => OnError?.Invoke(this, ex));
            }
        }

        /// <summary>
        /// This blocks the caller until the frame is written. BestHTTP instead queues the message
        /// for its own sending thread and returns at once.
        /// </summary>
        public void Send(string message)
        {
            if (socket.State != WebSocketState.Open) throw new InvalidOperationException("WebSocket is not open");
            sending.Wait();
            try
            {
                socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }
            finally
            {
                sending.Release();
            }
        }

        public void Close()
        {
            closing = true;
            if (socket.State == WebSocketState.Open)
                socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None);
        }
    }
}
