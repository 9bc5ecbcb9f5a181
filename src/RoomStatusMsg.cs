/// <summary>
/// Pairs a room status string with one player's data.
/// </summary>
public class RoomStatusMsg
{
    public string roomStatus;
    public PlayerVO playerVO;
}
