using BestHTTP.WebSocket;
using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// Singleton that owns the one live connection and passes every incoming text message to
/// doWsMsgService.
/// </summary>
public class WebSocketService
{
    //实例
    public static WebSocketService Instance = new WebSocketService();
    public delegate void Success(String data);
    public delegate void Error(String error);
    //web socket 实例
    private WebSocket webSocket;
    //接收消息的DO
    public DoWsMsgService doWsMsgService = new DoWsMsgService();
    //单例模式构造
    private WebSocketService() { }
    //发送消息-通用
    public void Send(MsgInfo msg)
    {
        Debug.Log("发送消息：" + msg.ToString());
        webSocket.Send(msg.ToString());
    }

    //连接
    public void Connect(Success success = null, Error error = null)
    {
        // success only means the listeners were attached and Open was called. Connection failures
        // arrive later through OnError or OnClosed.
        try
        {
            //初始化监听函数
            Init();
            //回调
            success?.Invoke("连接成功");
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            error?.Invoke(e.Message);
        }
    }

    //主动关闭
    public void close()
    {
        if (webSocket == null)
        {
            return;
        }
        webSocket.Close();
        AntiInit();
    }

    //初始化实例
    private void Init()
    {
        string wsid = GlobalData.USERVO.wsid;
        // An existing socket is kept, so calling Connect twice does not open a second connection.
        // The URL ends with the current user's wsid.
        if (webSocket == null)
        {
            string url = GlobalData.WSURL + "/" + wsid ;
            Debug.Log("连接WS:" + url);
            webSocket = new WebSocket(new Uri(url));
            webSocket.OnOpen += OnOpen;
            webSocket.OnMessage += OnMessageReceived;
            webSocket.OnError += OnError;
            webSocket.OnClosed += OnClosed;
            webSocket.Open();
            Debug.Log("websocket初始化完毕: " + url);
        }
    }

    //反初始化
    public void AntiInit()
    {
        // Handlers are detached and the field is cleared so the next Init builds a fresh socket.
        webSocket.OnOpen = null;
        webSocket.OnMessage = null;
        webSocket.OnError = null;
        webSocket.OnClosed = null;
        webSocket = null;
    }

    // 连接建立
    private void OnOpen(WebSocket ws)
    {
        Debug.Log("Websocket连接成功");
        // Each open starts a background thread that sends a heartbeat every 60000 ms (one minute) on
        // this connection. The loop ends once the connection is closed or replaced, or when a send
        // throws; it then calls Init once and stops.
        Thread thread = new Thread(delegate ()
        {
            //循环发心跳
            while (true)
            {
                try
                {
                    Thread.Sleep(60000);
                    if (ws != webSocket) break;
                    ws.Send("HEART_BEAT");
                }
                catch (Exception)
                {
                    Debug.Log("重连中...");
                    // Unity only logged an exception that escaped a thread; .NET would end the process.
                    try { Init(); } catch (Exception e) { Debug.LogError(e); }
                    break;
                }
            }

        });
        thread.Start();

    }

    // 收到服务器信息
    private void OnMessageReceived(WebSocket ws, string msg)
    {
        //调用处理服务器发送到消息的类
        this.doWsMsgService.parse(msg);

    }

    //连接关闭
    private void OnClosed(WebSocket ws, UInt16 code, string msg)
    {
        // Once the player confirms, all panels are popped, the start panel is pushed and global
        // data is reset. OnError does the same.
        ConfirmPanel.onlyYes("网络断开，请重新连接！", () =>
        {
            UIManager.Instance.PopAllPanel();
            UIManager.Instance.PushPanel("start");
            GlobalData.initData();
        }, null);
        AntiInit();
    }

    // 连接出错的处理
    private void OnError(WebSocket ws, Exception ex)
    {
        ConfirmPanel.onlyYes("网络连接失败，请重新连接！", () =>
        {
            UIManager.Instance.PopAllPanel();
            UIManager.Instance.PushPanel("start");
            GlobalData.initData();
        }, null);
        string errorMsg = string.Empty;

        // Response can be null when the failure happened before any HTTP reply, and errorMsg then
        // stays empty.
        if (ws.InternalRequest.Response != null)
            errorMsg = string.Format("Status Code from Server: {0} and Message: {1}", ws.InternalRequest.Response.StatusCode, ws.InternalRequest.Response.Message);
        Debug.Log(errorMsg);
        AntiInit();
    }
}
