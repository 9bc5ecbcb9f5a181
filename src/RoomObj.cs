/*
 * A room's state, parsed from ROOM_OBJ messages into GlobalData.ROOMOBJ.
 */
using System.Collections.Generic;
public class RoomObj
{
    public string no;
    public string name;
    public int limit;
    public int cur;
    public List<PlayerVO> playerList;
    /// <summary>
    /// Card lists start empty, so they stay non-null when the JSON omits them.
    /// </summary>
    public List<CardVO> cardList1 = new List<CardVO>();
    public List<CardVO> cardList2 = new List<CardVO>();
    public List<CardVO> cardList3 = new List<CardVO>();
    public int status;
    public UserVO owner;
    public PlayerVO curPlayer;
    public int degree;
    public int seq;
    public int bottom;

}
