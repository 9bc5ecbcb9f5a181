/// <summary>
/// Carries a from string and one card.
/// </summary>
public class RoomPlayerGetCardMsg
{
    public string from;
    public CardVO cardVO;
}
