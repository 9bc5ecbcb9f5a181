/// <summary>
/// 游戏结束后的数据
/// </summary>
public class GameOverVO
{
    /// <summary>
    /// One entry of the list parsed from GAME_OVER message data.
    /// </summary>
    public string email;
    public string name;
    public string identity;
    public int add;
    public int point;
}
