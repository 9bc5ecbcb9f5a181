/*
 * Maps player status codes to sprites. Each sprite is loaded from images/playerStatus/<code> on
 * first request and cached after that. The class also tells which codes count as active.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatusConfig
{
    private static Dictionary<int, Sprite> statusSprite = new Dictionary<int, Sprite>();

    public static Sprite get(int status)
    {
        if (!statusSprite.ContainsKey(status))
        {
            // If the load returns null, the null is cached too and the load is not retried.
            statusSprite[status] = UIManager.Instance.loadSprite("images/playerStatus/" + status);
        }
        return statusSprite[status];
    }

    public static bool isActiveStatus(int status)
    {
        // Only the codes listed here are active; neighbours such as 200 and 204 are not.
        return status == 201 || status == 202 || status == 203 ||
        status == 220 || status == 221 || status == 222 || status == 223 || status == 224 || status == 226 || status == 227 || status == 228 || status == 230 || status == 233 || status == 234 ||
        status == 241 || status == 242 || status == 251 || status == 253 || status == 254 || status == 261 || status == 262 ||status == 271 ||status == 273 || status == 281 ||
        status == 299;
    }

}
