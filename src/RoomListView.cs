/*
 * Shows the server's room list and handles taps on a room. The list reloads on each getRoomList
 * call, which MainPanel makes on entry and dealWithRoomAttrChange makes on a "ROOM_LIST" push. A
 * tap looks the room up again. Only a room that exists and has not started opens identity
 * selection with its number.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class RoomListView : MonoBehaviour
{
    public Transform roomListContainer;
    public Scrollbar scrollbar;
    /// <summary>
    /// Static, so other code can raise a room tap. Awake adds this instance's handler and OnDestroy
    /// removes it, so every live view responds.
    /// </summary>
    public static Action<string> roomItemOnClickAction;

    private MainService mainService = new MainService();

    private void Awake()
    {
        DoWsMsgService.dealWithRoomAttrChange += dealWithRoomAttrChange;
        roomItemOnClickAction += RoomItemOnClickAction;
    }

    private void OnDestroy()
    {
        DoWsMsgService.dealWithRoomAttrChange -= dealWithRoomAttrChange;
        roomItemOnClickAction -= RoomItemOnClickAction;
    }
    
    

    private void dealWithRoomAttrChange(string type)
    {
        if ("ROOM_LIST".Equals(type))
        {
            getRoomList();
        }
    }

    public void getRoomList()
    {
        mainService.getRoomList(res =>
        {
            var roomObjs = JsonConvert.DeserializeObject<List<RoomObj>>(res.ToString());
            renderRoomList(roomObjs);
        });
    }

    private void renderRoomList(List<RoomObj> list)
    {
        // The container is emptied first, so each reload replaces the items rather than appending
        // to them.
        UIManager.Instance.ClearAllChild(roomListContainer);
        for (int i = 0; i < list.Count; i++)
        {
            RoomItem roomItem = RoomItem.create(list[i], null);
            roomItem.RoomItemOnClickAction = RoomItemOnClickAction;
            roomItem.transform.SetParent(roomListContainer);
            var roomItemRect = roomItem.GetComponent<RectTransform>();
            roomItemRect.DOAnchorPos3DZ(0f, 0.2f);
            roomItemRect.localRotation = Quaternion.Euler(Vector3.zero);
        }

        if (gameObject.activeInHierarchy)
        {
            //因为加载显示有延迟，所以需要100毫秒后滑动至最底部
            StartCoroutine(GameObjectUtil.doWait(() =>
            {
                scrollbar.value = 0f;
            }, 0.1f));
        }
        Debug.Log("房间个数：" + list.Count);
    }

    public void RoomItemOnClickAction(string roomNo)
    {
        mainService.getRoomByNo(roomNo, res =>
        {
            try
            {
                // A missing room or a started one (status 2) throws into the catch below. The
                // catch shows the message and reloads the list so it matches the server again.
                if (res == null)
                {
                    throw new Exception("房间不存在");
                }

                var roomObj = JsonConvert.DeserializeObject<RoomObj>(res.ToString());
                if (roomObj.status == 2)
                {
                    throw new Exception("房间已开始游戏");
                }
                Debug.Log("进入身份选择");
                GameSelectStatusPanel gameSelectStatusPanel = (GameSelectStatusPanel) UIManager.Instance.PushPanel("gameSelectStatus");
                // Set only after PushPanel returns, because GameSelectStatusPanel.OnEnter clears
                // roomNo.
                gameSelectStatusPanel.roomNo = roomObj.no;
            }
            catch (Exception e)
            {
                TipsItem.Instance.show(e.Message);
                getRoomList();
            }
        });
    }
}
