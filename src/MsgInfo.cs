using UnityEngine;

/// <summary>
/// 消息信息类
/// </summary>
public class MsgInfo
{
    //消息类型
    public string type;
    //数据内容，需要再做一次序列化
    public object data;
}
