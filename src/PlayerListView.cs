/*
 * Holds the seat objects captured as children in Awake and passes room-wide changes to them:
 * ViewInit resets every seat's view, and LimitOnChange reopens or closes each nameless seat.
 */
using UnityEngine;

public class PlayerListView : XView
{
    GameObject[] playerList;
    private void Awake()
    {
        playerList = GameObjectUtil.getAllChildren(this.transform);
    }

    internal GameObject[] getPlayerList() { 
        return playerList;
    }

    internal override void ViewInit() {
        foreach (var item in playerList)
        {
            item.GetComponent<XView>().ViewInit();
        }
    }

    internal void LimitOnChange(GamePlayModel obj)
    {
        // The last seat belongs to the local player and is never opened or closed here.
        for (int i = 0; i < playerList.Length - 1; i++)
        {
            var model = playerList[i].GetComponent<PlayerItemModel>();
            if (!StrUtil.isNotBlank(model.PlayerName))
            {
                model.setOpen(i + 1 < obj.Limit);
            }
        }
    }

    public PopTalkComp getPlayerPopTalk(int idx) {
        return getPlayerList()[idx].GetComponent<PlayerItemView>().popTalk;
    }
}
