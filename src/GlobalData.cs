/*
 * Holds process-wide static state for the client: the version, the server addresses, the signed-in
 * user, the current room and its players, the story lists and dictionary data. The room helpers
 * match players to the user by comparing wsid with USERVO, and most of them assume USERVO and
 * ROOMOBJ are already set. initData clears the user, the room and the seat map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static LogUtil;

public class GlobalData
{
    public static bool ISTEST = false;
    public static string SYSTEM = null;
    public static VersionVO VERSIONVO = getCurrent();
    public static int TIMER = 30;

    /// <summary>
    /// GAME_SERVER_IP overrides the default host and path; URL and WSURL are built from this value.
    /// </summary>
    public static string ip = Environment.GetEnvironmentVariable("GAME_SERVER_IP") ?? "203.0.113.10/gtl";



    public static UserVO USERVO = null;
    public static List<UserVO> IDLE_USER = new List<UserVO> ();
    public static Dictionary<string, int> PLAYER_INDEX_MAP = new Dictionary<string, int>();
    public static List<StoryVO> ALLSTORYIDX;
    public static List<StoryVO> MYSTORYIDX;
    public static StoryVO CURSTORY;
    public static List<DictObj> dictList = new List<DictObj>();
    public static Dictionary<string, DictObj> dictMap = new Dictionary<string, DictObj>();
    public static Dictionary<string, List<DictObj>> talkNormalMap = new Dictionary<string, List<DictObj>>();
    public static List<RoomObj> ROOM_LIST;
    public static RoomObj ROOMOBJ;
    public static bool isOperating;
    /// <summary>
    /// Must stay after ip, because static initializers run in order. The address is built once, so
    /// a later change to ip does not reach it.
    /// </summary>
    public static String URL = "http://" + ip;
    public static String WSURL = "ws://" + ip + "/websocket";

    internal static VersionVO getCurrent()
    {
        VersionVO versionVO = new VersionVO();
        versionVO.id = "";
        versionVO.major = 0;
        versionVO.minor = 1;
        versionVO.revision = 13;
        versionVO.packageType = "android";
        versionVO.packagePath = "";
        versionVO.hashCode = "";
        return versionVO;
    }

    /// <summary>
    /// Throws if USERVO or ROOMOBJ is null. It compares connection ids, not object references.
    /// </summary>
    internal static bool isOwner()
    {
        return USERVO.wsid.Equals(ROOMOBJ.owner.wsid);
    }

    /// <summary>
    /// Searches the room's players one by one and returns null when the user has no seat in the
    /// room.
    /// </summary>
    internal static PlayerVO getCurPlayer()
    {
        foreach (PlayerVO player in ROOMOBJ.playerList)
        {
            if (player.userVO.wsid.Equals(GlobalData.USERVO.wsid))
            {
                return player;
            }
        }
        return null;
    }
    internal static PlayerVO getCurPlayer(RoomObj obj)
    {
        foreach (PlayerVO player in obj.playerList)
        {
            if (player.userVO.wsid.Equals(GlobalData.USERVO.wsid))
            {
                return player;
            }
        }
        return null;
    }
    internal static PlayerVO getPlayer(string wsid)
    {
        foreach (PlayerVO player in ROOMOBJ.playerList)
        {
            if (player.userVO.wsid.Equals(wsid))
            {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// Looks up the seat map in reverse. When two keys share an index, the first key met in
    /// enumeration wins; an absent index gives null.
    /// </summary>
    internal static string getPlayerWsid(int index)
    {
        foreach (KeyValuePair<string, int> obj in GlobalData.PLAYER_INDEX_MAP)
        {
            if (index == obj.Value )
            {
                return obj.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// MYSTORYIDX keeps only the leading run of enabled stories. For enabled, enabled, disabled,
    /// enabled it keeps the first two.
    /// </summary>
    internal static void setStory(List<StoryVO> res)
    {
        ALLSTORYIDX = res;
        List<StoryVO> list = new List<StoryVO>();
        for (int i = 0; i < res.Count; i++)
        {
            if (!res[i].enable)
            {
                break;
            }
            else
            {
                list.Add(res[i]);
            }
        }
        MYSTORYIDX = list;
    }

    internal static object[] getAvailableCard()
    {
        return GlobalData.getAvailableCard(GlobalData.getCurPlayer().cardList);
    }

    /// <summary>
    /// Returns a pair. Element 0 holds the cards whose status is not 1, and element 1 holds their
    /// positions in cardList, index for index. For example, statuses 0, 1, 2 give two cards with
    /// indices 0 and 2.
    /// </summary>
    public static object[] getAvailableCard(List<CardVO> cardList)
    {
        List<CardVO> availableList = new List<CardVO>();
        List<int> idxList = new List<int>();
        for (int i = 0; i < cardList.Count; i++)
        {
            if (cardList[i].status != 1)
            {
                availableList.Add(cardList[i]);
                idxList.Add(i);
            }
        }
        return new object[2] { availableList , idxList };
    }

    /// <summary>
    /// Picks the identity's line by taking the cardList2 count modulo the number of lines, so the
    /// choice follows the game state rather than chance: 7 cards and 3 lines pick index 1. An
    /// identity with no entry gets a fixed fallback line.
    /// </summary>
    internal static string randomTalk(string identity)
    {
        Debug.Log("身份：" + identity);
        Debug.Log("talk map；" + talkNormalMap.Count);
        List<DictObj> objList = null;
        talkNormalMap.TryGetValue(identity, out objList);
        if(objList == null)
        {
            return "哈哈哈，到我了";
        }
        int cardSize = GlobalData.ROOMOBJ.cardList2.Count % objList.Count;
        return objList[cardSize].extra;
    }

    internal static void initData()
    {
        try
        {
            GlobalData.USERVO = null;
            GlobalData.ROOMOBJ = null;
            // A new map replaces the old one, so anything still holding the old map keeps its
            // entries.
            GlobalData.PLAYER_INDEX_MAP = new Dictionary<string, int>();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    internal static void systemInfo()
    {
        GlobalData.SYSTEM = "android";

    }
}
