// Part of the stand-in for the game's server: the data shapes, with the client's own field names.
using System.Text.Json.Nodes;

public class UserVO
{
    public string wsid, email, name, avatar, skin, declar;
    public int chapter, section, leftTime, point, level;
}

public class CardVO
{
    public string code, name, desc, color;
    public int status;
    public bool fresh;
}

/// <summary>A line of cards.json: one card kind and how many of it the deck holds.</summary>
public class CardDef : CardVO { public int count = 1; }

public class PlayerVO
{
    public UserVO userVO;
    public List<CardVO> cardList = new();
    public bool owner;
    public string identity;
    public int status;
    public bool offline, ai;
    public int life, skill;
    public JsonNode extraData;
}

public class RoomObj
{
    public string no, name;
    public int limit, cur, status, degree, seq, bottom;
    public UserVO owner;
    public PlayerVO curPlayer;
    public List<PlayerVO> playerList = new();
    public List<CardVO> cardList1 = new(), cardList2 = new(), cardList3 = new();
}

public class DictObj
{
    public int id;
    public string type, code, value, desc, extra;
    public int sort;
}

public record StoryVO
{
    public int storyId, chapter, section;
    public string updateTime, title, content;
    public bool enable;
}

public class VersionVO
{
    public string id, packageType, createTime, packageFile;
    public int major, minor, revision;
}

/// <summary>An account: its public UserVO (shared by every seat it takes) and what stays private.</summary>
public class Account
{
    public UserVO vo;
    public string password;
    public int unlocked = 1, heartbeats;
}

/// <summary>The private part of an accounts.json line.</summary>
public class Secret
{
    public string email, password;
    public int unlocked;
}

/// <summary>The envelope of every HTTP answer.</summary>
public class ResultVO
{
    public bool success;
    public string message;
    public object data;
}

/// <summary>A refusal: its message goes back in the envelope with success=false.</summary>
public class Oops : Exception
{
    public Oops(string message) : base(message) { }
}
