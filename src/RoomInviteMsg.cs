/// <summary>
/// 邀请玩家信息
/// </summary>
public class RoomInviteMsg
{
    /// <summary>
    /// Filled from INVITE_INFO. The prompt reads from.name, so from must be set.
    /// </summary>
    public string roomNo;
    //房间名
    public string roomName;
    public UserVO from;
}
