/*
 * A lobby room row. create instantiates the prefab and shows the room name with a status label.
 * Clicking the name reports the room's number to the optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoomItem : MonoBehaviour
{
    public Text roomName;
    public Text roomNo;

    public Action<String> RoomItemOnClickAction;

    public RoomObj roomObj;

    void Awake()
    {
        roomName.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (RoomItemOnClickAction != null)
            {
                RoomItemOnClickAction(this.roomObj.no);
            }
        });
    }

    public static RoomItem create(RoomObj roomObj, Action<String> eventClick = null)
    {
        RoomItem roomItem = UIManager.Instance.instantiate("items/RoomItem").GetComponent<RoomItem>();
        roomItem.roomObj = roomObj;

        roomItem.roomName.text = roomObj.name;
        // Status 2 shows "in game". Otherwise cur equal to limit shows "full", and anything else
        // shows "waiting". For example, cur 4 of limit 4 gives "full".
        roomItem.roomNo.text = roomObj.status == 2 ? "游戏中" : (roomObj.cur == roomObj.limit ? "人已满" : "等待中");
        roomItem.RoomItemOnClickAction = eventClick;
        return roomItem;
    }

}
