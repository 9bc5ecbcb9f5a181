/// <summary>
/// Carries a wsid, one card and an index.
/// </summary>
public class RoomPlayerDrawCardMsg
{
    public string wsid;
    public CardVO cardVO;
    public int index;
}
