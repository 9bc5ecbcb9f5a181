/// <summary>
/// 玩家状态
/// </summary>
public class StatusConfig
{
    // 回合结束弃牌（removeCard）
    public const int PLAYER_TURN_END = 203;
}
