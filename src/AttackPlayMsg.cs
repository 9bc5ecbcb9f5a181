/// <summary>
/// Carries code, from and to parsed from ANIM_PLAYER_ATTACK message data.
/// </summary>
public class AttackPlayMsg
{
    public string code;
    public string from;
    public string to;
}
