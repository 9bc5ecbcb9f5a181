/*
 * Supplies fixed 2D positions by id. Ids "1" to "3" name group spots, any other id is looked up in
 * PLAYER_INDEX_MAP to choose a player slot, and an unknown id falls back to group 3.
 */
using UnityEngine;

public class PositionGlobalData
{
    public static Vector2 group1Pos = new Vector2(-266f, -40.019f);
    public static Vector2 group2Pos = new Vector2(45.29f, -40.019f);
    public static Vector2 group3Pos = new Vector2(-666, 80f);
    /// <summary>
    /// Five slots, so only map indices 0 to 4 can be used.
    /// </summary>
    public static Vector2[] playerPos = initPlayerPos();

    private static Vector2[] initPlayerPos()
    {
           return new Vector2[] { new Vector2(-280.8f, 335.2f), new Vector2(51f, 335f),
                new Vector2(376, 338), new Vector2(705, 332), new Vector2(-716, -326) };
    }

    public static Vector2 getPos(string id)
    {
        if ("1".Equals(id))
        {
            // Group ids are checked before the player map, so a player keyed "1" would get group
            // 1's position.
            return PositionGlobalData.group1Pos;
        }else if ("2".Equals(id))
        {
            return PositionGlobalData.group2Pos;
        }else if ("3".Equals(id))
        {
            return PositionGlobalData.group3Pos;
        }else if (GlobalData.PLAYER_INDEX_MAP.ContainsKey(id))
        {
            // The seat index from the map picks the entry in playerPos.
            return PositionGlobalData.playerPos[GlobalData.PLAYER_INDEX_MAP[id]];
        }
        else
        {
            return group3Pos;
        }
    }
}
