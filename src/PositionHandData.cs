/*
 * Same lookup scheme as PositionGlobalData with its own coordinates: ids "1" to "3" give group
 * spots, mapped players give their slot, and any other id gives group 3.
 */
using UnityEngine;

public class PositionHandData
{
    public static Vector2 group1Pos = new Vector2(200f, 340);
    public static Vector2 group2Pos = new Vector2(510f, 340);
    public static Vector2 group3Pos = new Vector2(100f, 540);
    /// <summary>
    /// Five slots, so only map indices 0 to 4 can be used.
    /// </summary>
    public static Vector2[] playerPos = initPlayerPos();

    private static Vector2[] initPlayerPos()
    {
        return new Vector2[] { new Vector2(186f,720), new Vector2(520f,720),
            new Vector2(848, 720), new Vector2(1180, 720), new Vector2(30, 30) };
    }

    public static Vector2 getPos(string id)
    {
        // Group ids take priority over the player map, so a player keyed "1" gets group 1's spot.
        if ("1".Equals(id))
        {
            return PositionHandData.group1Pos;
        }
        else if ("2".Equals(id))
        {
            return PositionHandData.group2Pos;
        }
        else if ("3".Equals(id))
        {
            return PositionHandData.group3Pos;
        }
        else if (GlobalData.PLAYER_INDEX_MAP.ContainsKey(id))
        {
            // The seat index from the map picks the entry in playerPos.
            return PositionHandData.playerPos[GlobalData.PLAYER_INDEX_MAP[id]];
        }
        else
        {
            return PositionHandData.group3Pos;
        }
    }
}
