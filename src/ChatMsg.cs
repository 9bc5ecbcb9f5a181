/// <summary>
/// 服务端消息模型
/// </summary>
public class ChatMsg
{
    /// <summary>
    /// Filled from CHAT_MESSAGE data. scope is a string, so compare it as text.
    /// </summary>
    public string time;
    public string fromWsid; //发送人
    public string fromName; //发送人
    public string fromAvatar; //发送人
    public string message;//消息
    public string scope;//消息范围  0私信 1当前房间频道 2服务器世界频道 3系统通知 4问答

}
