/*
 * Parsed from ROOM_START_TIMER data and passed to dealWithRoomTimerMsg subscribers.
 */
using System.Collections.Generic;

public class PlayerExtraData
{
    public string type;
    public string name;
    public string wsid;
    public int size;
    public List<CardVO> cardList;
    public int index;
    public string code;

}
