/*
 * One player in a room: user, cards, flags and counters; extraData keeps arbitrary JSON as a
 * JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
public class PlayerVO
{
    public UserVO userVO;
    public List<CardVO> cardList = new List<CardVO>();
    public bool owner;
    public string identity;
    public int status;
    public bool offline;
    public bool ai;
    public int life;
    public int skill;
    public JObject extraData;

}
